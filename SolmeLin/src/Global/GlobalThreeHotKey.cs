/*
 * Adapts a routed UI command into an IThreeHotKey. CanExecute and Execute run the command with a
 * null parameter against the stored source element, so routing starts from that element. Assert
 * and ToString defer to the KeyPartTwo.
 */
using System.Windows.Input;
using System.Windows;

namespace SolmeLin.Global
{
    public class GlobalThreeHotKey : IThreeHotKey
    {
        private UIElement _source;
        private RoutedUICommand _command;
        private KeyPartTwo _keyPart;
        public string ShowMessage { get; set; }
        public GlobalThreeHotKey(UIElement source,RoutedUICommand command,KeyPartTwo keyPart)
        {
            _source = source;
            _command = command;
            _keyPart = keyPart;
        }
        public bool CanExecute
        {
            get { return _command.CanExecute(null, _source); }
        }
        public void Execute()
        {
            _command.Execute(null, _source); 
        }
        public bool Assert(Key key)
        {
            return _keyPart.AssertPartTwo(key);
        }
        /// <summary>
        /// The text comes only from the KeyPartTwo, not from the command.
        /// </summary>
        public override string ToString()
        {
            return _keyPart.ToString();
        }
    }
}
