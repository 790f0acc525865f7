/*
 * Builds a context-menu entry for one project tree node, picking its header text from a single
 * action flag. For rename, delete and one of the properties actions, the header is prefixed with a
 * category label taken from the low four bits of the parent node's flags. The parent node is fixed
 * at construction and exposed read-only along with its flags and related object, so code holding
 * the item can tell which node and which action it stands for.
 */
using System;
using System.Windows.Controls;

namespace SolmeLin.Shell.Windows
{
    public class ProjectMenuItem : MenuItem
    {
        /// <summary>
        /// The constructor reads parent.Flags right away, so a null parent throws there; the
        /// pass-through properties below also dereference it.
        /// </summary>
        ProjectTreeViewItem parent;
        public ProjectTreeViewItem PTVItem { get { return parent; } }
        public int ParentFlags { get { return parent.Flags; } }
        public Object RelativeObject { get { return parent.RelativeObject; } }
        public int Flags { get; private set; }
        public ProjectMenuItem(ProjectTreeViewItem _parent, int _flags)
        {
            parent = _parent;
            Flags = _flags;
            var categorystr = String.Empty;
            // Only the low nibble of the parent's flags picks the category: parent flags 0x25 give
            // 5, so the label is SubRoutine. Values 1 to 4 all give the folder label, while 0, 8
            // and 10 to 15 leave the empty string, so no prefix is added.
            switch (parent.Flags & 0x0f)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    categorystr = Properties.Resources.PTV_Folder;
                    break;
                case 5:
                    categorystr = Properties.Resources.SubRoutine;
                    break;
                case 6:
                    categorystr = Properties.Resources.Network;
                    break;
                case 7:
                    categorystr = Properties.Resources.FuncBlock;
                    break;
                case 9:
                    categorystr = Properties.Resources.PTV_Table;
                    break;
            }
            // Flags is matched as a whole value, not tested bit by bit, so a combined value such
            // as 0x210 matches no case and Header stays unset.
            switch (Flags)
            {
                case 0x10:
                    Header = Properties.Resources.PTV_New_Folder;
                    break;
                case 0x20:
                    Header = Properties.Resources.PTV_New_SubRoutine;
                    break;
                case 0x40:
                    Header = Properties.Resources.PTV_New_Network;
                    break;
                case 0x80:
                    Header = Properties.Resources.PTV_New_Funcblock;
                    break;
                case 0x100:
                    Header = Properties.Resources.PTV_New_Modbus_Table;
                    break;
                case 0x200:
                    // With a parent low nibble of 6, this gives the Network label followed by the
                    // rename text.
                    Header = categorystr + Properties.Resources.PTV_Rename;
                    break;
                case 0x400:
                    Header = categorystr + Properties.Resources.MainWindow_Del;
                    break;
                case 0x1000:
                    Header = Properties.Resources.LadderNetwork_Insert_before;
                    break;
                case 0x800:
                    Header = Properties.Resources.LadderNetwork_Insert_After;
                    break;
                case 0x2000:
                    Header = categorystr + Properties.Resources.Property_Proj;
                    break;
                case 0x4000:
                    Header = Properties.Resources.Import;
                    break;
                case 0x8000:
                    Header = Properties.Resources.ImportFolder;
                    break;
                case 0x10000:
                    Header = Properties.Resources.Export;
                    break;
                case 0x20000:
                    Header = Properties.Resources.Create_Params_Func;
                    break;
                case 0x40000:
                    Header = Properties.Resources.Create_Ladder_Func;
                    break;
                case 0x80000:
                    // Unlike 0x2000, this properties header gets no category prefix.
                    Header = Properties.Resources.Property_Proj;
                    break;
            }
        }
    }
}
