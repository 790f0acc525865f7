using SolmeLin.Core.Models;

namespace SolmeLin.Core.Print
{
    /// <summary>
    /// 目录中的一条：标签所指的对象（文字、程序块、网络、功能块、函数、Modbus表、软元件类型、附录指令）和它所在的页号。
    /// 页号在度量时记下，打印时目录使用。
    /// </summary>
    public class MenuLabel
    {
        private SamPrinter parent;
        private MenuLabelFormat format;
        private int id;
        private object datacontext;
        /// <summary>
        /// Page stays 0 until measuring sets it.
        /// </summary>
        private int page;

        public MenuLabel(SamPrinter _parent, MenuLabelFormat _format, int _id, object _datacontext)
        {
            parent = _parent;
            format = _format;
            id = _id;
            datacontext = _datacontext;
        }

        public SamPrinter Parent { get { return parent; } }
        public MenuLabelFormat Format { get { return format; } }
        /// <summary>在目录中的序号</summary>
        public int ID { get { return id; } }
        public object DataContext { get { return datacontext; } }
        /// <summary>所在页号</summary>
        public int Page { get { return page; } set { page = value; } }

        /// <summary>目录中显示的名称</summary>
        public override string ToString()
        {
            // LadderUnitModel is tested after the other model types, and anything else falls back
            // to its own ToString.
            if (datacontext is LadderDiagramModel) return ((LadderDiagramModel)datacontext).Name;
            if (datacontext is LadderNetworkModel)
            {
                var net = (LadderNetworkModel)datacontext;
                // With a null or empty brief, only the Network resource text and the ID are shown.
                // Otherwise the brief follows after a dash.
                return string.IsNullOrEmpty(net.Brief)
                    ? string.Format("{0} {1}", Properties.Resources.Network, net.ID)
                    : string.Format("{0} {1} - {2}", Properties.Resources.Network, net.ID, net.Brief);
            }
            if (datacontext is FuncBlockModel) return ((FuncBlockModel)datacontext).Name;
            if (datacontext is FuncModel) return ((FuncModel)datacontext).Name;
            if (datacontext is ModbusModel) return ((ModbusModel)datacontext).Name;
            // A register type shows as the Register resource text followed by the enum name, such
            // as T.
            if (datacontext is ValueModel.Bases) return string.Format("{0} {1}", Properties.Resources.Register, datacontext);
            if (datacontext is LadderUnitModel) return ((LadderUnitModel)datacontext).ToString();
            // Null data gives an empty string, never null.
            return datacontext?.ToString() ?? string.Empty;
        }
    }
}
