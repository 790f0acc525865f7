/*
 * A hot-key action: whether it can run, running it, matching a key, and its message.
 */
using SolmeLin.Shell.Windows;
using SolmeLin.Utility;
using System.Windows.Input;

namespace SolmeLin.Global
{
    public interface IThreeHotKey
    {
        bool CanExecute { get; }
        void Execute();
        bool Assert(Key key);
        string ShowMessage { set; get; }
    }
}
