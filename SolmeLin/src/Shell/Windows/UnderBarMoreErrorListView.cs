/*
 * Builds a vertical panel with one black text block per string, added in list order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace SolmeLin.Shell.Windows
{
    public class UnderBarMoreErrorListView : StackPanel
    {
        public UnderBarMoreErrorListView(IList<String> texts)
        {
            Orientation = Orientation.Vertical;
            // An empty list gives an empty panel, and a null list throws here when foreach starts.
            foreach(String iter in texts)
            {
                TextBlock block = new TextBlock();
                block.Text = iter;
                block.Margin = new Thickness(2);
                block.Foreground = Brushes.Black;
                this.Children.Add(block);
            }
        }
    }
}
