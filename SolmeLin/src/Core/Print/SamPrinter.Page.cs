// SamPrinter.Page.cs
//
// SolmeLin ladder diagram printer class.
//

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using SolmeLin.Core.Models;
using SolmeLin.Utility;

namespace SolmeLin.Core.Print
{
    /// <summary>
    /// 梯形图程序打印类。
    /// </summary>
    public partial class SamPrinter : IDisposable
    {
        #region 输出

        /// <summary>
        /// Prints a project page by page as a resumable state machine. OnBeginPrint sizes the page
        /// and print areas, resets the shared lists and the page counter, and gathers the
        /// value-list and pulse-unit data. Each PrintPage event then calls HandlePage, which draws
        /// headers and footers, finishes any table split across pages, and loops over status.Phase,
        /// dispatching to the Handle* methods until isloop becomes false. SamPrintStatus holds the
        /// cursor shared by every step: the phase, the current data object, the indices and any
        /// pending unit or table. While ismeasuring is set, the same pass records the page number
        /// of each contents label.
        /// </summary>
        public static readonly Pen Pen_Line = new Pen(Brushes.Black, 1);
        public static readonly Pen Pen_Table = new Pen(Brushes.Black, 1);
        public static readonly Pen Pen_Ruler = new Pen(Brushes.Black, 2);
        /// <summary>
        /// Grey dashed pen whose pattern is 4 units drawn, then 4 units blank.
        /// </summary>
        public static readonly Pen Pen_Ceil = new Pen(Brushes.Gray, 1) { DashStyle = DashStyle.Dash, DashPattern = new float[] { 4, 4 } };
        public static readonly Pen Pen_Tend = new Pen(Brushes.Black, 1);
        public static readonly Pen Pen_Margin = new Pen(Brushes.Gray, 1);
        public static readonly Pen Pen_HighLight = new Pen(Brushes.Green, 1);

        public static readonly float Margin_Rect = 2;
        public static readonly float Margin_TableCeil = 1;
        public static readonly float Margin_ChartX = 20;            // 梯图左边距
        public static readonly float Margin_ChartY = 100;           // 梯图竖直边距
        /// <summary>
        /// Also sets the height of the header and footer text boxes in HandlePage, and a sixth of
        /// it (4) is how far the page label sits below the bottom edge of the print area.
        /// </summary>
        public static readonly float Margin_ChartTitle = 24;        // 梯图程序头高
        public static readonly float Size_Arrow = 8;
        public static readonly float Span_Arrow = 4;
        public static readonly float Length_Arrow_FBD = 8;         // FBD箭头宽度
        public static readonly float Size_Arrow_FBD = 4;           // FBD箭头长度
        public static readonly float Span_Arrow_FBD = 4;           // FBD箭头高度
        public static readonly float Size_ChartCP = 5;

        /// <summary>
        /// Every format uses LineLimit, so only whole lines are drawn in a layout box. The formats
        /// differ only in alignment and in how text is cut off.
        /// </summary>
        public static readonly StringFormat StringFormat_Default = new StringFormat(StringFormatFlags.LineLimit) { Trimming = StringTrimming.Character };
        public static readonly StringFormat StringFormat_Center = new StringFormat(StringFormatFlags.LineLimit) { Alignment = StringAlignment.Center, Trimming = StringTrimming.Character };
        public static readonly StringFormat StringFormat_TrimmingWord = new StringFormat(StringFormatFlags.LineLimit) { Trimming = StringTrimming.EllipsisWord };
        public static readonly StringFormat StringFormat_TrimmingPath = new StringFormat(StringFormatFlags.LineLimit) { Trimming = StringTrimming.EllipsisPath };
        public static readonly StringFormat StringFormat_Right = new StringFormat(StringFormatFlags.LineLimit) { Alignment = StringAlignment.Far, Trimming = StringTrimming.Character };
        public static readonly StringFormat StringFormat_RightDown = new StringFormat(StringFormatFlags.LineLimit) { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far, Trimming = StringTrimming.Character };
        public static readonly StringFormat StringFormat_MenuDash = new StringFormat(StringFormatFlags.LineLimit) { Alignment = StringAlignment.Far, Trimming = StringTrimming.Character };
        public static readonly StringFormat StringFormat_PageNumber = new StringFormat(StringFormatFlags.LineLimit) { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.Character };

        #endregion
        #region 逻辑

        /// <summary>
        /// Builds a fresh print job from the page settings. pagearea is the full sheet and
        /// printarea is the sheet minus its margins. For example, a sheet 850 wide with left and
        /// right margins of 100 gives printarea X=100 and Width=650. All cross-page state is
        /// cleared here, so a second print of the same printer starts from page 0.
        /// </summary>
        private void OnBeginPrint(object sender, PrintEventArgs e)
        {
            // 设置页面参数
            Rectangle pgrt = pgset.Bounds;
            Margins margin = pgset.Margins;

            pagearea = new RectangleF(0, 0, pgrt.Width, pgrt.Height);
            printarea = new RectangleF(margin.Left, margin.Top, pgrt.Width - margin.Left - margin.Right, pgrt.Height - margin.Top - margin.Bottom);

            continueLineCount = 0;
            continueLines = new Queue<SamPrintContinueLine>();
            plsUnits = new List<LadderUnitModel>();
            tableColumnWidths = new List<float>();
            tableColumnTexts = new List<string>();
            pageindex = 0;

            fbdtime = FBDUnitModel.GetTime();                   // 获取系统时间，供所有FBD元件统一计时

            // These must run before the first page, because the Prepare_ValueList and
            // Prepare_PlsTable phases check whether valueBases and plsUnits are empty to decide
            // whether to print those sections.
            GatherValueList();
            GatherPlsUnits();

            // Phase None makes the first loop pass in HandlePage call slset.ToFirst, which selects
            // the first section to print.
            status.Phase = Enum_SamPrintStatus.None;
        }

        private void OnEndPrint(object sender, PrintEventArgs e)
        {
            // Resetting the phase here means a later job enters through None again instead of the
            // phase where this job stopped.
            status.Phase = Enum_SamPrintStatus.None;
        }

        /// <summary>
        /// Each page event brings its own Graphics. measureGraphics is pointed at the same device,
        /// so text measured during real printing matches what is drawn.
        /// </summary>
        private void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            printEventArgs = e;
            graphics = e.Graphics;
            measureGraphics = graphics;

            HandlePage();
        }

        /// <summary>
        /// Lays out one page. It first advances the page counter and resets the drawing cursor. It
        /// then adds the header and footer, resumes any unfinished table, and runs the phase loop
        /// until a handler clears isloop.
        /// </summary>
        protected void HandlePage()
        {
            // Before the first real page, Measure runs once. The ismeasuring check stops this from
            // firing again while a measuring pass is running through this method.
            if (pageindex == 0 && !ismeasuring)
            {
                Measure();
            }

            // 打印页眉页脚
            ++pageindex;
            currentX = printarea.X;
            currentY = printarea.Y;
            isfirst = true;
            isloop = true;

            // Headers, footers and page labels are drawn only from page 2 on, so the first page
            // never carries them. The header box lies in the top margin, just above printarea.Top,
            // and the footer box lies just below printarea.Bottom.
            if (pageindex >= 2)
            {
                if (lyset.IsLineUp)
                {
                    DrawLine(Pen_Margin, printarea.Left, printarea.Top, printarea.Right, printarea.Top);
                }

                if (lyset.IsLineDown)
                {
                    DrawLine(Pen_Margin, printarea.Left, printarea.Bottom, printarea.Right, printarea.Bottom);
                }

                // Receive DrawText's measurement results, which this method does not use.
                int cih;
                SizeF siz;

                if (!String.IsNullOrEmpty(lyset.TextUp))
                {
                    DrawText(lyset.TextUp, Enum_PrintFont.Header, new RectangleF(printarea.Left, printarea.Top - Margin_ChartTitle, printarea.Width, Margin_ChartTitle), lyset.FmtUp, out cih, out siz);
                }

                if (!String.IsNullOrEmpty(lyset.TextDown))
                {
                    DrawText(lyset.TextDown, Enum_PrintFont.Footer, new RectangleF(printarea.Left, printarea.Bottom, printarea.Width, Margin_ChartTitle), lyset.FmtDown, out cih, out siz);
                }

                if (lyset.IsPageLabel)
                {
                    // Formats the page label as "第 n 页", centred in a box 4 units below the bottom
                    // edge; for example, page 3 prints "第 3 页".
                    DrawText(String.Format("第 {0} 页", pageindex), Enum_PrintFont.Footer, new RectangleF(printarea.Left, printarea.Bottom + Margin_ChartTitle / 6, printarea.Width, Margin_ChartTitle), StringFormat_Center, out cih, out siz);
                }
            }

            // 若之前的表格未结束，则继续绘表格
            if (status.TableTask != null)
            {
                // A table row that did not fit on the previous page is stored in status.TableTask.
                // It is redrawn first here, and if it still does not fit, this page ends as well.
                TableTask t = status.TableTask;
                if (!DrawTable(t.Strings, t.Widths, t.Font, t.StrFmt, false))
                {
                    HandlePageEnd();
                }
                // Cleared after the resumed table, so the phase loop does not treat its first item
                // as the top of the page.
                isfirst = false;
            }

            // Each pass handles one step of the current phase: it draws something, moves the
            // status forward, or ends the page. Handlers that end the page clear isloop, which
            // ends this loop.
            while (isloop)
            {
                switch (status.Phase)
                {
                    case Enum_SamPrintStatus.None:              // 初始化工作
                        slset.ToFirst(status);
                        break;
                    case Enum_SamPrintStatus.Done:              // 收尾工作
                        HandlePrintEnd();
                        break;
                    case Enum_SamPrintStatus.Prepare_Cover:
                        HandleCoverInit();
                        break;
                    case Enum_SamPrintStatus.Prepare_Menu:
                        HandleMenuInit();
                        break;
                    case Enum_SamPrintStatus.Prepare_Diagram:
                        // Continuation lines belong to a single diagram run, so the queue and its
                        // counter are reset before the first diagram. If ldset.ToFirst finds
                        // nothing to print, the section is skipped.
                        continueLineCount = 0;
                        continueLines = new Queue<SamPrintContinueLine>();
                        labelindex = -1;
                        if (!ldset.ToFirst(status))
                        {
                            slset.ToNext(status);
                        }
                        break;
                    case Enum_SamPrintStatus.Prepare_FuncBlock:
                        // Setting labelindex to -1 tells the following title phase to restart its
                        // contents-label search from that section's root label.
                        labelindex = -1;
                        if (GetNextFuncBlock())
                        {
                            HandleNextFuncBlock();
                        }
                        else
                        {
                            slset.ToNext(status);
                        }
                        break;
                    case Enum_SamPrintStatus.Prepare_Modbus:
                        labelindex = -1;
                        if (GetNextModbus())
                        {
                            HandleNextModbus();
                        }
                        else
                        {
                            slset.ToNext(status);
                        }
                        break;
                    case Enum_SamPrintStatus.Prepare_ValueList:
                        labelindex = -1;
                        // Without commented or aliased registers the section is skipped.
                        if (valueBases.Count() > 0)
                        {
                            HandleValueListInit();
                        }
                        else
                        {
                            slset.ToNext(status);
                        }
                        break;
                    case Enum_SamPrintStatus.Prepare_ValueInit:
                        HandleValueInitInit();
                        break;
                    case Enum_SamPrintStatus.Prepare_PlsTable:
                        labelindex = -1;
                        // The pulse table section is skipped when GatherPlsUnits found no pulse
                        // units.
                        if (plsUnits.Count() > 0)
                        {
                            HandlePlsTableInit();
                        }
                        else
                        {
                            slset.ToNext(status);
                        }
                        break;
                    case Enum_SamPrintStatus.Prepare_PLCSetting:
                        HandlePlcSettingInit();
                        break;
                    case Enum_SamPrintStatus.LadderTitle:       // 绘制梯形图页眉
                        // Ladder titles take two steps, selected by ItemIndex: 0 prints the name
                        // line and 1 prints the description. The delegate passed to HandleText
                        // moves to the next step, so a step that has not finished is repeated on
                        // the next pass.
                        if (status.ItemIndex == 0)
                        {
                            // Measuring only. The search starts at the program root label, whose
                            // ID is used as its position in labels. It walks forward to the label
                            // whose DataContext is this diagram and stamps it with the current
                            // page. For example, if the root ID is 3 and the diagram's label is at
                            // 5, entries 3 and 4 are skipped.
                            if (ismeasuring && lbprogram != null)
                            {
                                if (labelindex < 0)
                                {
                                    labelindex = lbprogram.ID;
                                    lbprogram.Page = pageindex;
                                }

                                while (labelindex < labels.Count() && labels[labelindex].DataContext != status.Data)
                                {
                                    ++labelindex;
                                }

                                if (labelindex < labels.Count())
                                {
                                    labels[labelindex].Page = pageindex;
                                }
                            }

                            HandleText(String.Format("{0} : {1}", Properties.Resources.Diagram, status.Diagram.Name), Enum_PrintFont.Menu_1,
                                delegate()
                                {
                                    status.ItemIndex = 1;
                                });
                        }
                        else if (status.ItemIndex == 1)
                        {
                            HandleText(status.Diagram.Description, Enum_PrintFont.Menu_3,
                                delegate()
                                {
                                    status.ItemIndex = 0;
                                    status.Phase = Enum_SamPrintStatus.LadderParams;
                                });
                        }
                        break;
                    case Enum_SamPrintStatus.LadderParams:      // 绘制程序参数（标题是否绘制，是否继续绘制）
                        // A diagram with no arguments goes straight to its first network.
                        // Otherwise ItemIndex 0 prints the heading, 1 prints the table header, and
                        // 2 and up print one argument row each.
                        if (status.Diagram.Args.Count() == 0)
                        {
                            ldset.ToFirstNetwork(status);
                        }
                        else if (status.ItemIndex == 0)
                        {
                            HandleText("程序参数", Enum_PrintFont.Menu_2, delegate()
                                {
                                    status.ItemIndex = 1;
                                });
                        }
                        else if (status.ItemIndex == 1)
                        {
                            // The usable width loses 12 cell margins (12 units). The ID column
                            // gets a fixed 60, and the rest is split 2:1:1:3 in sevenths. For
                            // example, a width of 650 gives 638 and then 578, so the columns are
                            // 60, 165.1, 82.6, 82.6 and 247.7.
                            float tw = printarea.Width - Margin_TableCeil * 12;
                            tableColumnWidths = new List<float>();
                            tableColumnTexts = new List<string>();

                            tableColumnWidths.Add(60);
                            tw -= 60;
                            tableColumnWidths.Add(tw / 7 * 2);
                            tableColumnWidths.Add(tw / 7);
                            tableColumnWidths.Add(tw / 7);
                            tableColumnWidths.Add(tw / 7 * 3);
                            tableColumnTexts.Add(Properties.Resources.DiagramArgument_ID);
                            tableColumnTexts.Add(Properties.Resources.DiagramArgument_Name);
                            tableColumnTexts.Add(Properties.Resources.DiagramArgument_ValueType);
                            tableColumnTexts.Add(Properties.Resources.DiagramArgument_IOAccess);
                            tableColumnTexts.Add(Properties.Resources.DiagramArgument_Comment);

                            // If the header row does not fit, ItemIndex stays at 1, so the same
                            // header is tried again at the top of the next page.
                            if (DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.RegAlias, StringFormat_Default, true))
                            {
                                status.ItemIndex = 2;
                            }
                            else
                            {
                                HandlePageEnd();
                            }
                        }
                        else
                        {
                            // Argument rows start at ItemIndex 2, so ItemIndex 2 prints Args[0].
                            // Once every row is printed, the networks begin.
                            int id = status.ItemIndex - 2;
                            if (id >= status.Diagram.Args.Count())
                            {
                                ldset.ToFirstNetwork(status);
                            }
                            else
                            {
                                LadderDiagramArgument arg = status.Diagram.Args[id];
                                tableColumnTexts.Clear();
                                tableColumnTexts.Add(arg.ID.ToString());
                                tableColumnTexts.Add(arg.Name);
                                // A type or access index outside its list of names prints as an
                                // empty cell instead of throwing.
                                tableColumnTexts.Add(arg.ValueType_I >= 0 && arg.ValueType_I < arg.ValueTypes_S.Count()
                                    ? arg.ValueTypes_S[arg.ValueType_I] : String.Empty);
                                tableColumnTexts.Add(arg.IOAccessable_I >= 0 && arg.IOAccessable_I < arg.IOAccessables_S.Count()
                                    ? arg.IOAccessables_S[arg.IOAccessable_I] : String.Empty);
                                tableColumnTexts.Add(arg.Comment);

                                // When a row does not fit, IsTableContinue is set and the page
                                // ends. ItemIndex is not advanced, so the same row is drawn again
                                // on the next page with the continuation flag passed to DrawTable.
                                if (!DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.RegAlias, StringFormat_Default, status.IsTableContinue))
                                {
                                    status.IsTableContinue = true;
                                    HandlePageEnd();
                                }
                                else
                                {
                                    status.IsTableContinue = false;
                                    status.ItemIndex++;
                                }
                            }
                        }

                        break;
                    case Enum_SamPrintStatus.NetworkTitle:      // 绘制梯形图程序段页眉
                        // Network headings use SubIndex: 0 prints the title line and 1 prints the
                        // description, then drawing moves to the Network phase.
                        if (status.SubIndex == 0)
                        {
                            // Measuring only. The search walks forward from where the diagram
                            // search stopped. It stops at this network's label, or at a label
                            // belonging to a different diagram, so it never runs into another
                            // diagram's entries.
                            if (ismeasuring && labelindex >= 0)
                            {
                                while (labelindex < labels.Count())
                                {
                                    MenuLabel label = labels[labelindex];
                                    if (label.DataContext is LadderDiagramModel && label.DataContext != status.Diagram)
                                    {
                                        break;
                                    }
                                    else if (label.DataContext == status.Network)
                                    {
                                        label.Page = pageindex;
                                        break;
                                    }
                                    ++labelindex;
                                }
                            }

                            // A non-empty brief is added after the ID, giving text such as
                            // "Network : 3 - brief"; otherwise only "Network : 3" is printed.
                            HandleText(status.Network.Brief != null && status.Network.Brief.Length > 0 ? String.Format("{0} : {1} - {2}", Properties.Resources.Network, status.Network.ID, status.Network.Brief) : String.Format("{0} : {1}", Properties.Resources.Network, status.Network.ID), Enum_PrintFont.Menu_2,
                                delegate()
                                {
                                    status.SubIndex = 1;
                                });
                        }
                        else if (status.SubIndex == 1)
                        {
                            // An FBD network's comment takes priority. When there is no FBD
                            // network or its comment is null, the ladder network's description is
                            // used.
                            HandleText(status.FBDNetwork?.Comment ?? status.Network.Description, Enum_PrintFont.Menu_3,
                                delegate()
                                {
                                    status.Phase = Enum_SamPrintStatus.Network;
                                    // The drawing cursor and SubIndex are reset, so the network
                                    // body starts at its top-left cell.
                                    status.SubIndex = status.CursorX = status.CursorY = 0;
                                });
                        }
                        break;
                    case Enum_SamPrintStatus.Network:           // 绘制梯形图程序段
                        // FBD and LD bodies follow the same order. First a unit left half-drawn by
                        // the previous page is finished, then queued continuation lines are drawn,
                        // then the next row is started while CursorY is inside the network. After
                        // that come the next network and the next diagram.
                        if (status.FBDNetwork != null)         // FBD程序段
                        {
                            if (status.IsUnitContinue)
                            {
                                HandleFBDContinue();
                            }

                            if (continueLines.Count() > 0)
                            {
                                HandleFBDNext();
                            }
                            else
                            {
                                if (status.FBDNetwork != null && status.CursorY < status.FBDNetwork.Height)
                                {
                                    HandleFBDBegin();
                                }
                                else
                                {
                                    if (ldset.ToNextNetwork(status))
                                    {
                                        HandleNextNetwork();
                                    }
                                    else if (ldset.ToNext(status))
                                    {
                                        HandleNextDiagram();
                                    }
                                    else
                                    {
                                        HandlePageEnd();
                                        slset.ToNext(status);
                                    }
                                }
                            }
                        }
                        else                                    // LD程序段
                        {
                            if (status.IsUnitContinue)
                            {
                                HandleUnitContinue();
                            }

                            if (continueLines.Count() > 0)
                            {
                                HandleUnitNext();
                            }
                            else
                            {
                                if (status.Network != null && status.CursorY < status.Network.RowCount)
                                {
                                    HandleUnitBegin();
                                }
                                else
                                {
                                    if (ldset.ToNextNetwork(status))
                                    {
                                        HandleNextNetwork();
                                    }
                                    else if (ldset.ToNext(status))
                                    {
                                        HandleNextDiagram();
                                    }
                                    else
                                    {
                                        HandlePageEnd();
                                        slset.ToNext(status);
                                    }
                                }
                            }
                        }
                        break;
                    case Enum_SamPrintStatus.FuncBlockTitle:
                        if (ismeasuring && lbfuncblock != null)
                        {
                            if (labelindex < 0)
                            {
                                labelindex = lbfuncblock.ID;
                                lbfuncblock.Page = pageindex;
                            }

                            while (labelindex < labels.Count() && labels[labelindex].DataContext != status.Data)
                            {
                                ++labelindex;
                            }

                            if (labelindex < labels.Count())
                            {
                                labels[labelindex].Page = pageindex;
                            }
                        }

                        HandleText(String.Format("{0} : {1}", Properties.Resources.FuncBlock, status.FuncBlock.Name), Enum_PrintFont.Menu_1,
                            delegate()
                            {
                                status.Phase = Enum_SamPrintStatus.FuncBlock;
                            });
                        break;
                    case Enum_SamPrintStatus.FuncBlock:
                        // A function block's code is printed in pieces across pages. CharOffset
                        // marks how far printing has got, so ird is the offset where this page's
                        // part begins.
                        FuncBlockModel fm = status.FuncBlock;
                        bool isfin = false;
                        int ird = status.CharOffset;
                        HandleText(fm.Code, Enum_PrintFont.Function,
                            delegate()
                            {
                                isfin = true;
                                if (GetNextFuncBlock())
                                {
                                    HandleNextFuncBlock();
                                }
                                else
                                {
                                    slset.ToNext(status);
                                }
                            });
                        // last is the offset this page reached, or the full code length once the
                        // delegate has reported that the block is finished.
                        int last = isfin ? fm.Code.Length : status.CharOffset;

                        // Measuring only. Each function label whose Offset falls in [ird, last)
                        // gets this page. A function starting at or after last stops the scan
                        // without advancing, so it is checked again on the next page. For example,
                        // a page covering 0–1200 stamps a function at 400 and stops at one at
                        // 1500.
                        if (ismeasuring && labelindex >= 0)
                        {
                            while (labelindex < labels.Count())
                            {
                                MenuLabel label = labels[labelindex];
                                // Reaching another function block's label means this block has no
                                // more function entries.
                                if (label.DataContext is FuncBlockModel && label.DataContext != fm)
                                {
                                    break;
                                }
                                else if (label.DataContext is FuncModel)
                                {
                                    FuncModel f = (FuncModel)label.DataContext;
                                    if (f.Offset >= ird)
                                    {
                                        if (f.Offset >= last)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            label.Page = pageindex;
                                        }
                                    }
                                }
                                ++labelindex;
                            }
                        }
                        break;
                    case Enum_SamPrintStatus.ModbusTitle:
                        if (ismeasuring && lbmodbus != null)
                        {
                            if (labelindex < 0)
                            {
                                labelindex = lbmodbus.ID;
                                lbmodbus.Page = pageindex;
                            }

                            while (labelindex < labels.Count() && labels[labelindex].DataContext != status.Data)
                            {
                                ++labelindex;
                            }

                            if (labelindex < labels.Count())
                            {
                                labels[labelindex].Page = pageindex;
                            }
                        }

                        HandleText(String.Format("{0} : {1}", Properties.Resources.Modbus_Table, status.Modbus.Name), Enum_PrintFont.Menu_1,
                            delegate()
                            {
                                status.Phase = Enum_SamPrintStatus.Modbus;
                            });
                        break;
                    case Enum_SamPrintStatus.Modbus:
                        // The comparison is inclusive, so HandleModbus runs for ItemIndex values 0
                        // through Children.Count, one step more than the number of children.
                        if (status.ItemIndex <= status.Modbus.Children.Count())
                        {
                            HandleModbus();
                        }
                        else
                        {
                            if (GetNextModbus())
                            {
                                HandleNextModbus();
                            }
                            else
                            {
                                // The page ends after the last Modbus table so the next section
                                // starts on a new page.
                                HandlePageEnd();
                                slset.ToNext(status);
                            }
                        }
                        break;
                    case Enum_SamPrintStatus.ValueListTitle:
                        // The search starts one past the value-list root label and looks for the
                        // label whose DataContext matches valueBases[ItemIndex]. In this phase,
                        // ItemIndex selects the current value base.
                        if (ismeasuring && lbvaluelist != null)
                        {
                            if (labelindex < 0)
                            {
                                labelindex = lbvaluelist.ID + 1;
                                lbvaluelist.Page = pageindex;
                            }

                            while (labelindex < labels.Count())
                            {
                                MenuLabel label = labels[labelindex];
                                ValueModel.Bases baseValueModel = valueBases[status.ItemIndex];
                                if (label.DataContext is ValueModel.Bases && (ValueModel.Bases)label.DataContext == baseValueModel)
                                    break;
                                ++labelindex;
                            }

                            if (labelindex < labels.Count())
                            {
                                labels[labelindex].Page = pageindex;
                            }
                        }

                        HandleValueListTitle();
                        break;
                    case Enum_SamPrintStatus.ValueList:
                        // Prints the next item of the current list. When a list runs out,
                        // GetNextValueList moves to the next one; only when no lists remain does
                        // the page end and the next section begin.
                        if (GetNextValueListItem())
                        {
                            HandleValueList();
                        }
                        else
                        {
                            if (!GetNextValueList())
                            {
                                HandlePageEnd();
                                slset.ToNext(status);
                            }
                        }
                        break;
                    case Enum_SamPrintStatus.ValueInitTitle:
                        if (ismeasuring && lbvalueinit != null)
                        {
                            lbvalueinit.Page = pageindex;
                        }

                        HandleValueInitTitle();
                        break;
                    case Enum_SamPrintStatus.ValueInit:
                        // ItemIndex walks valueInitializers. The section ends on its own page once
                        // the index reaches the count.
                        if (status.ItemIndex < valueInitializers.Count())
                        {
                            HandleValueInit();
                        }
                        else
                        {
                            HandlePageEnd();
                            slset.ToNext(status);
                        }
                        break;
                    case Enum_SamPrintStatus.PlsTableTitle:
                        if (ismeasuring && lbplstable != null)
                        {
                            if (labelindex < 0)
                            {
                                labelindex = lbplstable.ID;
                                lbplstable.Page = pageindex;
                            }

                            // The entry of this instruction, if the contents list it.
                            MenuLabel label = status.ItemIndex < plsUnits.Count() ? labels.FirstOrDefault(l => l.DataContext == plsUnits[status.ItemIndex]) : null;
                            if (label != null)
                            {
                                label.Page = pageindex;
                            }
                        }

                        HandlePlsTableTitle();
                        break;
                    case Enum_SamPrintStatus.PlsTable:
                        // Each time a pulse table finishes, the page ends, so every table starts
                        // on a new page. Only when GetNextPlsTable finds no further table does the
                        // next section begin.
                        if (!HandlePlsTable())
                        {
                            if (GetNextPlsTable())
                            {
                                HandlePageEnd();
                            }
                            else
                            {
                                HandlePageEnd();
                                slset.ToNext(status);
                            }
                        }
                        break;
                    case Enum_SamPrintStatus.PLCSettingTitle:
                        HandlePlcSettingTitle();
                        break;
                    case Enum_SamPrintStatus.PLCSetting:
                        // When a settings page is done and GetNextPlcSetting finds another, the
                        // loop continues on the same page. The page ends only after the last one.
                        if (!HandlePlcSetting())
                        {
                            if (!GetNextPlcSetting())
                            {
                                HandlePageEnd();
                                slset.ToNext(status);
                            }
                        }
                        break;
                    case Enum_SamPrintStatus.Cover:             // 绘制封面
                        HandleCover();
                        break;
                    case Enum_SamPrintStatus.MenuTitle:         // 绘制目录页眉
                        HandleMenuTitle();
                        break;
                    case Enum_SamPrintStatus.Menu:              // 绘制目录
                        // ItemIndex walks labels, one contents entry per step, until all are
                        // printed.
                        if (status.ItemIndex < labels.Count())
                        {
                            HandleMenu();
                        }
                        else
                        {
                            HandlePageEnd();
                            slset.ToNext(status);
                        }
                        break;
                }

                // Cleared after every pass, so only the first step drawn on a page sees isfirst
                // set.
                isfirst = false;
            }
        }

        /// <summary>
        /// SetStepOne, SetStepOneAlt and SetStepOneRetry all set SubIndex to 1. The remaining
        /// helpers set 2, 3 or 4, and AdvanceStep adds one.
        /// </summary>
        private void SetStepOne()
        {
            status.SubIndex = 1;
        }

        private void SetStepOneAlt()
        {
            status.SubIndex = 1;
        }

        private void SetStepTwo()
        {
            status.SubIndex = 2;
        }

        private void SetStepThree()
        {
            status.SubIndex = 3;
        }

        private void SetStepFour()
        {
            status.SubIndex = 4;
        }

        private void SetStepOneRetry()
        {
            status.SubIndex = 1;
        }

        private void SetStepTwoRetry()
        {
            status.SubIndex = 2;
        }

        private void SetStepThreeRetry()
        {
            status.SubIndex = 3;
        }

        /// <summary>
        /// Starting from the constructor value -1, the first call gives 0.
        /// </summary>
        private void AdvanceStep()
        {
            status.SubIndex = status.SubIndex + 1;
        }

        #endregion
    }

    /// <summary>
    /// SamPrinter中进度管理器。
    /// </summary>
    public class SamPrintStatus
    {
        /// <summary>
        /// Current phase of the HandlePage state machine.
        /// </summary>
        private Enum_SamPrintStatus e;              // 状态枚举
        /// <summary>
        /// Object of the current section, such as a diagram, function block or Modbus table. The
        /// typed getters below cast it and return null when it is of another type.
        /// </summary>
        private object data;                        // 状态数据

        /// <summary>
        /// Backs ItemIndex. In diagram phases it is also the index of the current network, read by
        /// both Network and FBDNetwork.
        /// </summary>
        private int id0;                            // 状态下ID计数器1
        private int id1;                            // 状态下ID计数器2
        /// <summary>
        /// Backs CharOffset: how far into a function block's code printing has reached, carried
        /// over from one page to the next.
        /// </summary>
        private int irt;                            // 指令强制回退

        /// <summary>
        /// Drawing cursor. For LD networks, CursorY is compared against RowCount; for FBD networks,
        /// against the network height.
        /// </summary>
        private int x;                              // FBD绘图位置
        private int y;                              // FBD绘图位置

        private bool isunitcontinue;                // 有未完成的元件
        /// <summary>
        /// Cell of a unit whose drawing was cut off by a page break. It is cleared whenever
        /// ItemIndex is assigned.
        /// </summary>
        private int cx, cy;                         // 元件所在位置
        private SamPrintContinueLine cl;            // 当前未绘制完毕的接续线

        private bool istablecontinue;               // 存在未绘制完毕的表格
        private TableTask tabletask;                // 未绘制完毕的表格

        /// <summary>
        /// Both indices start at -1, so Network and FBDNetwork return null until an index is set.
        /// </summary>
        public SamPrintStatus()
        {
            this.e = Enum_SamPrintStatus.None;
            this.id0 = -1;
            this.id1 = -1;
            this.irt = 0;
            this.x = 0;
            this.y = 0;
            this.isunitcontinue = false;
        }

        public Enum_SamPrintStatus Phase
        {
            get { return e; }
            set { e = value; }
        }

        public object Data
        {
            get { return data; }
            set { data = value; }
        }

        public LadderDiagramModel Diagram
        {
            get { return data is LadderDiagramModel ? (LadderDiagramModel)data : null; }
        }

        public LadderNetworkModel Network
        {
            // Returns null when there is no current diagram or the index is outside its networks.
            // For example, an index of 4 on a diagram with 4 networks gives null.
            get { return Diagram == null || id0 < 0 || id0 >= Diagram.Children.Count() ? null : Diagram.Children[id0]; }
        }

        public FBDNetworkModel FBDNetwork
        {
            // Non-null only when the current diagram has an FBD diagram with a network at the same
            // index, which is how HandlePage tells FBD networks from LD ones.
            get { return Diagram?.FBDDiagram == null || id0 < 0 || id0 >= Diagram.FBDDiagram.Children.Count() ? null : Diagram.FBDDiagram.Children[id0]; }
        }

        public FuncBlockModel FuncBlock
        {
            get { return data is FuncBlockModel ? (FuncBlockModel)data : null; }
        }

        public ModbusModel Modbus
        {
            get
            {
                return data is ModbusModel ? (ModbusModel)data : null;
            }
        }

        public int ItemIndex
        {
            get { return id0; }
            // Assigning a new item also clears ContinueX and ContinueY, but leaves IsUnitContinue
            // and ContinueLine as they are.
            set
            {
                id0 = value;
                cx = cy = 0;
            }
        }

        public int SubIndex
        {
            get { return id1; }
            set { id1 = value; }
        }

        public int CharOffset
        {
            get { return irt; }
            set { irt = value; }
        }

        public int CursorX
        {
            get { return x; }
            set { x = value; }
        }

        public int CursorY
        {
            get { return y; }
            set { y = value; }
        }

        public bool IsUnitContinue
        {
            get { return isunitcontinue; }
            set { isunitcontinue = value; }
        }

        public int ContinueX
        {
            get { return cx; }
            set { cx = value; }
        }

        public int ContinueY
        {
            get { return cy; }
            set { cy = value; }
        }

        public SamPrintContinueLine ContinueLine
        {
            get { return cl; }
            set { cl = value; }
        }

        public bool IsTableContinue
        {
            get { return istablecontinue; }
            set { istablecontinue = value; }
        }

        public TableTask TableTask
        {
            get { return tabletask; }
            set { tabletask = value; }
        }

        /// <summary>
        /// Resets the machine to the cover-preparation phase with both indices at 0. The project
        /// argument is not read.
        /// </summary>
        public void Begin(IProjectModel prj)
        {
            e = Enum_SamPrintStatus.Prepare_Cover;
            id0 = 0;
            id1 = 0;
        }

        public void End(IProjectModel prj)
        {
        }

        /// <summary>
        /// Records a unit cut off by a page break. Because the Network phase checks IsUnitContinue
        /// first, this unit is finished before any other drawing on the next page.
        /// </summary>
        public void UnitContinue(int _cx, int _cy, SamPrintContinueLine _cl)
        {
            isunitcontinue = true;
            cx = _cx;
            cy = _cy;
            cl = _cl;
        }
    }

    /// <summary>
    /// Saves one table row that did not fit, so HandlePage can draw it at the top of the next page.
    /// </summary>
    public class TableTask
    {
        private Enum_PrintFont font;
        private StringFormat strfmt;
        private List<string> ss;
        private List<float> ws;

        /// <summary>
        /// The texts and widths are copied into new lists. This matters because the caller clears
        /// and refills tableColumnTexts for every row, which would otherwise change the saved row.
        /// </summary>
        public TableTask(IList<string> _ss, IList<float> _ws, Enum_PrintFont _font, StringFormat _strfmt)
        {
            ss = _ss.ToList();
            ws = _ws.ToList();
            font = _font;
            strfmt = _strfmt;
        }

        public Enum_PrintFont Font
        {
            get { return font; }
        }

        public StringFormat StrFmt
        {
            get { return strfmt; }
        }

        public IList<string> Strings
        {
            get { return ss; }
        }

        public IList<float> Widths
        {
            get { return ws; }
        }
    }
}
