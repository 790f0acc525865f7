 /*
  * User control that shows one update Information notice by making that notice its DataContext.
  */
 using System.Windows;
 using System.Windows.Controls;

 using SolmeLin.Core.Update;
 using SolmeLin.Shell.Models;

 namespace SolmeLin.Shell.Windows.Update
 {
    /// <summary>
    /// InformationUnit.xaml 的交互逻辑
    /// </summary>
    public partial class InformationUnit : UserControl, IViewModel
    {
        private Information core;
        public InformationUnit()
        {
            InitializeComponent();
        }

        public InformationUnit(Information _core)
        {
            InitializeComponent();
            Core = _core;
        }

        /// <summary>The notice shown; the Ignore box is bound to it.</summary>
        public Information Core
        {
            get { return core; }
            // Setting Core also sets DataContext, so the bindings follow the new notice.
            set { core = value; DataContext = value; }
        }

       
        /// <summary>
        /// Through IViewModel this control exposes no model: the getter returns null and the setter
        /// ignores its value.
        /// </summary>
        Core.Models.IModel IViewModel.Core
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// It has no parent view model either.
        /// </summary>
        public IViewModel ViewParent
        {
            get { return null; }
        }

        public void Dispose()
        {
            core = null;
        }
    }
 }
