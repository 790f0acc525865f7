using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Print
{
    /* 内容选择设置：打印哪几节，按什么顺序 */
    public class PrintSelectSettings
    {
        private List<PrintSelectItem> items; // 打印的各节，按打印顺序
        private List<PrintSelectItem> others; // 不打印的各节

        public PrintSelectSettings()
        {
            // By default all nine sections are printed in this order, and none are excluded.
            items = new[]
            {
                Enum_SamPrintStatus.Prepare_Cover, Enum_SamPrintStatus.Prepare_Menu, Enum_SamPrintStatus.Prepare_Diagram,
                Enum_SamPrintStatus.Prepare_FuncBlock, Enum_SamPrintStatus.Prepare_Modbus, Enum_SamPrintStatus.Prepare_ValueList,
                Enum_SamPrintStatus.Prepare_ValueInit, Enum_SamPrintStatus.Prepare_PlsTable, Enum_SamPrintStatus.Prepare_PLCSetting,
            }.Select(e => new PrintSelectItem(e)).ToList();
            others = new List<PrintSelectItem>();
        }

        /* 打印的各节（界面中可增删和调整顺序） */
        public IList<PrintSelectItem> Items { get { return items; } }
        /* 不打印的各节 */
        public IList<PrintSelectItem> Others { get { return others; } }

        /// <summary>
        /// 从第一节开始；没有选择任何一节时直接结束
        /// </summary>
        public void ToFirst(SamPrintStatus status)
        {
            // With an empty list, Enter sets the phase straight to Done.
            Enter(status, 0);
        }

        /// <summary>
        /// 进入当前状态所在一节的下一节，没有下一节时结束
        /// </summary>
        public void ToNext(SamPrintStatus status)
        {
            // Maps a detail state such as Network back to Prepare_Diagram, so that it can be found
            // in items. FindIndex takes the first match, so a section should appear only once.
            Enum_SamPrintStatus section = SectionOf(status.Phase);
            int index = items.FindIndex(item => item.E == section);
            // 当前一节不在选择中（不应出现）时也结束，不再从头打印
            Enter(status, index < 0 ? items.Count : index + 1);
        }

        /// <summary>
        /// Clears all progress of the previous section, so the next section starts at its first
        /// item with no continued unit or table. An index at or past Count means Done.
        /// </summary>
        private void Enter(SamPrintStatus status, int index)
        {
            status.Data = null;
            status.ItemIndex = 0;
            status.SubIndex = 0;
            status.CharOffset = 0;
            status.IsUnitContinue = false;
            status.IsTableContinue = false;
            status.Phase = index < items.Count ? items[index].E : Enum_SamPrintStatus.Done;
        }

        /// <summary>
        /// 状态所在的一节（对应的Prepare_*）
        /// </summary>
        public static Enum_SamPrintStatus SectionOf(Enum_SamPrintStatus phase)
        {
            switch (phase)
            {
                case Enum_SamPrintStatus.LadderTitle:
                case Enum_SamPrintStatus.LadderParams:
                case Enum_SamPrintStatus.NetworkTitle:
                case Enum_SamPrintStatus.Network:
                case Enum_SamPrintStatus.Comment:
                    return Enum_SamPrintStatus.Prepare_Diagram;
                case Enum_SamPrintStatus.FuncBlockTitle:
                case Enum_SamPrintStatus.FuncBlock:
                    return Enum_SamPrintStatus.Prepare_FuncBlock;
                case Enum_SamPrintStatus.ModbusTitle:
                case Enum_SamPrintStatus.Modbus:
                    return Enum_SamPrintStatus.Prepare_Modbus;
                case Enum_SamPrintStatus.ValueListTitle:
                case Enum_SamPrintStatus.ValueList:
                    return Enum_SamPrintStatus.Prepare_ValueList;
                case Enum_SamPrintStatus.ValueInitTitle:
                case Enum_SamPrintStatus.ValueInit:
                    return Enum_SamPrintStatus.Prepare_ValueInit;
                case Enum_SamPrintStatus.PlsTableTitle:
                case Enum_SamPrintStatus.PlsTable:
                    return Enum_SamPrintStatus.Prepare_PlsTable;
                case Enum_SamPrintStatus.PLCSettingTitle:
                case Enum_SamPrintStatus.PLCSetting:
                    return Enum_SamPrintStatus.Prepare_PLCSetting;
                case Enum_SamPrintStatus.Cover:
                    return Enum_SamPrintStatus.Prepare_Cover;
                case Enum_SamPrintStatus.MenuTitle:
                case Enum_SamPrintStatus.Menu:
                    return Enum_SamPrintStatus.Prepare_Menu;
            }
            // Prepare_* states and unlisted states map to themselves, so Done maps to Done, and
            // ToNext then ends printing.
            return phase;
        }
    }
}
