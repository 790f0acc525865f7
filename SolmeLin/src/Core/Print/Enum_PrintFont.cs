namespace SolmeLin.Core.Print
{
    /// <summary>
    /// 打印中各类文本的字体。数值是字体设置的下标并按下标保存（见PrintFontSettings.SaveGlobal），只在末尾添加。
    /// 字体对话框的预览（SamPrinter.DialogPreview）和打印使用同一组字体。
    /// </summary>
    public enum Enum_PrintFont
    {
        /// <summary>一级标题：程序块、功能块、Modbus表、目录和PLC设置各项的标题</summary>
        Menu_1,
        /// <summary>二级标题：网络、程序参数、软元件表和指令附录各项的标题</summary>
        Menu_2,
        /// <summary>注释：程序块和网络的说明、元件注释</summary>
        Menu_3,
        /// <summary>梯形图和FBD元件</summary>
        Menu_4,
        /// <summary>正文：PLC设置、指令附录的内容</summary>
        Regular,
        /// <summary>函数功能块代码</summary>
        Function,
        /// <summary>软元件、程序参数和初始化表格</summary>
        RegAlias,
        /// <summary>Modbus表格</summary>
        Modbus,
        /// <summary>图表的标题和刻度</summary>
        Charting,
        /// <summary>封面标题</summary>
        Cover,
        /// <summary>封面的作者和日期</summary>
        CoverText,
        /// <summary>目录条目</summary>
        Contents,
        /// <summary>页眉</summary>
        Header,
        /// <summary>页脚和页码</summary>
        Footer,
    }
}
