/*
 * Prints the parameter details of pulse and motion instructions, one piece per call.
 * HandlePlsTable takes the unit at status.ItemIndex from plsUnits and branches on its model type
 * (TBL, ZRNR, POLYLINE, ECAM, HSCS, CAM, EPID). It then prints the text block or table row that
 * status.SubIndex selects. Because each call draws at most one piece, status.ItemIndex,
 * status.SubIndex and status.IsTableContinue carry the position between calls and across page
 * breaks. Text goes to HandleText with a callback that moves SubIndex on, and tables go to
 * DrawTable; when a header or row does not fit, HandlePageEnd is called and the same step is tried
 * again on the next call. The shared tableColumnTexts and tableColumnWidths lists are filled at a
 * header step, and the row steps after it reuse those widths.
 */
using System;
using System.Windows;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using SolmeLin.Core.Models;
using SolmeLin.Properties;
using System.Text;
using System.Linq;

namespace SolmeLin.Core.Print
{
    public partial class SamPrinter : IDisposable
    {
        /// <summary>
        /// Returns true while the unit at status.ItemIndex still has steps to print. Returns false
        /// once that unit is finished, when ItemIndex is past the end of plsUnits, or when the unit
        /// is none of the handled types. Callers keep calling with the same status until false
        /// comes back. A true result does not always mean something was drawn: a call may only
        /// start a new page or skip a step by moving SubIndex on.
        /// </summary>
        protected bool HandlePlsTable()
        {
            // An index past the end of the list returns false without touching SubIndex or
            // IsTableContinue.
            if (status.ItemIndex >= plsUnits.Count())
                return false;
            LadderUnitModel lm = plsUnits[status.ItemIndex];
            // TBL steps: 0 prints the mode line, 1 draws the seven-column header, and 2 onward
            // draws one element each. Once the element index reaches Elements.Count, no branch
            // matches and the method falls through to return false.
            if (lm is TBLModel)
            {
                TBLModel m = (TBLModel)lm;
                if (status.SubIndex == 0)
                {
                    // The step change is passed to HandleText as a callback rather than made here,
                    // so this step advances only through that callback. Mode prints the relative
                    // label only for Modes.Relative, and the absolute label for any other mode.
                    HandleText(string.Format("{0} : {1}", Resources.Mode, m.Mode == TBLModel.Modes.Relative ? Resources.Relative : Resources.Absolute), Enum_PrintFont.Regular, () => status.SubIndex = 1);
                    return true;
                }
                else if(status.SubIndex == 1)
                {
                    // Both shared lists are rebuilt from empty here. The row steps after this
                    // replace only the texts and keep these widths, so this header step must run
                    // before any row is drawn.
                    tableColumnTexts.Clear(); tableColumnWidths.Clear();
                    tableColumnTexts.Add(Resources.TBL_ID); tableColumnTexts.Add(Resources.TBL_Frequency); tableColumnTexts.Add(Resources.TBL_PulseNumber); tableColumnTexts.Add(Resources.TBL_WaitEvent);
                    tableColumnTexts.Add(Resources.TBL_Condition); tableColumnTexts.Add(Resources.TBL_JumpTo); tableColumnTexts.Add(Resources.TBL_EndLabel);
                    // Widths are 48 for the ID column and 80 for each of the other six columns,
                    // 528 in total. They pair one to one with the seven header texts above.
                    tableColumnWidths.Add(48); tableColumnWidths.Add(80); tableColumnWidths.Add(80); tableColumnWidths.Add(80); tableColumnWidths.Add(80); tableColumnWidths.Add(80); tableColumnWidths.Add(80);
                    // If the header does not fit, SubIndex stays at 1, so after HandlePageEnd the
                    // next call draws the header again on the new page.
                    if (!DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Regular, StringFormat_Default, true))
                        HandlePageEnd();
                    else
                        status.SubIndex = 2;
                    // The rows follow at step 2, so the instruction is not finished yet.
                    return true;
                }
                else if(status.SubIndex - 2 < m.Elements.Count())
                {
                    // The element index is SubIndex minus 2. For example, SubIndex 2 selects
                    // element 0 and SubIndex 5 selects element 3.
                    TBLElement te = m.Elements[status.SubIndex - 2];
                    tableColumnTexts.Clear();
                    tableColumnTexts.Add(te.ID.ToString());
                    tableColumnTexts.Add(te.Freq_S);
                    tableColumnTexts.Add(te.Number_S);
                    tableColumnTexts.Add(te.WaitEvent_S);
                    tableColumnTexts.Add(te.Cond_S);
                    tableColumnTexts.Add(te.Jump_S);
                    tableColumnTexts.Add(te.End_S);
                    // IsTableContinue is true only after this same row failed to fit. The retried
                    // row is therefore drawn with true, the value the header step passes, while a
                    // row that directly follows another row is drawn with false.
                    if (!DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Regular, StringFormat_Default, status.IsTableContinue))
                    {
                        status.IsTableContinue = true;
                        // SubIndex is left unchanged, so the same element is drawn again on the
                        // next call, on the new page.
                        HandlePageEnd();
                    }
                    else
                    {
                        // Clearing the flag after a drawn row keeps the next row from being
                        // treated as a retry after a page break.
                        status.IsTableContinue = false;
                        status.SubIndex++;
                    }
                    return true;
                }
            }
            else if(lm is ZRNRModel)
            {
                // ZRNR steps: 0 prints the origin signal and pole, 1 the positive limit, 2 the
                // negative limit and 3 the Z-direction signal. At SubIndex 4 no branch matches,
                // and the method returns false.
                ZRNRModel m = (ZRNRModel)lm;
                if (status.SubIndex == 0)
                {
                    // Each pole prints the AlwaysOpen text only for Poles.AlwaysOpen and the
                    // AlwaysClose text for any other pole value.
                    HandleText(string.Format("{0}:{1}\t{2}:{3}", Resources.ZRNRDialog_InputPort, m.OriginSignal, 
                                                                Resources.ZRNRDialog_Pole, m.OriginPole == ZRNRModel.Poles.AlwaysOpen ? 
                                                                 Resources.ZRNRDialog_AlwaysOpen : Resources.ZRNRDialog_AlwaysClose),
                                    Enum_PrintFont.Regular, () => status.SubIndex = 1);
                    return true;
                }
                else if(status.SubIndex == 1)
                {
                    // An unused limit prints nothing. The step is skipped by setting SubIndex
                    // directly and returning true, so the next call handles the following signal.
                    if(m.PosLimUsed == false)
                    {
                        status.SubIndex = 2;
                        return true;
                    }
                    // Argument {4}, the used-signal label, comes first in the format, so the line
                    // reads label, port, then pole.
                    HandleText(string.Format("{4}\t{0}:{1}\t{2}:{3}", Resources.ZRNRDialog_InputPort, m.PosLimSignal,
                                                                Resources.ZRNRDialog_Pole, m.PosLimPole == ZRNRModel.Poles.AlwaysOpen ?
                                                                 Resources.ZRNRDialog_AlwaysOpen : Resources.ZRNRDialog_AlwaysClose, Resources.ZRNRDialog_UsedPositiveLimitationSignal),
                                    Enum_PrintFont.Regular, () => status.SubIndex = 2);
                    return true;
                }
                else if(status.SubIndex == 2)
                {
                    // The negative limit follows the same skip rule as the positive limit above.
                    if(m.NegLimUsed == false)
                    {
                        status.SubIndex = 3;
                        return true;
                    }
                    HandleText(string.Format("{4}\t{0}:{1}\t{2}:{3}", Resources.ZRNRDialog_InputPort, m.NegLimSignal,
                                                                Resources.ZRNRDialog_Pole, m.NegLimPole == ZRNRModel.Poles.AlwaysOpen ?
                                                                 Resources.ZRNRDialog_AlwaysOpen : Resources.ZRNRDialog_AlwaysClose, Resources.ZRNRDialog_UsedNegativeLimitationSignal),
                                    Enum_PrintFont.Regular, () => status.SubIndex = 3);
                    return true;
                }
                else if(status.SubIndex == 3)
                {
                    // Z-direction is the last optional signal. Whether it prints or is skipped,
                    // SubIndex ends at 4, and the next call returns false.
                    if(m.ZDirUsed == false)
                    {
                        status.SubIndex = 4;
                        return true;
                    }
                    HandleText(string.Format("{4}\t{0}:{1}\t{2}:{3}", Resources.ZRNRDialog_InputPort, m.ZDirSignal,
                                                                Resources.ZRNRDialog_Pole, m.ZDirPole == ZRNRModel.Poles.AlwaysOpen ?
                                                                 Resources.ZRNRDialog_AlwaysOpen : Resources.ZRNRDialog_AlwaysClose, Resources.ZRNRDialog_UsedZDirectionSignal),
                                    Enum_PrintFont.Regular, () => status.SubIndex = 4);
                    return true;
                }
            }
            else if(lm is POLYLINEModel)
            {
                // POLYLINE steps: 0 prints the platform system, 1 the reference mode, 2 the
                // reference address, and 3 onward one shape each. Past the last shape, p stays
                // null, so the code falls through to return false.
                POLYLINEModel m = (POLYLINEModel)lm;
                Polyline p = null;
                if(status.SubIndex == 0)
                {
                    string sys = string.Empty;
                    // The platform system comes from the first child's stored value as text. Any
                    // value other than "1" through "5" leaves the name empty, and only the label
                    // is printed.
                    // Without a monitored value (no store) the name stays empty.
                    switch(Convert.ToString(lm.Children[0].Store?.Value))
                    {
                        case "1":
                            sys = Resources.PlatSys1;
                            break;
                        case "2":
                            sys = Resources.PlatSys2;
                            break;
                        case "3":
                            sys = Resources.PlatSys3;
                            break;
                        case "4":
                            sys = Resources.PlatSys4;
                            break;
                        case "5":
                            sys = Resources.PlatSys5;
                            break;
                    }
                    HandleText(string.Format("{0}:{1}", Resources.PlatSys, sys), Enum_PrintFont.Regular, () => status.SubIndex = 1);
                    return true;
                }
                else if(status.SubIndex == 1)
                {
                    // A RefMode outside the three cases below prints the label with an empty
                    // value.
                    string refmode = string.Empty;
                    switch(m.RefMode)
                    {
                        case POLYLINEModel.ReflictModes.Enabled:
                            refmode = Resources.POLY_NotRefTo;
                            break;
                        case POLYLINEModel.ReflictModes.OnlyControl:
                            refmode = Resources.POLY_OnlyControl;
                            break;
                        case POLYLINEModel.ReflictModes.Used:
                            refmode = Resources.POLY_RefTo;
                            break;
                    }
                    HandleText(string.Format("{0}:{1}", Resources.POLY_RefMode, refmode), Enum_PrintFont.Regular, () => status.SubIndex = 2);
                    return true;
                }
                else if(status.SubIndex == 2)
                {
                    // RefAddr.Text is printed as it stands, with no check for an empty address.
                    HandleText(string.Format("{0}:{1}", Resources.POLY_RefAddr, m.RefAddr.Text), Enum_PrintFont.Regular, () => status.SubIndex = 3);
                    return true;
                }
                else if (status.SubIndex - 3 < m.Polylines.Count())
                {
                    // From step 3 on, each step prints one shape (line or arc) of the instruction.
                    p = m.Polylines[status.SubIndex - 3];
                }
                if (p != null)
                {
                    // Shape text has up to three lines. The first is the shape's own ToString. The
                    // second holds the X and Y end values, the position mode, the AC and DC times
                    // and V. Arcs add a third line.
                    StringBuilder sb = new StringBuilder();
                    sb.Append(p.ToString());
                    sb.Append("\n");
                    sb.Append(string.Format("{0}:{1}\t", Resources.POLY_XEnd, p.X.Text));
                    sb.Append(string.Format("{0}:{1}\t", Resources.POLY_YEnd, p.Y.Text));
                    // Only Modes.Absolute prints the absolute label; any other mode prints the
                    // relative label.
                    sb.Append(string.Format("{0}:{1}\t", Resources.POLY_LocMode, p.Mode == Polyline.Modes.Absolute ? Resources.Absolute : Resources.Relative));
                    sb.Append(string.Format("{0}:{1}\t", Resources.POLY_ACTime, p.AC.Text));
                    sb.Append(string.Format("{0}:{1}\t", Resources.POLY_DCTime, p.DC.Text));
                    sb.Append(string.Format("{0}:{1}\n", Resources.POLY_Velocity, p.V.Text));
                    // Only IntArch and FloatArch shapes add arc fields. Other shapes end after the
                    // V value.
                    if(p is IntArch || p is FloatArch)
                    {
                        // When p is an IntArch, its values are read first through ?., and the
                        // FloatArch values are the fallback. If neither gives a value, a number
                        // falls back to 0 and a text falls back to an empty string.
                        IntArch ia = p is IntArch ? (IntArch)p : null;
                        FloatArch fa = p is FloatArch ? (FloatArch)p : null;
                        //Arch base info
                        int type = (int?)ia?.Type ?? (int)(fa?.Type ?? 0);
                        string r = ia?.R?.Text ?? fa?.R?.Text ?? string.Empty;
                        int dir = (int?)ia?.Dir ?? (int)(fa?.Dir ?? 0);
                        int qua = (int?)ia?.Qua ?? (int)(fa?.Qua ?? 0);
                        string cx = ia?.CX?.Text ?? fa?.CX?.Text ?? string.Empty;
                        string cy = ia?.CY?.Text ?? fa?.CY?.Text ?? string.Empty;
                        string ox = ia?.OX?.Text ?? fa?.OX?.Text ?? string.Empty;
                        string oy = ia?.OY?.Text ?? fa?.OY?.Text ?? string.Empty;
                        string strDir = string.Empty;
                        string strQua = string.Empty;
                        // dir 0 selects POLY_Unclockwise and dir 1 selects POLY_Clockwise. Any
                        // other value leaves the direction text empty.
                        switch (dir)
                        {
                            case 0:
                                strDir = Resources.POLY_Unclockwise;
                                break;
                            case 1:
                                strDir = Resources.POLY_Clockwise;
                                break;
                        }
                        // qua 0 selects POLY_InfArch and qua 1 selects POLY_OptArch. Any other
                        // value leaves the text empty.
                        switch (qua)
                        {
                            case 0:
                                strQua = Resources.POLY_InfArch;
                                break;
                            case 1:
                                strQua = Resources.POLY_OptArch;
                                break;
                        }
                        // The arc type decides the third line. Type 0 (two-point) prints radius r,
                        // direction and qua. Type 1 (three-point) prints cx and cy. Type 2
                        // (circle) prints direction and the center ox and oy. Any other type adds
                        // no third line.
                        switch (type)
                        {
                            case 0:
                                sb.Append(string.Format("{0}:{1}\t", Resources.POLY_ArchType, Resources.POLY_TwoPoint));
                                sb.Append(string.Format("{0}:{1}\t", Resources.POLY_ArchRadius, r));
                                sb.Append(string.Format("{0}:{1}\t", Resources.POLY_ClkDir, strDir));
                                sb.Append(string.Format("{0}:{1}\n",Resources.POLY_OptInf,strQua));
                                break;
                            case 1:
                                sb.Append(string.Format("{0}:{1}\t", Resources.POLY_ArchType, Resources.POLY_ThreePoint));
                                sb.Append(string.Format("{0}:{1}\t", Resources.POLY_XCircle, cx));
                                sb.Append(string.Format("{0}:{1}\n", Resources.POLY_YCircle, cy));
                                break;
                            case 2:
                                sb.Append(string.Format("{0}:{1}\t", Resources.POLY_ArchType, Resources.POLY_Circle));
                                sb.Append(string.Format("{0}:{1}\t", Resources.POLY_ClkDir, strDir));
                                sb.Append(string.Format("{0}:{1}\t", Resources.POLY_XCenter, ox));
                                sb.Append(string.Format("{0}:{1}\n", Resources.POLY_YCenter, oy));
                                break;
                        }
                    }
                    // The shape is printed as one text block, newlines included. The callback then
                    // moves SubIndex to the next shape.
                    HandleText(sb.ToString(), Enum_PrintFont.Regular, () => status.SubIndex++);
                    // The next call prints the following shape, or ends the instruction.
                    return true;
                }
            }
            else if(lm is ECAMModel)
            {
                // ECAM step order starts at 0, then goes to 1, which branches on CAMType. General
                // then goes to 10 (header), 1000 onward (rows) and back to 3. Static and Flying go
                // to 2 and then 3. All types then go through 4 and 5 and the charts at 6, 7 and 8,
                // ending at 65535. No branch handles 65535, so the call after that returns false.
                ECAMModel m = (ECAMModel)lm;
                StringBuilder sb = new StringBuilder();
                // nid is the step to move to. It starts as the current step, so any path that does
                // not change it repeats this step on the next call.
                int nid = status.SubIndex;
                bool ret = false;
                if (status.SubIndex == 0)
                {
                    sb.Append(string.Format("{0}:{1}\t", Resources.PulseOutput, m.Children[0].Text));
                    sb.Append(string.Format("{0}:{1}\n", Resources.TBL_PulseDirection, m.Children[1].Text));
                    sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_FollowAddress, m.Target.Text));
                    sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_CountDirection, m.Direction == ECAMModel.CAMDirections.Increment ? Resources.ECAM_Increment : Resources.ECAM_Decrement));
                    sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_Clutch, m.Clutch.Text));
                    // IsDControl prints a literal Yes or No, not a resource text.
                    sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_DOnly, m.IsDControl ?  "Yes":"No"));
                    nid = 1;
                    ret = true;
                }
                else if(status.SubIndex == 1)
                {
                    switch(m.CAMType)
                    {
                        case ECAMModel.CAMTypes.General:
                            // CAMUnits.Milimeter prints ECAM_mm, and any other unit prints
                            // ECAM_pls.
                            sb.Append(string.Format("{0}:{1}\t", Resources.SysUnit, m.CAMUnit == ECAMModel.CAMUnits.Milimeter ? Resources.ECAM_mm : Resources.ECAM_pls));
                            sb.Append(string.Format("{0}:{1}~{2}\t", Resources.ECAM_YRange, m.YMin, m.YMax));
                            if(m.IsDControl)
                            {
                                sb.Append(string.Format("{0}", Resources.ECAM_DOnly));
                            }
                            sb.Append("\n");
                            sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_XVolume, m.XPlsMm.Text));
                            sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_YVolume, m.YPlsMm.Text));
                            sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_ControlAddress, m.DControl.Text));
                            // General skips step 2 and moves on to its point table at step 10.
                            nid = 10;
                            break;
                        case ECAMModel.CAMTypes.Static:
                            sb.Append(Resources.ECAM_MachineParams);
                            sb.Append("\n");
                            sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_XCPls, m.XRoundPls.Text));
                            sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_XCMove, m.XRoundSize.Text));
                            sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_YCPls, m.YRoundPls.Text));
                            sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_YCMove, m.YRoundSize.Text));
                            sb.Append(Resources.ECAM_CatchParams);
                            sb.Append("\n");
                            sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_CutLength, m.CutLength.Text));
                            sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_XAcLength, m.XAc.Text));
                            sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_XPaLength, m.XSyn.Text));
                            sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_XDeLength, m.XDc.Text));
                            sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_YAcLength, m.YAc.Text));
                            sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_YLiLength, m.YTotal.Text));
                            // Static and Flying have no point table and continue with the location
                            // settings at step 2.
                            nid = 2;
                            break;
                        case ECAMModel.CAMTypes.Flying:
                            sb.Append(Resources.ECAM_MachineParams);
                            sb.Append("\n");
                            sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_XCPls, m.XRoundPls.Text));
                            sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_XCMove, m.XRoundSize.Text));
                            sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_YCPls, m.YRoundPls.Text));
                            sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_WheelDiameter, m.KnifeDiameter.Text));
                            sb.Append(Resources.ECAM_FlyParams);
                            sb.Append("\n");
                            sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_CutLength, m.CutLength.Text));
                            sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_KnifeNumber, m.KnifeNumber.Text));
                            sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_AngAc, m.AngleAc.Text));
                            sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_AngPa, m.AngleSyn.Text));
                            nid = 2;
                            break;
                    }
                    ret = true;
                }
                else if(status.SubIndex == 2)
                {
                    sb.Append(Resources.ECAM_LocSetting);
                    // The cut mode prints the location-specified text when IsConstLabel is true
                    // and the length-specified text otherwise.
                    sb.Append(string.Format("({0})", m.IsConstLabel ? Resources.ECAM_CutWithLocationSpecified : Resources.ECAM_CutWithLengthSpecified));
                    sb.Append("\n");
                    sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_ColorLocLabel, m.LabelType.Text));
                    sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_ColorLocProtect, m.ProtectLength.Text));
                    nid = 3;
                    ret = true;
                }
                else if(status.SubIndex == 3)
                {
                    sb.Append(Resources.ECAM_PayFactor);
                    sb.Append("\n");
                    sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_XVPay, m.XFixVelocity.Text));
                    sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_XPay, m.XFixMove.Text));
                    sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_XOPay, m.XFixOffset.Text));
                    nid = 4;
                    ret = true;
                }
                else if(status.SubIndex == 4)
                {
                    sb.Append(Resources.ECAM_NowStatus);
                    sb.Append("\n");
                    sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_XOMea, m.XMeasureOffset.Text));
                    sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_YONow, m.YNowOffset.Text));
                    sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_YODst, m.YTargetOffset.Text));
                    sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_Paragraph, m.PhaseID.Text));
                    sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_SysRes, m.SystemReserved.Text));
                    // The parallel and binding labels print only for Static and Flying types.
                    if(m.CAMType != ECAMModel.CAMTypes.General)
                    {
                        sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_ParallelLabel, m.SynLab.Text));
                        // The binding label prints SynLab.Base directly followed by Offset+1, so
                        // an Offset of 0 prints as 1.
                        sb.Append(string.Format("{0}:{1}{2}\n", Resources.ECAM_BindingLabel, m.SynLab.Base, m.SynLab.Offset+1));
                    }
                    nid = 5;
                    ret = true;
                }
                else if(status.SubIndex == 5)
                {
                    sb.Append(Resources.ECAM_FollowFactor);
                    sb.Append("\n");
                    sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_YAmplify, m.YScaleUp.Text));
                    sb.Append(string.Format("{0}:{1}\t", Resources.ECAM_YShrink, m.YScaleDown.Text));
                    sb.Append(string.Format("{0}:{1}\n", Resources.ECAM_FollowPreformance, m.FollowPerformance.Text));
                    nid = 6;
                    ret = true;
                }
                else if(status.SubIndex == 6)
                {
                    // HandleChart returns true once its chart is done. Until then nid stays 6, and
                    // the same chart step is called again.
                    if(HandleChart(m, (int)Shell.Dialogs.ECAMPenning.Types.Data))
                        nid = 7;
                    ret = true;
                }
                else if(status.SubIndex == 7)
                {
                    if (HandleChart(m, (int)Shell.Dialogs.ECAMPenning.Types.VData))
                        nid = 8;
                    ret = true;
                }
                else if(status.SubIndex == 8)
                {
                    // After the third chart, nid becomes 65535, a value no branch handles, so the
                    // next call ends the instruction.
                    if (HandleChart(m, (int)Shell.Dialogs.ECAMPenning.Types.AData))
                        nid = 65535;
                    ret = true;
                }
                else if (status.SubIndex == 10)
                {
                    tableColumnWidths.Clear();
                    tableColumnTexts.Clear();
                    // The five columns are 48 wide for the ID and 80 for each of the other four,
                    // matching the five header texts.
                    tableColumnWidths.Add(48); tableColumnWidths.Add(80); tableColumnWidths.Add(80); tableColumnWidths.Add(80); tableColumnWidths.Add(80);
                    tableColumnTexts.Add(Resources.ECAM_ID); tableColumnTexts.Add(Resources.ECAM_X); tableColumnTexts.Add(Resources.ECAM_Y); tableColumnTexts.Add(Resources.ECAM_V); tableColumnTexts.Add(Resources.ECAM_LineType);
                    ret = true;
                    // When the header does not fit, nid keeps its value of 10 and the header is
                    // retried on the next page.
                    if(DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Regular, StringFormat_Default, true))
                    {
                        // Rows are numbered from 1000, so they cannot overlap the fixed step
                        // numbers 0 to 10.
                        nid = 1000;
                    }
                    else
                        HandlePageEnd();
                }
                else if(status.SubIndex >= 1000 && status.SubIndex < 2000)
                {
                    // Row i is at SubIndex 1000+i, so this range covers items 0 to 999. A SubIndex
                    // of 2000 or more falls to the final else and returns false.
                    int i = status.SubIndex - 1000;
                    if(i >= m.Items.Count())
                    {
                        // After the last row, General rejoins the common sequence at step 3. This
                        // early return skips the nid and HandleText tail below.
                        status.SubIndex = 3;
                        return true;
                    }
                    ECAMEntity et = m.Items[i];
                    tableColumnTexts.Clear();
                    tableColumnTexts.Add(et.ID.ToString());
                    tableColumnTexts.Add(et.X_S);
                    tableColumnTexts.Add(et.Y_S);
                    tableColumnTexts.Add(et.K_S);
                    tableColumnTexts.Add(et.Type_S);
                    ret = true;
                    // As with the other tables, a row that does not fit keeps nid unchanged and
                    // sets IsTableContinue, so the same item is drawn again after the page break.
                    if (DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Regular, StringFormat_Default, status.IsTableContinue))
                    {
                        status.IsTableContinue = false;
                        nid = status.SubIndex + 1;
                    }
                    else
                    {
                        status.IsTableContinue = true;
                        HandlePageEnd();
                    }
                }
                else
                {
                    // A SubIndex that no step handles ends the instruction. nid still holds that
                    // value, so SubIndex is left as it was.
                    ret = false;
                }
                // Text steps advance through the HandleText callback. Table and chart steps leave
                // sb empty and set SubIndex at once. The lambda captures the local nid, so nid
                // must already hold its final value here.
                if(sb.Length > 0)
                {
                    HandleText(sb.ToString(), Enum_PrintFont.Regular, () => status.SubIndex = nid);
                }
                else
                {
                    status.SubIndex = nid;
                }
                return ret;
            }
            else if(lm is HSCSModel)
            {
                // HSCS steps: 0 prints the summary line, 1 the three-column header, and 2 onward
                // item SubIndex-2. Past the last item, the method returns false at once.
                HSCSModel m = (HSCSModel)lm;
                StringBuilder sb = new StringBuilder();
                bool ret = false;
                int nid = status.SubIndex;
                if(status.SubIndex == 0)
                {
                    sb.Append(string.Format("{0}:{1}\t", Resources.Counter, m.Children[0].Text));
                    sb.Append(string.Format("{0}:{1}\t", Resources.HSCS_InvokeMode, m.InvokeMode == HSCSModel.InvokeModes.Cycle ? Resources.HSCS_CycleInvoke : Resources.HSCS_SingleInvoke));
                    // The cycle count is printed only in Cycle invoke mode.
                    if(m.InvokeMode == HSCSModel.InvokeModes.Cycle)
                    {
                        sb.Append(string.Format("{0}:{1}\t", Resources.HSCS_CycleInvokeCount, m.Cycle.Text));
                    }
                    // CounterModes.Absolute prints the absolute-counter text, and any other mode
                    // prints the relative one.
                    sb.Append(string.Format("{0}:{1}\n", Resources.HSCS_CounterMode, m.CounterMode == HSCSModel.CounterModes.Absolute ? Resources.HSCS_AbsoluteCounter : Resources.HSCS_RelativeCounter));
                    nid = 1;
                    ret = true;
                }
                else if(status.SubIndex == 1)
                {
                    tableColumnWidths.Clear(); tableColumnTexts.Clear();
                    // Widths are 60, 120 and 180, one for each of the ID, target value and call
                    // name columns.
                    tableColumnWidths.Add(60); tableColumnWidths.Add(120); tableColumnWidths.Add(180);
                    tableColumnTexts.Add(Resources.HSCS_ID); tableColumnTexts.Add(Resources.HSCS_TargetValue); tableColumnTexts.Add(Resources.HSCS_CallName);
                    if(DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Regular, StringFormat_Default, true))
                    {
                        nid = 2;
                    }
                    else
                        HandlePageEnd();
                    ret = true;
                }
                else
                {
                    int i = status.SubIndex - 2;
                    // Past the last item, the method returns false without changing SubIndex.
                    if (i >= m.Items.Count())
                        return false;
                    HSCSItem it = m.Items[i];
                    tableColumnTexts.Clear();
                    tableColumnTexts.Add(it.ID.ToString());
                    tableColumnTexts.Add(it.S_Target);
                    tableColumnTexts.Add(it.S_CallName);
                    ret = true;
                    // If the row does not fit, nid keeps the current step, so the same item is
                    // drawn again after HandlePageEnd.
                    if (DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Regular, StringFormat_Default, status.IsTableContinue))
                    {
                        status.IsTableContinue = false;
                        nid = status.SubIndex + 1;
                    }
                    else
                    {
                        status.IsTableContinue = true;
                        HandlePageEnd();
                    }
                }
                if (sb.Length > 0)
                {
                    HandleText(sb.ToString(), Enum_PrintFont.Regular, () => status.SubIndex = nid);
                }
                else
                {
                    status.SubIndex = nid;
                }
                return ret;
            }
            else if(lm is CAMModel)
            {
                // CAM steps: 0 prints the counter and MaxTarget, 1 draws the header with three
                // 120-wide columns, and 2 onward draws element SubIndex-2. Past the last element,
                // the method returns false.
                CAMModel m = (CAMModel)lm;
                StringBuilder sb = new StringBuilder();
                int nid = status.SubIndex;
                bool ret = false;
                if(status.SubIndex == 0)
                {
                    sb.Append(string.Format("{0}:{1}\t", Resources.Counter, m.Children[0].Text));
                    sb.Append(string.Format("{0}:{1}\t", Resources.CAM_MaxValue, m.MaxTarget.Text));
                    nid = 1;
                    ret = true;
                }
                else if(status.SubIndex == 1)
                {
                    tableColumnWidths.Clear(); tableColumnTexts.Clear();
                    tableColumnWidths.Add(120); tableColumnWidths.Add(120); tableColumnWidths.Add(120);
                    tableColumnTexts.Add(Resources.TargetValue); tableColumnTexts.Add(Resources.HandledAddress); tableColumnTexts.Add(Resources.HandleMode);
                    if (DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Regular, StringFormat_Default, true))
                    {
                        nid = 2;
                    }
                    else
                        HandlePageEnd();
                    ret = true;
                }
                else
                {
                    int i = status.SubIndex - 2;
                    // Past the last element, the method returns false before any drawing or
                    // SubIndex change.
                    if (i >= m.Elements.Count())
                        return false;
                    CAMElement et = m.Elements[i];
                    // CreateToDataGrid runs on every attempt at an element, including a retry
                    // after a page break, before the element's Target_S, Address_S and Mode_S are
                    // read.
                    et.CreateToDataGrid();
                    tableColumnTexts.Clear();
                    tableColumnTexts.Add(et.Target_S);
                    tableColumnTexts.Add(et.Address_S);
                    tableColumnTexts.Add(et.Mode_S);
                    ret = true;
                    if(DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Regular, StringFormat_Default, status.IsTableContinue))
                    {
                        status.IsTableContinue = false;
                        nid = status.SubIndex + 1;
                    }
                    else
                    {
                        status.IsTableContinue = true;
                        HandlePageEnd();
                    }
                }
                if(sb.Length > 0)
                {
                    HandleText(sb.ToString(), Enum_PrintFont.Regular, () => status.SubIndex = nid);
                }
                else
                {
                    status.SubIndex = nid;
                }
                return ret;
            }
            else if(lm is EPIDModel)
            {
                // EPID packs two indices into SubIndex. The upper 16 bits pick the loop item
                // (id1), and the lower 16 bits pick the step within that item (id2). For example,
                // SubIndex 0x20007 gives id1 2 and id2 7, which is argument 2 of item 2.
                EPIDModel m = (EPIDModel)lm;
                StringBuilder sb = new StringBuilder();
                int id1 = status.SubIndex >> 16;
                int id2 = status.SubIndex & 0xFFFF;
                int nid = status.SubIndex;
                // An empty Items list, or an item index past its end, ends the instruction.
                if (id1 >= m.Items.Count())
                    return false;
                EPIDItem item = m.Items[id1];
                bool ret = false;
                if (id2 == 0)
                {
                    sb.Append(Resources.EPID_BaseSetting);
                    sb.Append("\n");
                    sb.Append(string.Format("{0}:{1}\t", Resources.EPID_LoopID, item.LoopIndex));
                    sb.Append(string.Format("{0}:{1}\n", Resources.EPID_LoopName, item.Name));
                    // Target and Measure are printed with a literal D in front of the stored
                    // value.
                    sb.Append(string.Format("{0}:D{1}\t", Resources.EPID_Target, item.Target));
                    sb.Append(string.Format("{0}:D{1}\n", Resources.EPID_Measure, item.Measure));
                    sb.Append(string.Format("{0}:{1}\t", Resources.EPID_OutputMode, item.OutputType.ToString()));
                    sb.Append(string.Format("{0}:{1}\n", Resources.EPID_OutputAddress, item.Output));
                    ret = true;
                    // nid keeps the item index in the upper bits and puts the next step in the
                    // lower bits. For example, item 1 moving from step 0 gives 0x10001.
                    nid = (id1 << 16) + 1;
                }
                else if(id2 == 1)
                {
                    sb.Append(Resources.EPID_ParamsSetting);
                    sb.Append("\n");
                    sb.Append(string.Format("{0}:{1}\t", Resources.EPID_SamplePeriod, item.TS));
                    sb.Append(string.Format("{0}:{1}\t", Resources.EPID_RateBenefit, item.KB));
                    sb.Append(string.Format("{0}:{1}\t", Resources.EPID_TI, item.TI));
                    sb.Append(string.Format("{0}:{1}\n", Resources.EPID_TD, item.TD));
                    sb.Append(string.Format("{0}:{1}\t", Resources.EPID_DeadZone, item.DZ));
                    sb.Append(string.Format("{0}:{1}\t", Resources.EPID_OutputMininum, item.V0));
                    sb.Append(string.Format("{0}:{1}\t", Resources.EPID_OutputMaxinum, item.V1));
                    // Direct 0 prints the negative-direction text, and any other value prints the
                    // positive one.
                    sb.Append(string.Format("{0}:{1}\n", Resources.EPID_OutputDirection, item.Direct == 0 ? Resources.EPID_NegativeDirection : Resources.EPID_PositiveDirection));
                    sb.Append(string.Format("{0}:{1}\t", Resources.EPID_CalcRange, item.CalcRange));
                    ret = true;
                    nid = (id1 << 16) + 2;
                }
                else if(id2 == 2)
                {
                    sb.Append(Resources.EPID_SeParams);
                    sb.Append("\n");
                    sb.Append(string.Format("{0}:{1}\n", Resources.EPID_SeOpen, item.IsSeEn ? "Yes" : "No"));
                    sb.Append(string.Format("{0}:{1}\t", Resources.EPID_SeTimeout, item.NSP));
                    sb.Append(string.Format("{0}:{1}\n", Resources.EPID_SeAdjust, item.SeOutAdj));
                    ret = true;
                    nid = (id1 << 16) + 3;
                }
                else if(id2 == 3)
                {
                    // Step 3 prints only the heading line that comes before the argument table.
                    sb.Append(Resources.EPID_ParamsList);
                    sb.Append("\n");
                    ret = true;
                    nid = (id1 << 16) + 4;
                }
                else if(id2 == 4)
                {
                    tableColumnWidths.Clear(); tableColumnTexts.Clear();
                    // The four columns are 120, 180, 120 and 180 wide, for address, name, type and
                    // hint.
                    tableColumnWidths.Add(120); tableColumnWidths.Add(180); tableColumnWidths.Add(120); tableColumnWidths.Add(180);
                    tableColumnTexts.Add(Resources.EPID_Address); tableColumnTexts.Add(Resources.EPID_ParaName);
                    tableColumnTexts.Add(Resources.EPID_ParaType); tableColumnTexts.Add(Resources.EPID_Hint);
                    if(DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Regular, StringFormat_Default, true))
                    {
                        nid = (id1 << 16) + 5;
                    }
                    else
                        HandlePageEnd();
                    ret = true;
                }
                else
                {
                    // Arguments start at step 5, so id2 7 is argument 2. The packing holds only
                    // while id2 fits in the lower 16 bits.
                    int i = id2 - 5;
                    if (i >= item.Args.Count())
                    {
                        // After the last argument, printing moves on to step 0 of the next item.
                        // After the last item, the method returns false.
                        if (id1 + 1 >= m.Items.Count())
                            return false;
                        // Setting SubIndex here and returning skips the tail, so nothing is
                        // printed on this call, and the next item starts on the next call.
                        status.SubIndex = (id1 + 1) << 16;
                        return true;
                    }
                    EPIDArg j = item.Args[i];
                    tableColumnTexts.Clear();
                    tableColumnTexts.Add(j.Addr);
                    tableColumnTexts.Add(j.Name);
                    tableColumnTexts.Add(j.Type);
                    tableColumnTexts.Add(j.Hint);
                    ret = true;
                    if(DrawTable(tableColumnTexts, tableColumnWidths, Enum_PrintFont.Regular, StringFormat_Default, status.IsTableContinue))
                    {
                        status.IsTableContinue = false;
                        // Only id2 is incremented, so the next call stays on the same item and
                        // moves to its next argument.
                        nid = (id1 << 16) + ( id2 + 1);
                    }
                    else
                    {
                        status.IsTableContinue = true;
                        HandlePageEnd();
                    }
                }
                if(sb.Length > 0)
                {
                    HandleText(sb.ToString(), Enum_PrintFont.Regular, () => status.SubIndex = nid);
                }
                else
                {
                    status.SubIndex = nid;
                }
                return ret;
            }
            // Reached when a TBL, ZRNR or POLYLINE unit has run out of steps, or when the unit is
            // of a type not handled here.
            return false;
        }
    }
}
