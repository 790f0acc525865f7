/*
 * Event arguments that pair a MainWindow reference with one int of flags; the window comes back as
 * TargetedObject, both directly and through IWindowEventArgs, and RelativeObject is always null.
 */
using SolmeLin.Shell.Windows;
namespace SolmeLin
{
	public class MainWindowEventArgs : IWindowEventArgs
	{
		/// <summary>
		/// TYPE values 1 to 7 fit in bits 0 to 3, below every FLAG bit.
		/// </summary>
		public const int TYPE_TOGGLE_DOWN = 1;
		public const int TYPE_TOGGLE_UP = 2;
		public const int TYPE_SHOW = 3;
		public const int TYPE_HIDE = 4;
		public const int TYPE_ENABLE = 5;
		public const int TYPE_DISABLE = 6;
        public const int TYPE_ICON = 7;
		/// <summary>
		/// Each FLAG is a single bit, from bit 4 (16) for FLAG_LADDER up to bit 18 for
		/// FLAG_FBD_NETWORK, so a TYPE and any FLAG set can share one int; for example, TYPE_SHOW |
		/// FLAG_LADDER is 3 | 16 = 19.
		/// </summary>
		public const int FLAG_LADDER =   0B00000000000000000010000;
		public const int FLAG_INST =     0B00000000000000000100000;
		public const int FLAG_COMMENT =  0B00000000000000001000000;
		public const int FLAG_SIMULATE = 0B00000000000000010000000;
		public const int FLAG_START =    0B00000000000000100000000;
		public const int FLAG_PAUSE =    0B00000000000001000000000;
		public const int FLAG_STOP =     0B00000000000010000000000;
		public const int FLAG_MONITOR =  0B00000000000100000000000;
		public const int FLAG_EDIT =     0B00000000001000000000000;
		public const int FLAG_BRPO =     0B00000000010000000000000;
		public const int FLAG_TEXTMODE = 0B00000000100000000000000;
		public const int FLAG_FBD_VALUE= 0B00000001000000000000000;
		public const int FLAG_FBD_TABLE= 0B00000010000000000000000;
		public const int FLAG_FBD_DIAGRAM= 0B00000100000000000000000;
		public const int FLAG_FBD_NETWORK = 0B00001000000000000000000;
		/// <summary>
		/// Returned unchanged by Flags; the constructor does no checking or masking.
		/// </summary>
		int flags;
		private MainWindow wndMain;
		public MainWindowEventArgs(MainWindow _wndMain, int _flags)  
		{
			this.wndMain = _wndMain;
			this.flags = _flags;
		}
		public int Flags
		{
			get
			{
				return flags;
			}
		}
        public object TargetedObject
        {
            get
            {
                return wndMain;
            }
        }
        /// <summary>
        /// The explicit interface member forwards to the public property, so both give the same
        /// window.
        /// </summary>
        object IWindowEventArgs.TargetedObject
        {
            get
            {
                return this.TargetedObject;
            }
        }

        public object RelativeObject
        {
            get
            {
                return null;
            }
        }
    }
}
