/*
 * Holds four shared routed UI commands for adding, configuring, removing and jumping to
 * breakpoints. The static constructor creates each one once, so every binding refers to the same
 * instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolmeLin.Global
{
    public class BreakpointCommand
    {
        public static RoutedUICommand Add;
        public static RoutedUICommand Setting;
        public static RoutedUICommand Remove;
        public static RoutedUICommand JumpTo;

        static BreakpointCommand()
        {
            Add = new RoutedUICommand();
            Setting = new RoutedUICommand();
            Remove = new RoutedUICommand();
            JumpTo = new RoutedUICommand();
        }
    }
}
