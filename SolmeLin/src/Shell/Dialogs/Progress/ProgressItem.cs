using System.ComponentModel;

namespace SolmeLin.Shell.Dialogs.Progress
{
    /// <summary>
    /// 进度列表中的一项：文字、状态和百分比，改变时通知视图
    /// </summary>
    public class ProgressItem : INotifyPropertyChanged
    {
        public ProgressItem(ProgressScheduleDialog _parent, string _text, ProgressStatus _status = ProgressStatus.Text)
        {
            parent = _parent;
            text = _text;
            status = _status;
        }

        private ProgressScheduleDialog parent;
        /// <summary>所在的进度对话框，按钮和密码交给它</summary>
        public ProgressScheduleDialog Parent { get { return parent; } }

        /// <summary>显示它的视图，没有显示时为空</summary>
        public ProgressItemView View { get; set; }

        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; InvokePropertyChanged("Text"); }
        }

        private ProgressStatus status;
        public ProgressStatus Status
        {
            get { return status; }
            set { status = value; InvokePropertyChanged("Status"); }
        }

        private double percentage;
        /// <summary>进度，0~100</summary>
        public double Percentage
        {
            get { return percentage; }
            set { percentage = value < 0 ? 0 : (value > 100 ? 100 : value); InvokePropertyChanged("Percentage"); }
        }

        private bool yesno;
        /// <summary>不论状态都显示是/否按钮</summary>
        public bool YesNo
        {
            get { return yesno; }
            set { yesno = value; InvokePropertyChanged("YesNo"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }
    }
}
