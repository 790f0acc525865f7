namespace SolmeLin.Core.Print
{
    /// <summary>
    /// 打印内容中的一节，E是开始这一节的状态（Prepare_*）
    /// </summary>
    public class PrintSelectItem
    {
        /// <summary>
        /// Expected to be a Prepare_* state, because PrintSelectSettings compares it with the
        /// result of SectionOf.
        /// </summary>
        private Enum_SamPrintStatus e;

        public PrintSelectItem(Enum_SamPrintStatus _e)
        {
            e = _e;
        }

        public Enum_SamPrintStatus E { get { return e; } }

        /// <summary>列表中显示的名称</summary>
        public string Name
        {
            get
            {
                switch (e)
                {
                    case Enum_SamPrintStatus.Prepare_Cover: return "封面";
                    case Enum_SamPrintStatus.Prepare_Menu: return "目录";
                    // These three names come from localized resources; the other names are fixed
                    // text.
                    case Enum_SamPrintStatus.Prepare_Diagram: return Properties.Resources.Diagram;
                    case Enum_SamPrintStatus.Prepare_FuncBlock: return Properties.Resources.FuncBlock;
                    case Enum_SamPrintStatus.Prepare_Modbus: return Properties.Resources.Modbus_Table;
                    case Enum_SamPrintStatus.Prepare_ValueList: return Properties.Resources.MainWindow_Soft_Element_Manager;
                    case Enum_SamPrintStatus.Prepare_ValueInit: return Properties.Resources.MainWindow_Soft_Element_Init;
                    case Enum_SamPrintStatus.Prepare_PlsTable: return "梯形图指令附录";
                    case Enum_SamPrintStatus.Prepare_PLCSetting: return "PLC参数设定";
                }
                // States without a display name fall back to the enum member name.
                return e.ToString();
            }
        }

        public override string ToString() { return Name; }
    }
}
