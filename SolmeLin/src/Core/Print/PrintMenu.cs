/*
 * States and options for printing. Enum_MenuLabel names the menu entries. Enum_SamPrintStatus
 * names the print stages: most printed sections have a Title and a content stage, and a matching
 * Prepare_ stage. Enum_PrintChartLayout picks stretch or a split into two or three.
 */
using SolmeLin.Utility;
using System;
using System.Windows;
using System.Windows.Threading;

namespace SolmeLin.Core.Print
{
    public enum Enum_MenuLabel
    {
        Topmost,
        Diagram,
        Network,
        FuncBlock,
        Func,
        Modbus,
        ValueList,
        PlsBlock,
        PLCSetting
    }
    /// <summary>
    /// None is the first member, so an unset status reads as None.
    /// </summary>
    public enum Enum_SamPrintStatus
    {
        None,
        Done,
        LadderTitle,
        LadderParams,
        NetworkTitle,
        Network,
        Comment,
        FuncBlockTitle,
        FuncBlock,
        ModbusTitle,
        Modbus,
        ValueListTitle,
        ValueList,
        ValueInitTitle,
        ValueInit,
        PlsTableTitle,
        PlsTable,
        PLCSettingTitle,
        PLCSetting,
        Cover,
        MenuTitle,
        Menu,
        Prepare_Diagram,
        Prepare_FuncBlock,
        Prepare_Modbus,
        Prepare_ValueList,
        Prepare_ValueInit,
        Prepare_PlsTable,
        Prepare_PLCSetting,
        Prepare_Cover,
        Prepare_Menu,
    }

    public enum Enum_PrintChartLayout
    {
        Strecth,
        Divide2,
        Divide3
    }
}
