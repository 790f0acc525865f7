/*
 * Counts pages, builds table-of-contents labels, draws sample previews for the print dialog, and
 * places text that may run across page breaks. Measure repeatedly runs the page handler in
 * measuring mode until it stops requesting pages, stores the count, then resets the shared status
 * so the real print starts from the same point. HandleText draws text from status.CharOffset
 * onward; when only part of it fits, it stores how far it got and calls HandlePageEnd, which asks
 * for another page or cancels the run depending on isfirst. DialogEnter and DialogLeave wrap any
 * DialogPreview calls, and each DialogPreview call draws a fixed sample for one font category into
 * a caller-supplied Graphics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using SolmeLin.Core.Models;

namespace SolmeLin.Core.Print
{
    /// <summary>
    /// 梯形图打印机
    /// </summary>
    public partial class SamPrinter : IDisposable
    {
        /// <summary>
        /// 度量页面总数
        /// </summary>
        private void Measure()
        {
            // ismeasuring stays set for the whole counting loop and is cleared before pagecount is
            // taken. AddMenu numbers each label by the current list size, so the fresh list makes
            // label indices start again from 0.
            ismeasuring = true;
            labels = new List<MenuLabel>();
            lbprogram = lbfuncblock = lbmodbus = lbvaluelist = lbvalueinit = lbplstable = lbplcsetting = null;
            ResetStatus();

            // 记录页数
            pageindex = 0;
            status.Phase = Enum_SamPrintStatus.None;
            printEventArgs.Cancel = false;
            // HasMorePages starts as true only to enter the loop. Each pass clears both flags, so
            // the page handler must set HasMorePages again (as HandlePageEnd does) to go on.
            // Cancel, or HandlePrintEnd clearing the flag, stops the loop.
            printEventArgs.HasMorePages = true;
            while (!printEventArgs.Cancel && printEventArgs.HasMorePages)
            {
                printEventArgs.Cancel = false;
                printEventArgs.HasMorePages = false;
                OnPrintPage(this, printEventArgs);
            }
            ismeasuring = false;
            // pageindex was 0 before the loop, so pagecount is whatever value the loop left in it.
            pagecount = pageindex;

            // 重置回原值
            pageindex = 0;
            // The real print pass must start from the same clean status as the counting pass, or
            // it would resume mid-section where counting ended.
            ResetStatus();
            prdoc.DocumentName = parent.ProjName;
            // Both flags are cleared so printEventArgs is not left reporting another page after
            // counting.
            printEventArgs.Cancel = false;
            printEventArgs.HasMorePages = false;
        }

        /// <summary>
        /// Both passes start from the same state: no section, no text, table or element left over.
        /// </summary>
        private void ResetStatus()
        {
            status.Phase = Enum_SamPrintStatus.None;
            status.Data = null;
            status.CharOffset = 0;
            status.TableTask = null;
            status.IsTableContinue = false;
            status.IsUnitContinue = false;
            // A new queue replaces the old one, so lines carried over from the last page of an
            // earlier pass are dropped.
            continueLineCount = 0;
            continueLines = new Queue<SamPrintContinueLine>();
        }

        /// <summary>
        /// 从指定界面的梯形图程序块添加目录标签
        /// </summary>
        /// <param name="lditem">界面元素实例</param>
        protected void AddMenu(PrintLadderItem lditem)
        {
            MenuLabelFormat fmtd = meset.GetFormat(Enum_MenuLabel.Diagram);
            MenuLabelFormat fmtn = meset.GetFormat(Enum_MenuLabel.Network);

            // A hidden diagram label also suppresses its network labels, so network labels appear
            // only when both formats are visible.
            if (!fmtd.IsVisible)
                return;
            // 添加主程序块
            MenuLabel lbl = new MenuLabel(this, fmtd, labels.Count(), lditem.Core);
            labels.Add(lbl);

            if (!fmtn.IsVisible)
                return;
            // With a network range, N0 through N1 are listed inclusive; otherwise every network is
            // listed. For example, NetworkCount 3 gives 0, 1, 2, and NetworkCount 0 gives ln1 =
            // -1, so the loop adds nothing. N1 must be a valid index into Children.
            int ln0 = lditem.IsNetRange ? lditem.N0 : 0;
            int ln1 = lditem.IsNetRange ? lditem.N1 : lditem.Core.NetworkCount - 1;

            // 添加网络块
            for (int i = ln0; i <= ln1; i++)
            {
                LadderNetworkModel net = lditem.Core.Children[i];
                // Each label takes the list size before it is added as its index, so indices stay
                // consecutive across all AddMenu calls.
                lbl = new MenuLabel(this, fmtn, labels.Count(), net);
                labels.Add(lbl);
            }
         }

        /// <summary>
        /// 从指定界面的功能块程序块添加目录标签
        /// </summary>
        /// <param name="fb"></param>
        protected void AddMenu(FuncBlockModel fb)
        {
            MenuLabelFormat fmtf = meset.GetFormat(Enum_MenuLabel.FuncBlock);
            MenuLabelFormat fmtt = meset.GetFormat(Enum_MenuLabel.Func);

            // As with diagrams, function labels are added only when the block label is visible
            // too.
            if (!fmtf.IsVisible)
                return;

            MenuLabel lbl = new MenuLabel(this, fmtf, labels.Count(), fb);
            labels.Add(lbl);

            if (!fmtt.IsVisible)
                return;

            // 添加函数块块
            foreach (FuncModel fm in fb.Funcs)
            {
                lbl = new MenuLabel(this, fmtt, labels.Count(), fm);
                labels.Add(lbl);
            }
        }

        /// <summary>
        /// 进入打印面板
        /// </summary>
        public void DialogEnter()
        {
            // isdialog is set before OnBeginPrint, so the begin handler already runs in dialog
            // mode. DialogLeave clears it only after OnEndPrint, so the two calls must be paired.
            isdialog = true;
            OnBeginPrint(this, new PrintEventArgs());
        }

        /// <summary>
        /// 离开打印面板
        /// </summary>
        public void DialogLeave()
        {
            OnEndPrint(this, new PrintEventArgs());
            isdialog = false;
        }

        /// <summary>
        /// 在预览控件中预览信息
        /// </summary>
        /// <param name="_g"></param>
        /// <param name="_font"></param>
        public void DialogPreview(Graphics _g, Enum_PrintFont _font)
        {
            // The preview Graphics is used for both drawing and measuring, so sizes match what is
            // shown in the preview control.
            graphics = _g;
            measureGraphics = graphics;
            // The cast to int drops any fraction of printarea, and the same rectangle serves as
            // both margin and page bounds.
            Rectangle rectangle = new Rectangle((int)printarea.X, (int)printarea.Y, (int)printarea.Width, (int)printarea.Height);
            printEventArgs = new PrintPageEventArgs(measureGraphics, rectangle, rectangle, pgset);
            currentX = printarea.X;
            currentY = printarea.Y;
            pageindex = 1;

            // ishighlight marks the font being previewed. The table cases clear it again, and it
            // is always cleared at the end so later drawing is not highlighted.
            ishighlight = true;
            highlightfont = _font;

            tableColumnWidths = new List<float>();
            tableColumnTexts = new List<string>();
            switch (_font)
            {
                case Enum_PrintFont.Menu_1:
                case Enum_PrintFont.Menu_2:
                case Enum_PrintFont.Menu_3:
                case Enum_PrintFont.Menu_4:
                    HandleText("主程序", Enum_PrintFont.Menu_1, null);
                    HandleText("网络 0", Enum_PrintFont.Menu_2, null);
                    HandleText("这是一段对程序的第一个网络的注释...", Enum_PrintFont.Menu_3, null);
                    HandleUnitDemo();
                    HandleText("网络 1", Enum_PrintFont.Menu_2, null);
                    HandleText("这是一段对程序的第二个网络的注释...", Enum_PrintFont.Menu_3, null);
                    HandleUnitDemo();
                    break;
                case Enum_PrintFont.Regular:
                    HandleText("主标题", Enum_PrintFont.Menu_1, null);
                    HandleText("副标题 1", Enum_PrintFont.Menu_2, null);
                    HandleText("这里是一段正文...", Enum_PrintFont.Regular, null);
                    HandleText("副标题 2", Enum_PrintFont.Menu_2, null);
                    HandleText("这里是下一段正文...", Enum_PrintFont.Regular, null);
                    break;
                case Enum_PrintFont.Function:
                    HandleText("函数功能块", Enum_PrintFont.Menu_1, null);
                    HandleText("void calc_add(int a, int b, DWORD c)\n{\n\tc[0] = a + b;\n}\n", Enum_PrintFont.Function, null);
                    break;
                case Enum_PrintFont.RegAlias:
                    
                    // The first DrawTable call carries the column titles and is the only one
                    // passing true. The later rows reuse the same widths.
                    ishighlight = false;
                    tableColumnWidths.Add(120);
                    tableColumnWidths.Add(120);
                    tableColumnWidths.Add(120);
                    tableColumnTexts.Add(SolmeLin.Properties.Resources.Register);
                    tableColumnTexts.Add(SolmeLin.Properties.Resources.Comment);
                    tableColumnTexts.Add(SolmeLin.Properties.Resources.Element_Alias);
                    DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.RegAlias, StringFormat_Default, true);

                    tableColumnTexts.Clear();
                    tableColumnTexts.Add("X0");
                    tableColumnTexts.Add("第一个输入");
                    tableColumnTexts.Add("In_1");
                    DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.RegAlias, StringFormat_Default, false);

                    tableColumnTexts.Clear();
                    tableColumnTexts.Add("X1");
                    tableColumnTexts.Add("第二个输入");
                    tableColumnTexts.Add("In_2");
                    DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.RegAlias, StringFormat_Default, false);

                    tableColumnTexts.Clear();
                    tableColumnTexts.Add("Y0");
                    tableColumnTexts.Add("第一个输出");
                    tableColumnTexts.Add("Out_1");
                    DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.RegAlias, StringFormat_Default, false);

                    tableColumnTexts.Clear();
                    tableColumnTexts.Add("Y1");
                    tableColumnTexts.Add("第二个输出");
                    tableColumnTexts.Add("Out_2");
                    DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.RegAlias, StringFormat_Default, false); 
                    
                    break;
                case Enum_PrintFont.Modbus:
                    ishighlight = false;
                    // The usable width is the print area minus two cell margins for each of the
                    // six columns. The first column gets a fixed 70, and the rest is split 1/6,
                    // 1/3, 1/6, 1/6, 1/6, which adds up to exactly u. For example, width 600 with
                    // a margin of 2 gives u = 576, then 506 after the first column, so the columns
                    // are about 84.3, 168.7, 84.3, 84.3, 84.3.
                    float u = this.printarea.Width - Margin_TableCeil * 6f * 2f;
                    ModbusItem mi = new ModbusItem(null);
                    tableColumnWidths = new List<float>();
                    tableColumnTexts = new List<string>();
                    tableColumnWidths.Add(70f);
                    u -= 70f;
                    tableColumnWidths.Add(u / 6f);
                    tableColumnWidths.Add(u / 3f);
                    tableColumnWidths.Add(u / 6f);
                    tableColumnWidths.Add(u / 6f);
                    tableColumnWidths.Add(u / 6f);
                    tableColumnTexts.Add(SolmeLin.Properties.Resources.Modbus_Item_ID);
                    tableColumnTexts.Add(SolmeLin.Properties.Resources.Modbus_Slave_Station_Number);
                    tableColumnTexts.Add(SolmeLin.Properties.Resources.Modbus_Function_Code);
                    tableColumnTexts.Add(SolmeLin.Properties.Resources.Modbus_Slave_Register);
                    tableColumnTexts.Add(SolmeLin.Properties.Resources.Modbus_Slave_Length);
                    tableColumnTexts.Add(SolmeLin.Properties.Resources.Modbus_Master_Register);
                    DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Modbus, StringFormat_Default, true);

                    tableColumnTexts.Clear();
                    tableColumnTexts.Add("0");
                    tableColumnTexts.Add("0");
                    // The sample rows index SelectedHandleCodes at 0, 1 and 2, so it must return
                    // at least three codes.
                    tableColumnTexts.Add(mi.SelectedHandleCodes()[0]);
                    tableColumnTexts.Add("10000");
                    tableColumnTexts.Add("100");
                    tableColumnTexts.Add("M0");
                    DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Modbus, StringFormat_Default, false);

                    tableColumnTexts.Clear();
                    tableColumnTexts.Add("1");
                    tableColumnTexts.Add("0");
                    tableColumnTexts.Add(mi.SelectedHandleCodes()[1]);
                    tableColumnTexts.Add("5000");
                    tableColumnTexts.Add("1");
                    tableColumnTexts.Add("M100");
                    DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Modbus, StringFormat_Default, false);

                    tableColumnTexts.Clear();
                    tableColumnTexts.Add("2");
                    tableColumnTexts.Add("0");
                    tableColumnTexts.Add(mi.SelectedHandleCodes()[2]);
                    tableColumnTexts.Add("42000");
                    tableColumnTexts.Add("100");
                    tableColumnTexts.Add("D100");
                    DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Modbus, StringFormat_Default, false); 
                    break;
                case Enum_PrintFont.Charting:
                    
                    // The four sample values lie in the 0–100 range of the source rectangle. The
                    // target spans the print area width less 12 and a third of its height less 2.
                    RectangleF rect_src = new RectangleF(0, 0, 100, 100);
                    RectangleF rect_trg = new RectangleF(printarea.X, printarea.Y, printarea.Width - 12, printarea.Height / 3 - 2);
                    List<float> data = new List<float>();
                    data.Add(00);
                    data.Add(00);
                    data.Add(100);
                    data.Add(100);
                    DrawChart(data, new string[] { "图表 1 " }, null, rect_src, rect_trg); 
                    break;
                case Enum_PrintFont.Cover:
                    HandleText(coverSettings.Title, Enum_PrintFont.Cover, null);
                    break;
                case Enum_PrintFont.CoverText:
                    HandleText(coverSettings.Author + "\n" + coverSettings.Date, Enum_PrintFont.CoverText, null);
                    break;
                case Enum_PrintFont.Contents:
                    HandleText("目录", Enum_PrintFont.Menu_1, null);
                    HandleText("主程序 ........................ 3\n网络 0 ........................ 3", Enum_PrintFont.Contents, null);
                    break;
                case Enum_PrintFont.Header:
                case Enum_PrintFont.Footer:
                    // The header preview shows the layout's real header text, while the footer
                    // shows a fixed sample page label.
                    HandleText(_font == Enum_PrintFont.Header ? lyset.TextUp : "第 2 页", _font, null);
                    break;
            }

            ishighlight = false;
        }

        /// <summary>
        /// 最后一页时的结尾操作
        /// </summary>
        protected void HandlePrintEnd()
        {
            // Unlike HandlePageEnd, this ends the document for good: no further page is requested,
            // and the phase is marked Done.
            printEventArgs.HasMorePages = false;
            status.Phase = Enum_SamPrintStatus.Done;
            isloop = false;
        }

        /// <summary>
        /// 页面结尾时进行的操作
        /// </summary>
        protected void HandlePageEnd()
        {
            // isfirst stays set until HandleText has placed at least one character. While it is
            // set, a page break cancels the run instead of asking for another page, and Cancel
            // ends Measure's loop.
            if (!isfirst)
                printEventArgs.HasMorePages = true;
            else
            {
                printEventArgs.HasMorePages = false;
                printEventArgs.Cancel = true;
            }
            isloop = false;
        }

        /// <summary>
        /// 绘制文本块
        /// </summary>
        /// <param name="text">需要绘制的文本</param>
        /// <param name="e">绘制的字体枚举</param>
        /// <param name="callback">结尾操作</param>
        protected void HandleText(string text, Enum_PrintFont e, Action callback)
        {
            SizeF size = new SizeF();
            int ci;
            FontEx f = ftset.GetEx(e); // 指定输出字体格式
            text = ConvTab(text); // 处理文本中的Tab和换行符

            // 处理文本的换行显示
            if (status.CharOffset > 0 && status.CharOffset < text.Length)
                text = text.Substring(status.CharOffset);
            else
                currentY += f.MarginUp;
            // The left margin is applied only around the DrawText call and removed afterwards, so
            // currentX returns to the column start.
            currentX += f.MarginLeft;
            // A false result from DrawText ends the page.
            if (!DrawText(text, e, currentX, currentY, out ci, out size))
                HandlePageEnd();
            currentX -= f.MarginLeft;
            // The callback runs only after the whole text is printed, so follow-on content never
            // starts on the page where the text was cut.
            // text is already cut at CharOffset, so only what was placed now counts.
            if (ci >= text.Length)
            {
                status.CharOffset = 0;
                currentY += size.Height;
                currentY += f.MarginDown;
                if (callback != null)
                    callback();
            }
            else
            {
                // For example, a 100-character text that fits 60 characters stores CharOffset 60.
                // The next call draws the remaining 40; since ci = 40 reaches the cut text's
                // length, the offset returns to 0.
                status.CharOffset += ci;
                // Clearing isfirst only when something was placed makes the following
                // HandlePageEnd request a new page rather than cancel.
                if (ci > 0)
                    isfirst = false;
                HandlePageEnd();
            }
        }
    }
}
