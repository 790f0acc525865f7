/*
 * Edits the analog input and output parameters of an AIOAnalogParams object and keeps one input
 * and one output selected for the detail editors. Setting Core subscribes to the new object's
 * PropertyChanged event, drops the subscription on the previous one and selects the first input
 * and output. Later changes to the AIs or AOs properties pick a new selection only when the
 * current one is gone. Save checks every range in a fixed order, and on the first bad value it
 * selects that entry before throwing, so the widget shows the entry that failed.
 */
using SolmeLin.Core.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// AIOAnalogWidget.xaml 的交互逻辑
    /// </summary>
    public partial class AIOAnalogWidget : UserControl
    {
        /// <summary>
        /// The static callbacks registered here pass each change on to an instance method, and all
        /// three properties default to null.
        /// </summary>
        public static readonly DependencyProperty CoreProperty = DependencyProperty.Register("Core", typeof(AIOAnalogParams), typeof(AIOAnalogWidget), new PropertyMetadata(null, OnPropertyChanged_Core));
        public static readonly DependencyProperty SelectedAIProperty = DependencyProperty.Register("SelectedAI", typeof(AIOAnalogInputParams), typeof(AIOAnalogWidget), new PropertyMetadata(null, OnPropertyChanged_SelectedAI));
        public static readonly DependencyProperty SelectedAOProperty = DependencyProperty.Register("SelectedAO", typeof(AIOAnalogOutputParams), typeof(AIOAnalogWidget), new PropertyMetadata(null, OnPropertyChanged_SelectedAO));

        public AIOAnalogWidget()
        {
            InitializeComponent();
        }

        public AIOAnalogParams Core
        {
            get { return (AIOAnalogParams)GetValue(CoreProperty); }
            set { SetValue(CoreProperty, value); }
        }

        public AIOAnalogInputParams SelectedAI
        {
            get { return (AIOAnalogInputParams)GetValue(SelectedAIProperty); }
            set { SetValue(SelectedAIProperty, value); }
        }

        public AIOAnalogOutputParams SelectedAO
        {
            get { return (AIOAnalogOutputParams)GetValue(SelectedAOProperty); }
            set { SetValue(SelectedAOProperty, value); }
        }

        /// <summary>
        /// Dependency property callbacks are static, so the widget instance is taken from d, and
        /// the as-check skips any other owner type.
        /// </summary>
        private static void OnPropertyChanged_Core(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AIOAnalogWidget target = d as AIOAnalogWidget;
            if (target != null)
            {
                target.OnCoreChanged(e);
            }
        }

        private static void OnPropertyChanged_SelectedAI(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AIOAnalogWidget target = d as AIOAnalogWidget;
            if (target != null)
            {
                target.OnSelectedAIChanged(e);
            }
        }

        private static void OnPropertyChanged_SelectedAO(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AIOAnalogWidget target = d as AIOAnalogWidget;
            if (target != null)
            {
                target.OnSelectedAOChanged(e);
            }
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old Core to the new one, so the widget
        /// stops listening to an object it no longer shows.
        /// </summary>
        protected virtual void OnCoreChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is AIOAnalogParams)
            {
                ((AIOAnalogParams)e.OldValue).PropertyChanged -= OnCorePropertyChanged;
            }
            if (e.NewValue is AIOAnalogParams)
            {
                ((AIOAnalogParams)e.NewValue).PropertyChanged += OnCorePropertyChanged;
            }
            // A null Core clears both selections.
            SelectedAI = Core != null ? Core.AIs.FirstOrDefault() : null;
            SelectedAO = Core != null ? Core.AOs.FirstOrDefault() : null;
        }

        /// <summary>
        /// Empty virtual hooks for subclasses: the base widget does nothing when a selection
        /// changes.
        /// </summary>
        protected virtual void OnSelectedAIChanged(DependencyPropertyChangedEventArgs e)
        {
            
        }

        protected virtual void OnSelectedAOChanged(DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Only the AIs and AOs property names are handled, and any other name is ignored. A
        /// selection that is still in the current list is kept rather than reset to the first
        /// entry, and an empty list sets the selection to null.
        /// </summary>
        private void OnCorePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var name = e.PropertyName;
            switch (name)
            {
                case "AIs":
                    {
                        if (SelectedAI == null || !Core.AIs.Contains(SelectedAI))
                        {
                            SelectedAI = Core.AIs.FirstOrDefault();
                        }
                        break;
                    }
                case "AOs":
                    {
                        if (SelectedAO == null || !Core.AOs.Contains(SelectedAO))
                        {
                            SelectedAO = Core.AOs.FirstOrDefault();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Checks every input, then every output, and stops at the first violation: that entry
        /// becomes the selection and an Exception is thrown whose message starts with the entry's
        /// string form. The method only checks values and changes none of them.
        /// </summary>
        public void Save()
        {
            foreach (AIOAnalogInputParams aiParam in Core.AIs)
            {
                // Digital inputs need Digit0 of at least 0 and Digit1 of at most 65535, the
                // largest unsigned 16-bit value; for example Digit1 = 65535 passes while 65536 is
                // rejected.
                if (aiParam.IsDigit)
                {
                    if (aiParam.Digit0 < 0)
                    {
                        SelectedAI = aiParam;
                        throw new Exception(String.Format("{0} : 数字量最小范围不能小于0。", aiParam));
                    }
                    if (aiParam.Digit1 >= 65536)
                    {
                        SelectedAI = aiParam;
                        throw new Exception(String.Format("{0} : 数字量最大范围不能超过65535。", aiParam));
                    }
                }
                // Temperature inputs carry a D index that must lie from 0 to 8191. An input
                // flagged both digital and temperature is checked for both ranges.
                if (aiParam.IsTemperature)
                {
                    if (aiParam.DOffset < 0)
                    {
                        SelectedAI = aiParam;
                        throw new Exception(String.Format("{0} : D的索引不能小于0。", aiParam));
                    }
                    if (aiParam.DOffset >= 8192)
                    {
                        SelectedAI = aiParam;
                        throw new Exception(String.Format("{0} : D的索引不能超过8191。", aiParam));
                    }
                }
            }
            // Outputs always get the digital range check, with no IsDigit test.
            foreach (AIOAnalogOutputParams aoParam in Core.AOs)
            {
                if (aoParam.Digit0 < 0)
                {
                    SelectedAO = aoParam;
                    throw new Exception(String.Format("{0} : 数字量最小范围不能小于0。", aoParam));
                }
                if (aoParam.Digit1 >= 65536)
                {
                    SelectedAO = aoParam;
                    throw new Exception(String.Format("{0} : 数字量最大范围不能超过65535。", aoParam));
                }
            }
        }
    }
}
