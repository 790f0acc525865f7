/*
 * Prints the cam chart, the PLC parameter pages, the cover, the table of contents and the start of
 * each diagram, function block and Modbus section. Each handler is called again and again for the
 * current phase. Each call draws one piece at currentY inside printarea and then moves the shared
 * status (Phase, ItemIndex, SubIndex, Data) forward. When a piece does not fit, the handler calls
 * HandlePageEnd and leaves status where it is, or returns false, so that the same piece is tried
 * again on the next page. During the measuring pass (ismeasuring), the menu labels are built and
 * given their page numbers, and the later pass prints the contents from them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;

namespace SolmeLin.Core.Print
{
    using Models;
    using static Models.ValueModel;
    using Shell;
    using Shell.Dialogs;
    using Utility;

    /// <summary>
    /// 梯形图打印机
    /// </summary>
    public partial class SamPrinter : IDisposable
    {
        #region OtherHandle
        /// <summary>
        /// 处理凸轮图表。drawtype is an ECAMPenning.Types value passed as int, so printing does not
        /// load the WPF chart control's type.
        /// </summary>
        protected bool HandleChart(ECAMModel ecam, int drawtype)
        {
            // list holds flat (x, y) pairs for the plotted curve. tcs holds the chart captions. tc
            // holds the list index of the pair at each segment boundary.
            var list = new List<float>();
            var tcs = new List<string>();
            var tc = new List<int>();
            // By default the chart keeps a 4:3 shape and is capped by the page height. For
            // example, a 600×800 area gives w = 596 and h = min(788, 447) = 447.
            float w = printarea.Width - 4;
            float h = Math.Min(printarea.Height - 12, w * 0.75f);
            // Strecth uses the page height as the chart width and the page width as its height,
            // because the chart is drawn rotated. Divide2 and Divide3 fit two or three charts down
            // a page; an 800-high area gives h = 396 or about 262.
            switch (chset.Layout.E)
            {
                case Enum_PrintChartLayout.Strecth:
                    w = printarea.Height - 8;
                    h = printarea.Width - 8;
                    break;
                case Enum_PrintChartLayout.Divide2:
                    h = printarea.Height / 2 - 4;
                    break;
                case Enum_PrintChartLayout.Divide3:
                    h = printarea.Height / 3 - 4;
                    break;
            }
            // The rotated (stretched) chart is turned onto the page by DrawChart, where X runs up
            // from the bottom edge; the others start at the left margin.
            var rectneed = new RectangleF(chset.Layout.E == Enum_PrintChartLayout.Strecth ? 0 : printarea.X, currentY, w, h);
            var rectuse = new RectangleF();
            // If the needed box runs past the usable area, the page is closed and false tells the
            // caller to retry this chart on the next page.
            var rectremain = GetRemainCilp();
            if (rectneed.Bottom > rectremain.Bottom)
            {
                HandlePageEnd();
                return false;
            }
            // rectuse is the chart's data-space window, running from the first item's X to the
            // last item's X. With no items it falls back to 0 and 1000.
            rectuse.X = (float)(ecam.Items.FirstOrDefault()?.X ?? 0);
            rectuse.Y = (float)ecam.YMin;
            rectuse.Width = (float)((ecam.Items.LastOrDefault()?.X ?? 1000) - rectuse.X);
            rectuse.Height = (float)(ecam.YMax - rectuse.Y);
            // For the displacement chart the vertical range stays ecam's YMin..YMax. The other
            // chart types recompute it below.
            float yd = rectuse.Top,
                yu = rectuse.Bottom;
            switch (drawtype)
            {
                case (int)ECAMPenning.Types.Data:
                    tcs.Add("位移（X轴：主轴位移，Y轴：从轴位移）");
                    break;
                case (int)ECAMPenning.Types.VData:
                    tcs.Add("速度（X轴：主轴位移，Y轴：速度比）");
                    // The range starts at ±0.0002, so an all-zero velocity curve still has a
                    // nonzero height. Constant segments widen it by K, and sine segments widen it
                    // by A ± |F|.
                    yd = -0.0002f;
                    yu = 0.0002f;
                    foreach (var item in ecam.Items)
                    {
                        if (item.Type == ECAMEntity.Types.常量)
                        {
                            yd = (float)Math.Min(yd, item.K);
                            yu = (float)Math.Max(yu, item.K);
                        }
                        else if (item.Type == ECAMEntity.Types.正弦)
                        {
                            yd = (float)Math.Min(yd, item.Sin1.A - Math.Abs(item.Sin1.F));
                            yd = (float)Math.Min(yd, item.Sin2.A - Math.Abs(item.Sin2.F));
                            yu = (float)Math.Max(yu, item.Sin1.A + Math.Abs(item.Sin1.F));
                            yu = (float)Math.Max(yu, item.Sin2.A + Math.Abs(item.Sin2.F));
                        }
                    }
                    // The range is made symmetric about zero with a 10% margin. For example, yd =
                    // -2 and yu = 3 give yu = 3.3 and yd = -3.3.
                    yu = (float)(Math.Max(yu, -yd) * 1.1);
                    yd = -yu;
                    break;
                case (int)ECAMPenning.Types.AData:
                    tcs.Add("加速度（X轴：主轴位移，Y轴：加速度比）");
                    // For acceleration only sine segments contribute, with peak |F·W|. Constant
                    // segments add nothing to the range, and their points are plotted at 0.
                    yd = -0.0002f;
                    yu = 0.0002f;
                    foreach (var item in ecam.Items)
                    {
                        if (item.Type == ECAMEntity.Types.正弦)
                        {
                            yd = (float)Math.Min(yd, -Math.Abs(item.Sin1.F * item.Sin1.W));
                            yd = (float)Math.Min(yd, -Math.Abs(item.Sin2.F * item.Sin2.W));
                            yu = (float)Math.Max(yu, Math.Abs(item.Sin1.F * item.Sin1.W));
                            yu = (float)Math.Max(yu, Math.Abs(item.Sin2.F * item.Sin2.W));
                        }
                    }
                    yu = (float)(Math.Max(yu, -yd) * 1.1);
                    yd = -yu;
                    break;
            }
            // The window's vertical extent is replaced by the range chosen above. For Data this
            // gives back the same YMin..YMax.
            rectuse.Y = (float)yd;
            rectuse.Height = (float)(yu - rectuse.Y);
            // The first item seeds the curve at its X. The Y is the item's Y for displacement, its
            // K for velocity and 0 for acceleration, and index 0 is recorded in tc.
            switch (drawtype)
            {
                case (int)ECAMPenning.Types.Data:
                    tc.Add(list.Count());
                    list.Add((float)ecam.Items[0].X);
                    list.Add((float)ecam.Items[0].Y);
                    break;
                case (int)ECAMPenning.Types.VData:
                    tc.Add(list.Count());
                    list.Add((float)ecam.Items[0].X);
                    list.Add((float)ecam.Items[0].K);
                    break;
                case (int)ECAMPenning.Types.AData:
                    tc.Add(list.Count());
                    list.Add((float)ecam.Items[0].X);
                    list.Add(0);
                    break;
            }
            // Each later item is a segment from the previous item's X to its own X. kr is the
            // value plotted at the segment's right end.
            for (int n = 1; n < ecam.Items.Count(); n++)
            {
                var item = ecam.Items[n];
                double xl = item.Prev.X,
                    xr = item.X,
                    kr = item.Y;
                // The sampling step is 2% of the segment width, but never more than 0.1% of the
                // whole window width. For example, a segment from 0 to 100 in a window 1000 wide
                // gives min(2, 1) = 1, which is about 100 samples.
                double ddx = (xr - xl) * 0.02;
                ddx = Math.Min(ddx, rectuse.Width * 0.001);
                switch (drawtype)
                {
                    case (int)ECAMPenning.Types.VData:
                        kr = item.K;
                        break;
                    case (int)ECAMPenning.Types.AData:
                        kr = 0;
                        break;
                }

                // A constant segment is a straight line. Displacement needs only its end point.
                // Velocity and acceleration get both ends at the same level, so the curve shows a
                // flat step.
                if (item.Type == ECAMEntity.Types.常量)
                {
                    if (drawtype == (int)ECAMPenning.Types.Data)
                    {
                        list.Add((float)xr);
                        list.Add((float)kr);
                    }
                    else
                    {
                        list.Add((float)xl);
                        list.Add((float)kr);
                        list.Add((float)xr);
                        list.Add((float)kr);
                    }
                }
                else
                {
                    // Other segment types are sampled from xl up to, but not including, xr, using
                    // the item's move, velocity or acceleration at each x. Then the exact end
                    // point (xr, kr) is added. A zero-width segment adds only that end point.
                    for (double dx = xl; dx < xr; dx += ddx)
                    {
                        list.Add((float)dx);
                        switch (drawtype)
                        {
                            case (int)ECAMPenning.Types.Data:
                                list.Add((float)item.GetMove(dx));
                                break;
                            case (int)ECAMPenning.Types.VData:
                                list.Add((float)item.GetVelocity(dx));
                                break;
                            case (int)ECAMPenning.Types.AData:
                                list.Add((float)item.GetAccelerate(dx));
                                break;
                        }
                    }
                    list.Add((float)xr);
                    list.Add((float)kr);
                }
                // Records where this segment's last pair starts, so DrawChart can tell one segment
                // from the next.
                tc.Add(list.Count() - 2);
            }
            // DrawChart can also fail to place the chart. The page is then ended and the chart is
            // retried the same way as above.
            if (!DrawChart(list, tcs, tc, rectuse, rectneed))
            {
                HandlePageEnd();
                return false;
            }
            // On success the cursor moves past the chart plus a 4-unit gap.
            currentY += rectneed.Height + 4;
            return true;
        }
        /// <summary>处理PLC参数设定初始化</summary>
        protected void HandlePlcSettingInit()
        {
            // Starts at the first parameter group's heading. On the measuring pass, the contents
            // entry for this section records the current page.
            status.Phase = Enum_SamPrintStatus.PLCSettingTitle;
            status.ItemIndex = 0;
            status.SubIndex = 0;
            if (ismeasuring && lbplcsetting != null)
                lbplcsetting.Page = pageindex;
        }
        /// <summary>处理PLC参数设定标题</summary>
        protected void HandlePlcSettingTitle()
        {
            // ItemIndex 0–6 picks the heading of the parameter group. Any other value yields an
            // empty heading.
            var str = string.Empty;
            switch (status.ItemIndex)
            {
                case 0:
                    str = Properties.Resources.PLC_Device_Model;
                    break;
                case 1:
                    str = Properties.Resources.PLC_Communication_Parameters;
                    break;
                case 2:
                    str = Properties.Resources.PLC_Password_Setting;
                    break;
                case 3:
                    str = Properties.Resources.PLC_Retentive_Zone_Settings;
                    break;
                case 4:
                    str = Properties.Resources.PLC_Expansion_Module;
                    break;
                case 5:
                    str = Properties.Resources.Filter_Setting;
                    break;
                case 6:
                    str = Properties.Resources.Other;
                    break;
            }
            // The heading leaves ItemIndex unchanged. The callback switches to the body phase, so
            // HandlePlcSetting then prints the same group.
            HandleText(str, Enum_PrintFont.Menu_1, () => status.Phase = Enum_SamPrintStatus.PLCSetting);
        }
        /// <summary>处理PLC参数设定</summary>
        protected bool HandlePlcSetting()
        {
            // Prints one sub-entry of the group in ItemIndex at a time. true means something was
            // handled and the group may have more. false means the group is finished. nid is the
            // SubIndex to move to afterwards.
            var itemdata = parent.PARAProj;
            var sb = new System.Text.StringBuilder();
            int nid = status.SubIndex;
            bool @return = false;
            switch (status.ItemIndex)
            {
                case 0:
                    // The device model group has one sub-entry only. On the call after it is
                    // printed, SubIndex is 1, so false ends the group.
                    if (status.SubIndex != 0) return false;
                    nid = 1;
                    @return = true;
                    var plcidata = parent.Device;
                    sb.Append($"{Properties.Resources.PLC_Type}:{plcidata.DeviceName}\n");
                    // X and Y ranges are printed in octal through base 8. The other ranges are
                    // printed as plain decimal numbers.
                    sb.Append($"{Properties.Resources.DeviceDialog_XRange}:{ValueConverter.NBase_ToString((int)plcidata.XRange.Start, 8)} ~ {ValueConverter.NBase_ToString((int)plcidata.XRange.End, 8)}\n");
                    sb.Append($"{Properties.Resources.DeviceDialog_YRange}:{ValueConverter.NBase_ToString((int)plcidata.YRange.Start, 8)} ~ {ValueConverter.NBase_ToString((int)plcidata.YRange.End, 8)}\n");
                    sb.Append($"{Properties.Resources.DeviceDialog_MRange}:{plcidata.MRange.Start} ~ {plcidata.MRange.End}\n");
                    sb.Append($"{Properties.Resources.DeviceDialog_SRange}:{plcidata.SRange.Start} ~ {plcidata.SRange.End}\n");
                    sb.Append($"{Properties.Resources.DeviceDialog_TRange}:{plcidata.TRange.Start} ~ {plcidata.TRange.End}\n");
                    sb.Append($"{Properties.Resources.DeviceDialog_CRange}:{plcidata.CRange.Start} ~ {plcidata.CRange.End}\n");
                    sb.Append($"{Properties.Resources.DeviceDialog_DRange}:{plcidata.DRange.Start} ~ {plcidata.DRange.End}\n");
                    sb.Append($"{Properties.Resources.DeviceDialog_CVRange}:{plcidata.CVRange.Start} ~ {plcidata.CVRange.End}\n");
                    sb.Append($"{Properties.Resources.DeviceDialog_TVRange}:{plcidata.TVRange.Start} ~ {plcidata.TVRange.End}\n");
                    sb.Append($"{Properties.Resources.DeviceDialog_AIRange}:{plcidata.AIRange.Start} ~ {plcidata.AIRange.End}\n");
                    sb.Append($"{Properties.Resources.DeviceDialog_AORange}:{plcidata.AORange.Start} ~ {plcidata.AORange.End}\n");
                    break;
                case 1:
                    // Sub-entries 0 and 1 are the two serial ports, 2 is USB, and 3 is COM2 with
                    // its network settings. Entry 3 prints only for device type values 522 or 524.
                    // Any other case returns false with nothing printed, which ends the group.
                    switch (status.SubIndex)
                    {
                        case 0:
                        case 1:
                            Core.Models.CommunicationInterfaceParams com232And485 = null;
                            if (status.SubIndex == 0)
                            {
                                sb.Append("COM0(232)\n");
                                com232And485 = itemdata.PARACom232;
                            }
                            if (status.SubIndex == 1)
                            {
                                sb.Append("COM1(485)\n");
                                com232And485 = itemdata.PARACom485;
                            }
                            Append(sb, com232And485);
                            nid = status.SubIndex + 1;
                            @return = true;
                            break;
                        case 2:
                            var usbdata = itemdata.PARAUsb;
                            sb.Append($"{Properties.Resources.Timeout}:{usbdata.Timeout}\n");
                            sb.Append($"{ Properties.Resources.USB_Relink}:{(usbdata.IsAutoRelink?"Yes":"No")}\n");
                            nid = status.SubIndex + 1;
                            @return = true;
                            break;
                        case 3:
                            if ((int)parent.Device.Type.Type == 522 || (int)parent.Device.Type.Type == 524)
                            {
                                var com2 = itemdata.PARACom2;
                                var net = itemdata.PARANet;
                                sb.Append("COM2(Net) 通信参数\n");
                                Append(sb, com2);
                                sb.Append("COM2(Net) 网口参数\n");
                                Append(sb, net);
                                nid = status.SubIndex + 1;
                                @return = true;
                            }
                            break;
                    }
                    break;
                case 2:
                    // The password group prints nothing and ends at once. Its heading alone
                    // appears.
                    @return = false;
                    break;
                case 3:
                    if (status.SubIndex != 0) return false;
                    nid = 1;
                    @return = true;
                    var holding = itemdata.PARAHolding;
                    // Each holding range ends at start + length − 1. For example, start 100 with
                    // length 50 prints "100 ~ 149".
                    sb.Append($"M:{holding.MStartAddr} ~ {holding.MStartAddr + holding.MLength - 1}\n");
                    sb.Append($"D:{holding.DStartAddr} ~ {holding.DStartAddr + holding.DLength - 1}\n");
                    sb.Append($"S:{holding.SStartAddr} ~ {holding.SStartAddr + holding.SLength - 1}\n");
                    sb.Append($"CV:{holding.CVStartAddr} ~ {holding.CVStartAddr + holding.CVLength - 1}\n");
                    sb.Append($"CV32L:{holding.CV32LStartAddr} ~ {holding.CV32LStartAddr + holding.CV32LLength - 1}\n");
                    sb.Append($"CV32H:{holding.CV32HStartAddr} ~ {holding.CV32HStartAddr + holding.CV32HLength - 1}\n");
                    // Unlike the device model group, this group prints its only text and reports
                    // itself finished in the same call.
                    @return = false;
                    break;
                case 4:
                    var expansion = itemdata.PARAExpansion;
                    // One expansion unit is handled per sub-entry, indexed by SubIndex. A disabled
                    // unit prints nothing but still advances and returns true. The group ends once
                    // SubIndex reaches the child count.
                    if (status.SubIndex >= expansion.Children.Count()) @return = false;
                    else
                    {
                        var unit = expansion.Children[status.SubIndex];
                        nid = status.SubIndex + 1;
                        @return = true;
                        if (unit.IsEnabled)
                        {
                            sb.Append($"{Properties.Resources.Module_Type}:{unit.ModuleType.ToString()}\n");
                            sb.Append($"{Properties.Resources.Expansion_UsedRegisters}:{unit.UsedRegistersMessage1} {unit.UsedRegistersMessage2}\n");
                            // Only enabled channels are listed. The sample-value and digit-range
                            // columns depend on the unit's flags. Each mode or sample choice is
                            // looked up by its stored index.
                            if (unit.ModuleType.IsInputUsed)
                            {
                                foreach (var ai in unit.ParaAIs)
                                    if (ai.IsEnabled)
                                    {
                                        sb.Append($"{Properties.Resources.Channel}:{ai.Type}\t");
                                        sb.Append($"{Properties.Resources.Mode}:{ai.ModeItems[ai.ModeIndex]}\n");
                                        sb.Append($"{unit.Name_NumberOfSample}:{ai.SampleNumberItems[ai.SampleNumberIndex]}\t");
                                        if (unit.IsInputSampleUsed)
                                        {
                                            sb.Append($"{Properties.Resources.Current_Value_Of_Samples}:D{ai.SampleValue}\t");
                                        }
                                        if (unit.IsInputDigitRangeUsed)
                                        {
                                            sb.Append($"{Properties.Resources.Digital_Quantity_Range}:{ai.DigitRangeLow} - {ai.DigitRangeHigh}\t");
                                        }
                                        sb.Append("\n");
                                    }
                            }
                            if (unit.ModuleType.IsOutputUsed)
                            {
                                foreach (var ao in unit.ParaAOs)
                                    if (ao.IsEnabled)
                                    {
                                        sb.Append($"{Properties.Resources.Channel}:{ao.Type}\t");
                                        sb.Append($"{Properties.Resources.Mode}:{ao.ModeItems[ao.ModeIndex]}\n");
                                        sb.Append($"{Properties.Resources.Digital_Quantity_Range}:{ao.DigitRangeLow} - {ao.DigitRangeHigh}\n");
                                    }
                            }
                            if (unit.ModuleType.IsFilterUsed)
                            {
                                sb.Append($"{Properties.Resources.Filter_Time}:{unit.AllFilterTimes[unit.FilterTimeIndex]} ms\n");
                            }
                        }
                    }
                    break;
                case 5:
                    if (status.SubIndex != 0) return false;
                    nid = 1;
                    @return = true;
                    var filter = itemdata.PARAFilter;
                    string filterModel = string.Empty;
                    double filterTime = 0;
                    // Filter mode index 0 is off, 1 is one time for all inputs, and 2 is
                    // per-input. Only mode 2 prints the selected input, and mode 0 prints no time.
                    switch (filter.FilterModeIndex)
                    {
                        case 0: filterModel = Properties.Resources.Unable; break;
                        case 1: filterModel = Properties.Resources.Unified_Mode; break;
                        case 2: filterModel = Properties.Resources.Other; break;
                    }
                    // In unified mode the whole-range index is shifted up by one before lookup, so
                    // index 0 maps to 0.2 ms. Otherwise FilterTimeIndex maps directly, so 0 means
                    // 0. The times double from 0.2 to 51.2 ms, and an index outside 0–9 leaves 0.
                    switch (filter.FilterModeIndex == 1 ? filter.FilterTimeIndex_Whole + 1 : filter.FilterTimeIndex)
                    {
                        case 0: filterTime = 0; break;
                        case 1: filterTime = 0.2; break;
                        case 2: filterTime = 0.4; break;
                        case 3: filterTime = 0.8; break;
                        case 4: filterTime = 1.6; break;
                        case 5: filterTime = 3.2; break;
                        case 6: filterTime = 6.4; break;
                        case 7: filterTime = 12.8; break;
                        case 8: filterTime = 25.6; break;
                        case 9: filterTime = 51.2; break;
                    }
                    sb.Append($"{Properties.Resources.Filter_Mode}:{filterModel}\n");
                    if (filter.FilterModeIndex == 2)
                    {
                        // The input is shown as X followed by the octal form of InputFilterIndex.
                        sb.Append($"{Properties.Resources.Input_Select}:X{ValueConverter.NBase_ToString(filter.InputFilterIndex, 8)}\n");
                    }
                    if (filter.FilterModeIndex != 0)
                    {
                        sb.Append($"{Properties.Resources.Filter_Time}:{filterTime} ms\n");
                    }
                    break;
                case 6:
                    var other = itemdata.PARAOther;
                    // The "other" group has three sub-entries: real-time clock, watchdog, and
                    // power-down with restore. At SubIndex 3 or above nothing is printed and false
                    // ends the group.
                    switch (status.SubIndex)
                    {
                        case 0:
                            nid = 1;
                            @return = true;
                            sb.Append(Properties.Resources.RealTime_Setting);
                            sb.Append("\n");
                            sb.Append($"{Properties.Resources.RealTime_Check_Error}:{(other.RealTime_Error ? "Yes" : "No")}\n");
                            sb.Append($"{Properties.Resources.RealTime_Format}:{(other.IsRTCBCD ? Properties.Resources.BCD_Code : Properties.Resources.Decimal)}\n");
                            break;
                        case 1:
                            nid = 2;
                            @return = true;
                            sb.Append(Properties.Resources.WatchDog_Settings);
                            sb.Append("\n");
                            sb.Append($"{Properties.Resources.IsEnable_Watchdog}:{(other.IsUseWDG ? "Yes" : "No")}\n");
                            sb.Append($"{Properties.Resources.Watchdog_Time}:{other.WDG_Time} × ms\n");
                            break;
                        case 2:
                            nid = 3;
                            @return = true;
                            sb.Append($"{Properties.Resources.Power_Down_Detect_Time}:{other.Power_Down_Detect_Time} × ms\n");
                            sb.Append($"{Properties.Resources.UseHardwareFaultSelfRestore}:{(other.HardwareRestore ? "Yes":"No")}\n");
                            break;
                    }
                    break;
            }
            // SubIndex moves to nid in the callback given to HandleText. When there is no text, it
            // moves at once without drawing.
            if (sb.Length > 0)
            {
                HandleText(sb.ToString(), Enum_PrintFont.Regular, delegate
                {
                    status.SubIndex = nid;

                });
            }
            else status.SubIndex = nid;
            return @return;
        }
        /// <summary>处理封面初始化</summary>
        protected void HandleCoverInit()
        {
            status.Phase = Enum_SamPrintStatus.Cover;
            status.ItemIndex = 0;
        }
        /// <summary>处理封面</summary>
        protected void HandleCover()
        {
            var ly = 0;
            var ls = new SizeF();
            // The title box spans the print width from the configured title Y down to the bottom
            // of the area, and the title is centred in it.
            var rectTitle = new RectangleF(printarea.X, coverSettings.YTitle, printarea.Width, printarea.Bottom - coverSettings.YTitle);
            switch (status.ItemIndex)
            {
                case 0:
                    // One cover element is drawn per call, in order: title, author, date.
                    // ItemIndex picks which one.
                    DrawText(coverSettings.Title, Enum_PrintFont.Cover, rectTitle, StringFormat_Center, out ly, out ls);
                    status.ItemIndex = 1;
                    break;
                case 1:
                    DrawText(coverSettings.Author, Enum_PrintFont.CoverText, coverSettings.PAuthor.X, coverSettings.PAuthor.Y, StringFormat_Default, out ly, out ls);
                    status.ItemIndex = 2;
                    break;
                case 2:
                    DrawText(coverSettings.Date, Enum_PrintFont.CoverText, coverSettings.PDate.X, coverSettings.PDate.Y, StringFormat_Default, out ly, out ls);
                    // The next selected section begins on the next page.
                    slset.ToNext(status);
                    HandlePageEnd();
                    break;
            }
        }
        #region HandleMenu
        /// <summary>处理菜单初始化</summary>
        protected void HandleMenuInit()
        {
            status.Phase = Enum_SamPrintStatus.MenuTitle;
            status.ItemIndex = 0;
            // Labels are built only on the measuring pass. The printing pass reuses the same list,
            // whose pages were filled in while measuring. Each label receives labels.Count()
            // before it is added, which is its own position.
            if (ismeasuring)
            {
                var topfmt = meset.GetFormat(Enum_MenuLabel.Topmost);
                var fmtvalue = meset.GetFormat(Enum_MenuLabel.ValueList);
                var fmtdiag = meset.GetFormat(Enum_MenuLabel.Diagram);
                labels = new List<MenuLabel>();
                foreach (var item in slset.Items)
                {
                    switch (item.E)
                    {
                        // The section labels kept in fields, such as lbprogram, are the ones a
                        // section's start handler gives its page number, as HandlePlcSettingInit
                        // does.
                        case Enum_SamPrintStatus.Prepare_Diagram:
                            lbprogram = new MenuLabel(this, topfmt, labels.Count(), Properties.Resources.Diagram);
                            labels.Add(lbprogram);
                            foreach (var itemx in ldset.Items)
                            {
                                AddMenu(itemx);
                            }
                            break;
                        case Enum_SamPrintStatus.Prepare_FuncBlock:
                            lbfuncblock = new MenuLabel(this, topfmt, labels.Count(), Properties.Resources.FuncBlock);
                            labels.Add(lbfuncblock);
                            foreach (var itemx in parent.FuncBlocks)
                            {
                                // Library function blocks get no contents entry.
                                if (!itemx.IsLibrary)
                                    AddMenu(itemx);
                            }
                            break;
                        case Enum_SamPrintStatus.Prepare_Modbus:
                            lbmodbus = new MenuLabel(this, topfmt, labels.Count(), "Modbus");
                            labels.Add(lbmodbus);
                            foreach (var itemx in parent.Modbus.Children)
                            {
                                var label = new MenuLabel(this, fmtdiag, labels.Count(), itemx);
                                labels.Add(label);
                            }
                            break;
                        case Enum_SamPrintStatus.Prepare_ValueList:
                            // Sections that print nothing get no entry.
                            if (valueBases.Count() == 0) break;
                            lbvaluelist = new MenuLabel(this, topfmt, labels.Count(), Properties.Resources.MainWindow_Soft_Element_Manager);
                            labels.Add(lbvaluelist);
                            foreach (var itemx in valueBases)
                            {
                                // When the value-list format is hidden, the section's top entry is
                                // still added but no child entries follow.
                                if (!fmtvalue.IsVisible)
                                    break;
                                var label = new MenuLabel(this, fmtvalue, labels.Count(), itemx);
                                labels.Add(label);
                            }
                            break;
                        case Enum_SamPrintStatus.Prepare_ValueInit:
                            // The element-initialization entry is added only when eleinit exists
                            // and has at least one element.
                            if (!(eleinit?.Elements?.Any() ?? false)) break;
                            lbvalueinit = new MenuLabel(this, topfmt, labels.Count(), Properties.Resources.MainWindow_Soft_Element_Init);
                            labels.Add(lbvalueinit);
                            break;
                        case Enum_SamPrintStatus.Prepare_PlsTable:
                            if (plsUnits.Count() == 0) break;
                            lbplstable = new MenuLabel(this, topfmt, labels.Count(), "梯形图指令附录");
                            labels.Add(lbplstable);
                            // One entry per instruction of the appendix, in appendix order.
                            var fmtpls = meset.GetFormat(Enum_MenuLabel.PlsBlock);
                            foreach (var itemx in plsUnits)
                            {
                                if (!fmtpls.IsVisible)
                                    break;
                                labels.Add(new MenuLabel(this, fmtpls, labels.Count(), itemx));
                            }
                            break;
                        case Enum_SamPrintStatus.Prepare_PLCSetting:
                            lbplcsetting = new MenuLabel(this, topfmt, labels.Count(), "PLC参数设定");
                            labels.Add(lbplcsetting);
                            break;
                    }
                }
            }
        }
        /// <summary>处理菜单标题</summary>
        protected void HandleMenuTitle()
        {
            HandleText("目录", Enum_PrintFont.Menu_1, () =>
            {
                status.Phase = Enum_SamPrintStatus.Menu;
                status.ItemIndex = 0;
            });
        }
        /// <summary>处理菜单</summary>
        protected void HandleMenu()
        {
            // One entry is printed per call. Once ItemIndex passes the last label, further calls
            // do nothing.
            if (status.ItemIndex >= labels.Count()) return;
            var label = labels[status.ItemIndex];
            var str = label.ToString();
            var rectremain = GetRemainCilp();
            Font ft2; Brush bh2;
            ftset.GetValue(Enum_PrintFont.Contents, out ft2, out bh2);
            var ly = 0; var ln = 0;
            // "abc" is measured to get one text line's height in the contents font. If no line
            // fits in the remaining area, the page is ended and the same entry is retried.
            var lsa = measureGraphics.MeasureString("abc", ft2, rectremain.Size,  StringFormat_Default, out ly, out ln);
            if (ln == 0 || lsa.Height > rectremain.Height)
            {
                HandlePageEnd();
                return;
            }
            // The name is indented by its level times meset.Span. The rightmost 60 units are kept
            // for the page-number column.
            var rectFirst = rectremain.Left + label.Format.Level * meset.Span;
            var rectLast = rectremain.Right - 60;
            var rectPage = rectremain.Right;
            //计算目录名称
            var lsb = measureGraphics.MeasureString(str, ft2, rectremain.Size, StringFormat_TrimmingWord, out ly, out ln);
            var rect1 = new RectangleF(rectFirst, currentY, lsb.Width + 2, lsa.Height + 2);
            var lsc = new SizeF();
            var rect2 = new RectangleF(rect1.Right, currentY, rectLast - rect1.Right + 2, lsa.Height + 2);
            var rect3 = new RectangleF(rectLast, currentY, rectPage - rectLast + 2, lsa.Height + 2);
            DrawText(str, Enum_PrintFont.Contents, rect1, StringFormat_TrimmingWord, out ly, out lsc);
            // Measuring 200 dots in the leader box returns how many characters fit. That count of
            // dots is then drawn as the leader between the name and the page number.
            measureGraphics.MeasureString(new string('.', 200), ft2, rect2.Size, StringFormat_MenuDash, out ly, out ln);
            DrawText(new string('.', ly), Enum_PrintFont.Contents, rect2, StringFormat_MenuDash, out ly, out lsc);
            // Page was set on the measuring pass, when the section itself was laid out.
            var page = label.Page;
            DrawText(page.ToString(), Enum_PrintFont.Contents, rect3, StringFormat_Default, out ly, out lsc);
            // Each entry takes one line height, taken from the "abc" measurement and not from the
            // wrapped name.
            currentY += lsa.Height;
            status.ItemIndex++;
        }
        #endregion
        #region HandleNext diagram
        protected void HandleNextNetwork()
        {
        }
        protected void HandleNextDiagram()
        {
            // Clears the first-section flag and forces a page end, so the next diagram starts on a
            // new page.
            isfirst = false;
            HandlePageEnd();
        }
        #endregion
        #region HandleNext FuncBlock
        /// <summary>
        /// The block to print, nextfuncblock, becomes status.Data, and its title is printed first.
        /// </summary>
        protected void HandleNextFuncBlock()
        {
            status.Phase = Enum_SamPrintStatus.FuncBlockTitle;
            status.Data = nextfuncblock;
            status.ItemIndex = 0;
            // Each block starts on a fresh page; at the top of one it goes on right here.
            if (!isfirst)
                HandlePageEnd();
        }
        #endregion
        protected void HandleNextModbus()
        {
            status.Phase = Enum_SamPrintStatus.ModbusTitle;
            status.Data = nextmodbus;
            status.ItemIndex = 0;
            // The Modbus table has six columns. Cell margins are taken off for both sides of all
            // six cells, then column 0 gets a fixed 64 units. The rest is split 1/6, 1/3, 1/6,
            // 1/6, 1/6. For example, width 700 with a margin of 5 leaves 640, minus 64 leaves 576,
            // giving 64, 96, 192, 96, 96, 96.
            var lwork = printarea.Width - Margin_TableCeil * 6 * 2;
            tableColumnWidths = new List<float>();
            tableColumnTexts = new List<string>();
            tableColumnWidths.Add(64);
            lwork -= 64;
            tableColumnWidths.Add(lwork / 6);
            tableColumnWidths.Add(lwork / 3);
            tableColumnWidths.Add(lwork / 6);
            tableColumnWidths.Add(lwork / 6);
            tableColumnWidths.Add(lwork / 6);
            // Like function blocks, a Modbus table starts on a fresh page unless it is the first
            // section.
            if (!isfirst)
                HandlePageEnd();
        }
        #endregion
    }
}
