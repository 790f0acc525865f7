using System.ComponentModel;

namespace SolmeLin.Core.Print
{
    /// <summary>
    /// 一类目录标签的格式：是否列入目录，缩进层级
    /// </summary>
    public class MenuLabelFormat : INotifyPropertyChanged
    {
        private Enum_MenuLabel e;
        private bool isvisible;
        private int level;

        /// <summary>
        /// Labels are listed in the table of contents unless told otherwise. Level 0 means no
        /// indent.
        /// </summary>
        public MenuLabelFormat(Enum_MenuLabel _e, int _level, bool _isvisible = true)
        {
            e = _e;
            level = _level;
            isvisible = _isvisible;
        }

        public Enum_MenuLabel E { get { return e; } }
        /// <summary>是否列入目录</summary>
        public bool IsVisible { get { return isvisible; } set { isvisible = value; IvProp("IsVisible"); } }
        /// <summary>缩进层级，0为顶格</summary>
        public int Level { get { return level; } set { level = value; IvProp("Level"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter raises this, even when the new value equals the old one.
        /// </summary>
        protected void IvProp(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
