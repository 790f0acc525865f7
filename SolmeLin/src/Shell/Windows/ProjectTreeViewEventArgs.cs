namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 工程树请求打开或处理的种类
    /// </summary>
    public enum ProjectTreeViewOpenTypes
    {
        ItemDoubleClick,
        ChangePassword,
        CreateParamsFuncBlock,
        CreateLadderFuncBlock,
        Property,
        Convert,
    }

    /// <summary>
    /// 工程树发给交互中心的事件：种类、结点关联的对象和结点
    /// </summary>
    public class ProjectTreeViewEventArgs : IWindowEventArgs
    {
        public ProjectTreeViewEventArgs(ProjectTreeViewOpenTypes _type, object _relativeobject, QuickTreeViewInfo _item)
        {
            Type = _type;
            RelativeObject = _relativeobject;
            Item = _item;
        }

        public ProjectTreeViewOpenTypes Type { get; private set; }
        public object RelativeObject { get; private set; }
        public QuickTreeViewInfo Item { get; private set; }
        public int Flags { get { return (int)Type; } }
        public object TargetedObject { get { return Item; } }
    }
}
