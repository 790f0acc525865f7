/*
 * Builds a context menu with a fixed set of tree-view menu items, one per flag bit. Whatever info
 * object is assigned to Core is passed down to every item, and each item then decides its own
 * visibility and header.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Windows
{
    public class QuickTreeViewContextMenu : ContextMenu
    {
        private QuickTreeView parent;
        private QuickTreeViewInfo core;
        private QuickTreeViewMenuItem[] mitems;
        
        public QuickTreeViewContextMenu(QuickTreeView _parent)
        {
            Style = ((Style)(FindResource("ContextMenuStyle")));
            parent = _parent;
            mitems = new QuickTreeViewMenuItem[20];
            QuickTreeViewInfo.Flags flag = QuickTreeViewInfo.Flags.CreateFolder;
            for (int i = 0; i < mitems.Length; ++i)
            {
                mitems[i] = new QuickTreeViewMenuItem(this, flag);
                Items.Add(mitems[i]);
                // Item i gets CreateFolder's value shifted left i times, so each of the 20 items
                // tests a different single bit.
                flag = (QuickTreeViewInfo.Flags)((int)flag << 1);
            }
        }

        public QuickTreeView ViewParent { get { return parent; } }
        public QuickTreeViewInfo Core
        {
            get { return core; }
            set
            {
                core = value;
                foreach (QuickTreeViewMenuItem mi in mitems) mi.Core = core;
            }
        }
    }
}
