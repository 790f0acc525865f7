/*
 * Lets the user edit the start addresses and lengths of six holding sections (M, D, S, CV, CV32L,
 * CV32H) and a NotClear flag held in a HoldingSectionParams object. The control sets itself as
 * DataContext and exposes pass-through properties over that object, plus MaxLength properties
 * derived from each start address. Change notifications from the object are re-raised under this
 * control's own property names, so bindings stay current. Each RangeTextBox gets a lower bound,
 * first in the constructor and again each time the control becomes visible. Save checks every box
 * before copying the check box, and Dispose must be called to detach from the object.
 */
using SolmeLin.Core.Models;
using SolmeLin.Shell;
using SolmeLin.Utility;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// HoldingSectionSettingWidget.xaml 的交互逻辑
    /// </summary>
    public partial class HoldingSectionSettingWidget : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region Core Params
        /// <summary>
        /// The parameter object every bound property reads and writes; it is set to null by
        /// Dispose, so no property may be used after that.
        /// </summary>
        private HoldingSectionParams core;
        #endregion
    
        #region Parent
        /// <summary>
        /// The owning window, passed in by the caller; DefaultButtonClick uses it as the owner of
        /// its confirmation box.
        /// </summary>
        public Window Parent { get; private set; }
        /// <summary>
        /// Starts as an empty handler, so the many raise sites can invoke it directly without a
        /// null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };
        #endregion
        
        /// <summary>
        /// The parent window is kept for dialogs, and the core object is shared with the caller,
        /// not copied.
        /// </summary>
        public HoldingSectionSettingWidget(HoldingSectionParams _core, Window parent)
        {
            // The named boxes only exist after InitializeComponent, so it must run before their
            // LowRange values are set.
            InitializeComponent();
            core = _core;
            // Forwards the core's change events to this control's bindings. The subscription ties
            // this control to the core's lifetime until Dispose removes it.
            core.PropertyChanged += OnCorePropertyChanged;
            Parent = parent;
            // Bindings in the XAML resolve against this control's properties, which in turn read
            // and write the core.
            DataContext = this;
            // M and D start at 0 here; OnPropertyChanged later raises them to 7488 and 5952 when
            // App.SamDrawStartInfo is set.
            RB_MStart.LowRange = 0;
            RB_DStart.LowRange = 0;
            // Lower bounds depend on the device model: on an RT1061 parent, S and CV may start at
            // 0 and CV32L at 200; otherwise they start at 600, 100 and 220. core.Parent is
            // dereferenced directly here, so it must not be null.
            RB_SStart.LowRange = (core.Parent.IsRT1061) ? 0 : 600;
            RB_CVStart.LowRange = core.Parent.IsRT1061 ? 0 : 100;
            RB_CV32LStart.LowRange = core.Parent.IsRT1061 ? 200 : 220;
        }

        /// <summary>
        /// Returns false at the first box that reports invalid input, in the order D, S, M, CV,
        /// CV32L, CV32H with start before length. Nothing is written in that case. Only when all
        /// twelve pass is NotClear copied and true returned.
        /// </summary>
        public bool Save()
        {
            if (!RB_DStart.IsInputValid)
                return false;
            if (!RB_DLength.IsInputValid)
                return false;
            if (!RB_SStart.IsInputValid)
                return false;
            if (!RB_SLength.IsInputValid)
                return false;
            if (!RB_MStart.IsInputValid)
                return false;
            if (!RB_MLength.IsInputValid)
                return false;
            if (!RB_CVStart.IsInputValid)
                return false;
            if (!RB_CVLength.IsInputValid)
                return false;
            if (!RB_CV32LStart.IsInputValid)
                return false;
            if (!RB_CV32LLength.IsInputValid)
                return false;
            if (!RB_CV32HStart.IsInputValid)
                return false;
            if (!RB_CV32HLength.IsInputValid)
                return false;
            // Only the check box is copied here. The numeric values reach the core through their
            // bound properties, not through Save.
            core.NotClear = CheckBox1.IsChecked.Value;
            return true;
        }
        
        /// <summary>
        /// Clears DataContext and swaps in a fresh empty handler so bindings and outside listeners
        /// let go. It then detaches from the core and drops the reference, after which every
        /// core-backed property would throw.
        /// </summary>
        public void Dispose()
        {
            DataContext = null;
            PropertyChanged = (a, b) => { };
            // Without this unsubscribe the core object would keep a reference to this control
            // through its event.
            core.PropertyChanged -= OnCorePropertyChanged;
            core = null;
        }

        public HoldingSectionParams Core { get { return core; } }

        #region Properties
        /// <summary>
        /// Each of the following Start and Length properties reads and writes the matching core
        /// member directly. Their change events come from OnCorePropertyChanged, not from the
        /// setters.
        /// </summary>
        public int MStart
        {
            get { return core.MStartAddr; }
            set { core.MStartAddr = value; }
        }

        public int DStart
        {
            get { return core.DStartAddr; }
            set { core.DStartAddr = value; }
        }

        public int SStart
        {
            get { return core.SStartAddr; }
            set { core.SStartAddr = value; }
        }

        public int CVStart
        {
            get { return core.CVStartAddr; }
            set { core.CVStartAddr = value; }
        }

        public int CV32LStart
        {
            get { return core.CV32LStartAddr; }
            set { core.CV32LStartAddr = value; }
        }

        public int CV32HStart
        {
            get { return core.CV32HStartAddr; }
            set { core.CV32HStartAddr = value; }
        }

        public int MLength
        {
            get { return core.MLength; }
            set { core.MLength = value; }
        }

        public int DLength
        {
            get { return core.DLength; }
            set { core.DLength = value; }
        }

        public int SLength
        {
            get { return core.SLength; }
            set { core.SLength = value; }
        }

        public int CVLength
        {
            get { return core.CVLength; }
            set { core.CVLength = value; }
        }

        public int CV32LLength
        {
            get { return core.CV32LLength; }
            set { core.CV32LLength = value; }
        }

        public int CV32HLength
        {
            get { return core.CV32HLength; }
            set { core.CV32HLength = value; }
        }

        /// <summary>
        /// Keeps the section inside an 8000-address space: for example, MStart 7488 gives 8000 −
        /// 7488 = 512.
        /// </summary>
        public int MMaxLength
        {
            get { return 8000 - MStart; }
        }

        /// <summary>
        /// On an RT1061 parent the room is 8000 − DStart. Otherwise it is also capped at 6000:
        /// DStart 1000 gives min(6000, 7000) = 6000, and DStart 6000 gives min(6000, 2000) = 2000.
        /// A null Core or Parent takes the capped branch.
        /// </summary>
        public int DMaxLength
        {
            get { return this.Core?.Parent?.IsRT1061==true?8000-DStart: Math.Min(6000, 8000 - DStart); }
        }

        /// <summary>
        /// S ends at 1000: SStart 600 gives 400.
        /// </summary>
        public int SMaxLength
        {
            get { return 1000 - SStart; }
        }

        /// <summary>
        /// CV ends at 200: CVStart 100 gives 100.
        /// </summary>
        public int CVMaxLength
        {
            get { return 200 - CVStart; }
        }

        /// <summary>
        /// CV32L ends at 235: CV32LStart 220 gives 15. 235 is also the default CV32H start set by
        /// DefaultButtonClick.
        /// </summary>
        public int CV32LMaxLength
        {
            get { return 235 - CV32LStart; }
        }

        /// <summary>
        /// CV32H ends at 256: CV32HStart 235 gives 21.
        /// </summary>
        public int CV32HMaxLength
        {
            get { return 256 - CV32HStart; }
        }

        /// <summary>
        /// Bound to the check box; Save also writes the check box state into the core.
        /// </summary>
        public bool NotClear
        {
            get { return core.NotClear; }
            set { core.NotClear = value; }
        }
        #endregion

        /// <summary>
        /// Watches IsVisible for a false-to-true change, so the bounds are refreshed each time the
        /// control is shown, not on every property change.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The casts rely on IsVisible being a bool dependency property; other property changes
            // fall through to the base handling only.
            if (e.Property == IsVisibleProperty && !((bool)e.OldValue) && ((bool)e.NewValue))
            {
                // M and D lower bounds depend on whether App.SamDrawStartInfo is present when the
                // control is shown: 7488 and 5952 if so, 0 otherwise. S, CV and CV32L repeat the
                // device-model rule from the constructor.
                RB_MStart.LowRange = (App.SamDrawStartInfo != null) ? 7488 : 0;
                RB_DStart.LowRange = (App.SamDrawStartInfo != null) ? 5952 : 0;
                RB_SStart.LowRange = (core.Parent.IsRT1061) ? 0 : 600;
                RB_CVStart.LowRange = core.Parent.IsRT1061 ? 0 : 100;
                RB_CV32LStart.LowRange = core.Parent.IsRT1061 ? 200 : 220;
                
                // DMaxLength depends on core.Parent.IsRT1061, which no forwarded core event
                // reports, so it is raised here to make its bindings read it again.
                PropertyChanged(this, new PropertyChangedEventArgs("DMaxLength"));
            }
        }

        /// <summary>
        /// Translates the core's property names to this control's names. Unknown names are ignored.
        /// </summary>
        private void OnCorePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                // A start change also raises the matching MaxLength, because that value is
                // computed from the start address and would otherwise show a stale limit.
                case "MStartAddr":
                    PropertyChanged(this, new PropertyChangedEventArgs("MStart"));
                    PropertyChanged(this, new PropertyChangedEventArgs("MMaxLength"));
                    break;
                case "DStartAddr":
                    PropertyChanged(this, new PropertyChangedEventArgs("DStart"));
                    PropertyChanged(this, new PropertyChangedEventArgs("DMaxLength"));
                    break;
                case "SStartAddr":
                    PropertyChanged(this, new PropertyChangedEventArgs("SStart"));
                    PropertyChanged(this, new PropertyChangedEventArgs("SMaxLength"));
                    break;
                case "CVStartAddr":
                    PropertyChanged(this, new PropertyChangedEventArgs("CVStart"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CVMaxLength"));
                    break;
                case "CV32LStartAddr":
                    PropertyChanged(this, new PropertyChangedEventArgs("CV32LStart"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CV32LMaxLength"));
                    break;
                case "CV32HStartAddr":
                    PropertyChanged(this, new PropertyChangedEventArgs("CV32HStart"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CV32HMaxLength"));
                    break;
                // Length and NotClear changes affect no derived value, so only the same-named
                // property is raised.
                case "MLength":
                    PropertyChanged(this, new PropertyChangedEventArgs("MLength"));
                    break;
                case "DLength":
                    PropertyChanged(this, new PropertyChangedEventArgs("DLength"));
                    break;
                case "SLength":
                    PropertyChanged(this, new PropertyChangedEventArgs("SLength"));
                    break;
                case "CVLength":
                    PropertyChanged(this, new PropertyChangedEventArgs("CVLength"));
                    break;
                case "CV32LLength":
                    PropertyChanged(this, new PropertyChangedEventArgs("CV32LLength"));
                    break;
                case "CV32HLength":
                    PropertyChanged(this, new PropertyChangedEventArgs("CV32HLength"));
                    break;
                case "NotClear":
                    PropertyChanged(this, new PropertyChangedEventArgs("NotClear"));
                    break;
            }
        }

        /// <summary>
        /// Arrow-key navigation over two columns of boxes, starts and lengths, each ordered M, D,
        /// S, CV, CV32L, CV32H. Senders that are not RangeTextBox are ignored.
        /// </summary>
        private void OnRangeTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is RangeTextBox)
            {
                RangeTextBox box = (RangeTextBox)sender;
                // Arrows with Ctrl, Shift or Alt held are left alone.
                if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    switch (e.Key)
                    {
                        // Up moves to the previous box in the same column and wraps: from M it
                        // goes to CV32H. The ifs are not exclusive, but box still refers to the
                        // original sender after focus moves, so only one matches.
                        case Key.Up:
                            if (box == RB_MStart)
                            {
                                RB_CV32HStart.Focus();
                                Keyboard.Focus(RB_CV32HStart);
                            }
                            if (box == RB_DStart)
                            {
                                RB_MStart.Focus();
                                Keyboard.Focus(RB_MStart);
                            }
                            if (box == RB_SStart)
                            {
                                RB_DStart.Focus();
                                Keyboard.Focus(RB_DStart);
                            }
                            if (box == RB_CVStart)
                            {
                                RB_SStart.Focus();
                                Keyboard.Focus(RB_SStart);
                            }
                            if (box == RB_CV32LStart)
                            {
                                RB_CVStart.Focus();
                                Keyboard.Focus(RB_CVStart);
                            }
                            if (box == RB_CV32HStart)
                            {
                                RB_CV32LStart.Focus();
                                Keyboard.Focus(RB_CV32LStart);
                            }
                            if (box == RB_MLength)
                            {
                                RB_CV32HLength.Focus();
                                Keyboard.Focus(RB_CV32HLength);
                            }
                            if (box == RB_DLength)
                            {
                                RB_MLength.Focus();
                                Keyboard.Focus(RB_MLength);
                            }
                            if (box == RB_SLength)
                            {
                                RB_DLength.Focus();
                                Keyboard.Focus(RB_DLength);
                            }
                            if (box == RB_CVLength)
                            {
                                RB_SLength.Focus();
                                Keyboard.Focus(RB_SLength);
                            }
                            if (box == RB_CV32LLength)
                            {
                                RB_CVLength.Focus();
                                Keyboard.Focus(RB_CVLength);
                            }
                            if (box == RB_CV32HLength)
                            {
                                RB_CV32LLength.Focus();
                                Keyboard.Focus(RB_CV32LLength);
                            }
                            break;
                        // Down moves to the next box in the same column and wraps: from CV32H it
                        // goes back to M.
                        case Key.Down:
                            if (box == RB_MStart)
                            {
                                RB_DStart.Focus();
                                Keyboard.Focus(RB_DStart);
                            }
                            if (box == RB_DStart)
                            {
                                RB_SStart.Focus();
                                Keyboard.Focus(RB_SStart);
                            }
                            if (box == RB_SStart)
                            {
                                RB_CVStart.Focus();
                                Keyboard.Focus(RB_CVStart);
                            }
                            if (box == RB_CVStart)
                            {
                                RB_CV32LStart.Focus();
                                Keyboard.Focus(RB_CV32LStart);
                            }
                            if (box == RB_CV32LStart)
                            {
                                RB_CV32HStart.Focus();
                                Keyboard.Focus(RB_CV32HStart);
                            }
                            if (box == RB_CV32HStart)
                            {
                                RB_MStart.Focus();
                                Keyboard.Focus(RB_MStart);
                            }
                            if (box == RB_MLength)
                            {
                                RB_DLength.Focus();
                                Keyboard.Focus(RB_DLength);
                            }
                            if (box == RB_DLength)
                            {
                                RB_SLength.Focus();
                                Keyboard.Focus(RB_SLength);
                            }
                            if (box == RB_SLength)
                            {
                                RB_CVLength.Focus();
                                Keyboard.Focus(RB_CVLength);
                            }
                            if (box == RB_CVLength)
                            {
                                RB_CV32LLength.Focus();
                                Keyboard.Focus(RB_CV32LLength);
                            }
                            if (box == RB_CV32LLength)
                            {
                                RB_CV32HLength.Focus();
                                Keyboard.Focus(RB_CV32HLength);
                            }
                            if (box == RB_CV32HLength)
                            {
                                RB_MLength.Focus();
                                Keyboard.Focus(RB_MLength);
                            }
                            break;
                        // Left switches between a section's start and length boxes, but only when
                        // the box reports it cannot move left itself (CanLeft false); otherwise
                        // the key stays with the box.
                        case Key.Left:
                            if (!box.CanLeft)
                            {
                                if (box == RB_MStart)
                                {
                                    RB_MLength.Focus();
                                    Keyboard.Focus(RB_MLength);
                                }
                                if (box == RB_DStart)
                                {
                                    RB_DLength.Focus();
                                    Keyboard.Focus(RB_DLength);
                                }
                                if (box == RB_SStart)
                                {
                                    RB_SLength.Focus();
                                    Keyboard.Focus(RB_SLength);
                                }
                                if (box == RB_CVStart)
                                {
                                    RB_CVLength.Focus();
                                    Keyboard.Focus(RB_CVLength);
                                }
                                if (box == RB_CV32LStart)
                                {
                                    RB_CV32LLength.Focus();
                                    Keyboard.Focus(RB_CV32LLength);
                                }
                                if (box == RB_CV32HStart)
                                {
                                    RB_CV32HLength.Focus();
                                    Keyboard.Focus(RB_CV32HLength);
                                }
                                if (box == RB_MLength)
                                {
                                    RB_MStart.Focus();
                                    Keyboard.Focus(RB_MStart);
                                }
                                if (box == RB_DLength)
                                {
                                    RB_DStart.Focus();
                                    Keyboard.Focus(RB_DStart);
                                }
                                if (box == RB_SLength)
                                {
                                    RB_SStart.Focus();
                                    Keyboard.Focus(RB_SStart);
                                }
                                if (box == RB_CVLength)
                                {
                                    RB_CVStart.Focus();
                                    Keyboard.Focus(RB_CVStart);
                                }
                                if (box == RB_CV32LLength)
                                {
                                    RB_CV32LStart.Focus();
                                    Keyboard.Focus(RB_CV32LStart);
                                }
                                if (box == RB_CV32HLength)
                                {
                                    RB_CV32HStart.Focus();
                                    Keyboard.Focus(RB_CV32HStart);
                                }
                            }
                            break;
                        // Right does the same switch as Left, only when CanRight is false; with
                        // two columns, both directions reach the same box.
                        case Key.Right:
                            if (!box.CanRight)
                            {
                                if (box == RB_DStart)
                                {
                                    RB_DLength.Focus();
                                    Keyboard.Focus(RB_DLength);
                                }
                                if (box == RB_MStart)
                                {
                                    RB_MLength.Focus();
                                    Keyboard.Focus(RB_MLength);
                                }
                                if (box == RB_SStart)
                                {
                                    RB_SLength.Focus();
                                    Keyboard.Focus(RB_SLength);
                                }
                                if (box == RB_CVStart)
                                {
                                    RB_CVLength.Focus();
                                    Keyboard.Focus(RB_CVLength);
                                }
                                if (box == RB_CV32LStart)
                                {
                                    RB_CV32LLength.Focus();
                                    Keyboard.Focus(RB_CV32LLength);
                                }
                                if (box == RB_CV32HStart)
                                {
                                    RB_CV32HLength.Focus();
                                    Keyboard.Focus(RB_CV32HLength);
                                }
                                if (box == RB_MLength)
                                {
                                    RB_MStart.Focus();
                                    Keyboard.Focus(RB_MStart);
                                }
                                if (box == RB_DLength)
                                {
                                    RB_DStart.Focus();
                                    Keyboard.Focus(RB_DStart);
                                }
                                if (box == RB_SLength)
                                {
                                    RB_SStart.Focus();
                                    Keyboard.Focus(RB_SStart);
                                }
                                if (box == RB_CVLength)
                                {
                                    RB_CVStart.Focus();
                                    Keyboard.Focus(RB_CVStart);
                                }
                                if (box == RB_CV32LLength)
                                {
                                    RB_CV32LStart.Focus();
                                    Keyboard.Focus(RB_CV32LStart);
                                }
                                if (box == RB_CV32HLength)
                                {
                                    RB_CV32HStart.Focus();
                                    Keyboard.Focus(RB_CV32HStart);
                                }
                            }
                            break;
                    }
            }
        }

        /// <summary>
        /// Resets the form only after the user confirms with OK in a box owned by Parent; Cancel
        /// changes nothing.
        /// </summary>
        private void DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (LocalizedMessageBox.Show(Properties.Resources.Message_Default, LocalizedMessageButton.OKCancel, LocalizedMessageIcon.Question, Parent, false) == LocalizedMessageResult.OK)
            {
                // Values go into the boxes' NowValue, not directly into the core. Defaults: M
                // 7488, D 6000 with length 1000, S 600, CV 100, CV32L 220, CV32H 235, other
                // lengths 0. For D this fits the non-RT1061 limit, since DMaxLength at start 6000
                // is 2000.
                RB_MStart.NowValue = 7488;
                RB_MLength.NowValue = 0;
                RB_DStart.NowValue = 6000;
                RB_DLength.NowValue = 1000;
                RB_SStart.NowValue = 600;
                RB_SLength.NowValue = 0;
                RB_CVStart.NowValue = 100;
                RB_CVLength.NowValue = 0;
                RB_CV32LStart.NowValue = 220;
                RB_CV32LLength.NowValue = 0;
                RB_CV32HStart.NowValue = 235;
                RB_CV32HLength.NowValue = 0;
                // The flag is reset too, and Save later copies it into the core.
                CheckBox1.IsChecked = false;
            }
        }
    }
}
