/*
 * Adapts two delegates and a KeyPartTwo into an IThreeHotKey. CanExecute and Execute call the
 * supplied functions on each use, and Assert hands the key to the KeyPartTwo check.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace SolmeLin.Global
{
    public class FuncThreeHotKey : IThreeHotKey
    {
        private Func<bool> canexecute;
        private Func<bool> execute;
        private KeyPartTwo keyparttwo;
        public string ShowMessage { get; set; }
        public FuncThreeHotKey(Func<bool> _canexecute,Func<bool> _execute,KeyPartTwo _keyparttwo)
        {
            canexecute = _canexecute;
            execute = _execute;
            keyparttwo = _keyparttwo;
        }
        public bool CanExecute
        {
            get 
            { 
                return canexecute();
            }
        }
        /// <summary>
        /// The bool returned by the execute delegate is discarded.
        /// </summary>
        public void Execute()
        {
            execute();
        }
        public bool Assert(Key key)
        {
            return keyparttwo.AssertPartTwo(key);
        }
    }
}
