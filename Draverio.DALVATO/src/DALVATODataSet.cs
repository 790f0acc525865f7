using SolmeLin.Core.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Draverio.DALVATO.Curves;

namespace Draverio.DALVATO
{
    /// <summary>
    /// TECAM数据集数据名称枚举定义
    /// </summary>
    public enum Enum_DALVATODataSetAddress
    {
        /// <summary>
        /// 参数构图区 000位址字段
        /// </summary>
        Para_D0_ParaIndex,
        /// <summary>
        /// 参数构图区 002位址字段
        /// </summary>
        Para_D2_KeyPointCount,
        /// <summary>
        /// 参数构图区 004位址字段
        /// </summary>
        Para_D4_XPower,
        /// <summary>
        /// 参数构图区 006位址字段
        /// </summary>
        Para_D6_YPower,
        /// <summary>
        /// 参数构图区 008位址字段
        /// </summary>
        Para_D8_KeyPointUnit,
        /// <summary>
        /// 参数构图区 010位址字段
        /// </summary>
        Para_D10_XRMov,
        /// <summary>
        /// 参数构图区 012位址字段
        /// </summary>
        Para_D12_XRPls,
        /// <summary>
        /// 参数构图区 014位址字段
        /// </summary>
        Para_D14_YRMov,
        /// <summary>
        /// 参数构图区 014位址字段（飞剪）
        /// </summary>
        Para_D14_YDiameter,
        /// <summary>
        /// 参数构图区 016位址字段
        /// </summary>
        Para_D16_YRPls,
        /// <summary>
        /// 参数构图区 018位址字段
        /// </summary>
        Para_D18_YLimitedVelocity,
        /// <summary>
        /// 数据构图区 200位址字段
        /// </summary>
        Data_D0_XTotalLen,
        /// <summary>
        /// 数据构图区 202位址字段
        /// </summary>
        Data_D2_SyncDegree,
        /// <summary>
        /// 数据构图区 202位址字段（飞剪）
        /// </summary>
        Data_D2_XAcceLen,
        /// <summary>
        /// 数据构图区 204位址字段
        /// </summary>
        Data_D4_KnifeNumber,
        /// <summary>
        /// 数据构图区 204位址字段（飞剪）
        /// </summary>
        Data_D4_XSyncLen,
        /// <summary>
        /// 数据构图区 206位址字段
        /// </summary>
        Data_D6_CurveType,
        /// <summary>
        /// 数据构图区 206位址字段（飞剪）
        /// </summary>
        Data_D6_XDeceLen,
        /// <summary>
        /// 数据构图区 208位址字段
        /// </summary>
        Data_D8_SyncStartDegree,
        /// <summary>
        /// 数据构图区 208位址字段（飞剪）
        /// </summary>
        Data_D8_XPToNLen,
        /// <summary>
        /// 数据构图区 210位址字段
        /// </summary>
        Data_D10_SyncStartX,
        /// <summary>
        /// 数据构图区 210位址字段（飞剪）
        /// </summary>
        Data_D10_XNToPLen,
        /// <summary>
        /// 数据构图区 212位址字段
        /// </summary>
        Data_D12_StartVelocity,
        /// <summary>
        /// 数据构图区 212位址字段（飞剪）
        /// </summary>
        Data_D12_YLimitLen,
        /// <summary>
        /// 数据构图区 216位址字段
        /// </summary>
        Data_D16_XPreWaitLen,
        /// <summary>
        /// 数据构图区 链接区 200-300字段
        /// </summary>
        Data_D0_X = 200,
        /// <summary>
        /// 数据构图区 链接区 202-302字段
        /// </summary>
        Data_D2_Y,
        /// <summary>
        /// 数据构图区 链接区 204-304字段
        /// </summary>
        Data_D4_LineType,
        /// <summary>
        /// 数据构图区 链接区 206-306字段
        /// </summary>
        Data_D6_K,
        /// <summary>
        /// 数据构图区 链接区 208-308字段
        /// </summary>
        Data_D8_Resolution,
    }

    /// <summary>
    /// TECAM数据集数据地址定义
    /// </summary>
    public class DALVATODataSetAddress
    {
        private DALVATOParams parent;
        private Enum_DALVATODataSetAddress e;
        private bool ispara;
        /// <summary>
        /// offset is the register distance from ParaAddr or DataAddr, with index * 10 already
        /// included.
        /// </summary>
        private int offset, index;

        /// <summary>
        /// 初始化TECAM数据集数据地址实例
        /// </summary>
        /// <param name="_parent">隶属子程序模块</param>
        /// <param name="_e">数据名称枚举</param>
        public DALVATODataSetAddress(DALVATOParams _parent, Enum_DALVATODataSetAddress _e)
            : this(_parent, _e, 0)
        { }
        /// <summary>
        /// 初始化TECAM数据集数据地址实例
        /// </summary>
        /// <param name="_parent">隶属子程序模块</param>
        /// <param name="_e">数据名称枚举</param>
        /// <param name="_index">列表字段偏移量</param>
        public DALVATODataSetAddress(DALVATOParams _parent, Enum_DALVATODataSetAddress _e, int _index)
        {
            parent = _parent;
            e = _e;
            index = _index;
            offset = 0;
            ispara = true;
            string name = e.ToString();
            // "Para_D" and "Data_D" are both six characters long, so the offset is read from the
            // digits starting at position 6. Renaming a member changes its address, while the
            // numeric enum value plays no part: Data_D0_X = 200 still yields offset 0.
            int p = 6, q = 6;
            ispara = name.StartsWith("Para");
            while (char.IsDigit(name[q])) q++;
            // If there is no digit at position 6, the substring is empty, TryParse fails and
            // offset stays 0.
            int.TryParse(name.Substring(p, q - p), out offset);
            // Each key point owns a 10-register block. Data_D6_K with index 3 lands 36 registers
            // past DataAddr, so a DataAddr of 500 gives D536.
            offset += index * 10;
        }

        /// <summary>
        /// 数据地址
        /// </summary>
        public string Address { get { return "D" + ((ispara ? parent.ParaAddr : parent.DataAddr) + offset); } }
        /// <summary>
        /// 数据注解
        /// </summary>
        public string Comment
        {
            get
            {
                // Key point comments count from 1 although index counts from 0. Members without a
                // case get an empty comment.
                switch(e)
                {
                    case Enum_DALVATODataSetAddress.Para_D0_ParaIndex:
                        return Properties.Resources.DALVATO_ParaIndex_Comment;
                    case Enum_DALVATODataSetAddress.Para_D2_KeyPointCount:
                        return Properties.Resources.DALVATO_KeyPointCount_Comment;
                    case Enum_DALVATODataSetAddress.Para_D4_XPower:
                        return Properties.Resources.DALVATO_XPower;
                    case Enum_DALVATODataSetAddress.Para_D6_YPower:
                        return Properties.Resources.DALVATO_YPower;
                    case Enum_DALVATODataSetAddress.Para_D8_KeyPointUnit:
                        return Properties.Resources.DALVATO_KeyPointUnit_Comment;
                    case Enum_DALVATODataSetAddress.Para_D10_XRMov:
                        return Properties.Resources.DALVATO_XRoundMove;
                    case Enum_DALVATODataSetAddress.Para_D12_XRPls:
                        return Properties.Resources.DALVATO_XRoundPulse;
                    case Enum_DALVATODataSetAddress.Para_D14_YRMov:
                        return Properties.Resources.DALVATO_YRoundMove;
                    case Enum_DALVATODataSetAddress.Para_D14_YDiameter:
                        return Properties.Resources.DALVATO_YDiameter;
                    case Enum_DALVATODataSetAddress.Para_D16_YRPls:
                        return Properties.Resources.DALVATO_YRoundPulse;
                    case Enum_DALVATODataSetAddress.Para_D18_YLimitedVelocity:
                        return Properties.Resources.YLimitedVelocity;
                    case Enum_DALVATODataSetAddress.Data_D0_XTotalLen:
                        return Properties.Resources.DALVATO_XTotalLength;
                    case Enum_DALVATODataSetAddress.Data_D2_SyncDegree:
                        return Properties.Resources.DALVATO_SyncDegree;
                    case Enum_DALVATODataSetAddress.Data_D4_KnifeNumber:
                        return Properties.Resources.DALVATO_KnifeNumber;
                    case Enum_DALVATODataSetAddress.Data_D6_CurveType:
                        return Properties.Resources.DALVATO_CurveType;
                    case Enum_DALVATODataSetAddress.Data_D8_SyncStartDegree:
                        return Properties.Resources.DALVATO_SyncStartDegree;
                    case Enum_DALVATODataSetAddress.Data_D10_SyncStartX:
                        return Properties.Resources.DALVATO_SyncStartX;
                    case Enum_DALVATODataSetAddress.Data_D12_StartVelocity:
                        return Properties.Resources.DALVATO_StartVelocity;
                    case Enum_DALVATODataSetAddress.Data_D2_XAcceLen:
                        return Properties.Resources.DALVATO_XAcceLength;
                    case Enum_DALVATODataSetAddress.Data_D4_XSyncLen:
                        return Properties.Resources.DALVATO_XSyncLength;
                    case Enum_DALVATODataSetAddress.Data_D6_XDeceLen:
                        return Properties.Resources.DALVATO_XDeceLength;
                    case Enum_DALVATODataSetAddress.Data_D8_XPToNLen:
                        return Properties.Resources.DALVATO_XPtonLength;
                    case Enum_DALVATODataSetAddress.Data_D10_XNToPLen:
                        return Properties.Resources.DALVATO_XNtopLength;
                    case Enum_DALVATODataSetAddress.Data_D12_YLimitLen:
                        return Properties.Resources.DALVATO_YLimitLength;
                    case Enum_DALVATODataSetAddress.Data_D16_XPreWaitLen:
                        return Properties.Resources.XPreWaitLength;
                    case Enum_DALVATODataSetAddress.Data_D0_X:
                        return string.Format(Properties.Resources.Format_KeyPointX_0Index, index + 1);
                    case Enum_DALVATODataSetAddress.Data_D2_Y:
                        return string.Format(Properties.Resources.Format_KeyPointY_0Index, index + 1);
                    case Enum_DALVATODataSetAddress.Data_D4_LineType:
                        return string.Format(Properties.Resources.Format_KeyPointLineType_0Index, index + 1);
                    case Enum_DALVATODataSetAddress.Data_D6_K:
                        return string.Format(Properties.Resources.Format_KeyPointK_0Index, index + 1);
                    case Enum_DALVATODataSetAddress.Data_D8_Resolution:
                        return string.Format(Properties.Resources.Format_KeyPointResolution_0Index, index + 1);
                    default:
                        return string.Empty;
                }
            }
        }
        /// <summary>
        /// 连络地址
        /// </summary>
        public string Label { get { return string.Empty; } }

    }

    /// <summary>
    /// TECAM子程序数据创建项目
    /// </summary>
    public class DALVATODataSetSubCreate
        : ILadExSubCreate, INotifyPropertyChanged
    {
        private DALVATOParams parent;
        private string name;
        /// <summary>
        /// Both lookups are built once in the constructor, so later changes to the key points only
        /// show up in a new instance.
        /// </summary>
        private ILookup<string, string> valuecomments = null;
        private ILookup<string, string> valuelabels = null;

        /// <summary>
        /// 初始化TECAM子程序数据创建项目实例
        /// </summary>
        /// <param name="_parent">隶属子程序模块</param>
        public DALVATODataSetSubCreate(DALVATOParams _parent)
        {
            // These entries are shared by every profile kind. Offset 14 is added per kind, because
            // fly profiles use it for the diameter and the others for the Y round move.
            List<DALVATODataSetAddress> list = new List<DALVATODataSetAddress>();
            parent = _parent;
            list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Para_D0_ParaIndex));
            list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Para_D2_KeyPointCount));
            list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Para_D4_XPower));
            list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Para_D6_YPower));
            list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Para_D8_KeyPointUnit));
            list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Para_D10_XRMov));
            list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Para_D12_XRPls));
            list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Para_D16_YRPls));
            list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Para_D18_YLimitedVelocity));
            if(parent is Flys.FlyParams)
            {
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Para_D14_YDiameter));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D0_XTotalLen));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D2_SyncDegree));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D4_KnifeNumber));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D6_CurveType));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D8_SyncStartDegree));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D10_SyncStartX));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D12_StartVelocity));
            }
            else if(parent is Follows.FollowParams)
            {
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Para_D14_YRMov));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D0_XTotalLen));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D2_XAcceLen));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D4_XSyncLen));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D6_XDeceLen));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D8_XPToNLen));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D10_XNToPLen));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D12_YLimitLen));
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D16_XPreWaitLen));
            }
            else if(parent is Frees.FreeParams)
            {
                // Key point entries come in blocks of five addresses per point, the same i * 10
                // layout that GetStlList writes.
                Frees.FreeParams free = parent as Frees.FreeParams;
                IList<KeyPoint> points = free.GetKeyPoints();
                list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Para_D14_YRMov));
                for(int i = 0; i < points.Count(); i++)
                {
                    list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D0_X, i));
                    list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D2_Y, i));
                    list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D4_LineType, i));
                    list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D6_K, i));
                    list.Add(new DALVATODataSetAddress(parent, Enum_DALVATODataSetAddress.Data_D8_Resolution, i));
                }
            }
            // ToLookup keeps repeated addresses under one key instead of throwing, so an address
            // listed more than once carries every comment given to it.
            valuecomments = list.ToLookup(_addr => _addr.Address, _addr => _addr.Comment);
            valuelabels = list.ToLookup(_addr => _addr.Address, _addr => _addr.Label);
        }

        public DALVATOParams Parent { get { return parent; } }

        /// <summary>
        /// 指定名称
        /// </summary>
        public string Name { get { return name; } set { _SetName(value); } }
        /// <summary>
        /// 默认名称
        /// </summary>
        public string DefaultName { get { return Properties.Resources.DALVATO_DATASET_Initialize; } }
        /// <summary>
        /// 目录路径
        /// </summary>
        public string DirectoryPath { get { return Properties.Resources.DALVATO_DATASET_DirectoryPath; } }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get { return Properties.Resources.DALVATO_DATASET_Initialize_Description; } }

        /// <summary>
        /// 数据注解内容
        /// </summary>
        public ILookup<string, string> ValueComments { get { return valuecomments; } }
        /// <summary>
        /// 连络区注解内容
        /// </summary>
        public ILookup<string, string> ValueLabels { get { return valuelabels; } }

        /// <summary>
        /// Raises PropertyChanged for Name so bound views refresh.
        /// </summary>
        protected void _SetName(string value)
        {
            name = value;
            IvProp("Name");
        }

        /// <summary>
        /// Returns instruction lines, each a mnemonic followed by its operands. Network 0 fills the
        /// parameter area from ParaAddr and network 1 fills the data area from DataAddr. Fields sit
        /// two registers apart because each move writes a 32-bit value into a register pair.
        /// </summary>
        public IEnumerable<string[]> GetStlList()
        {
            // Read for every kind, but used only in the free profile branches.
            IList<KeyPoint> keypoints = parent.GetKeyPoints();
            List<string[]> result = new List<string[]>();
            result.Add(new string[] { "NETWORK", "0" });
            result.Add(new string[] { "LD", "M8151" });
            // The first parameter register receives a constant chosen by profile kind, except that
            // mid profiles supply their own MiddleIndex.
            if (parent is Flys.FlyParams)
            {
                result.Add(new string[] { "MOVD", "K10050", "D" + parent.ParaAddr });
            }
            else if(parent is Follows.FollowParams)
            {
                result.Add(new string[] { "MOVD", "K10051", "D" + parent.ParaAddr });
            }
            else if(parent is Frees.MidParams)
            {
                result.Add(new string[] { "MOVD", "K" + parent.MiddleIndex, "D" + parent.ParaAddr });
            }
            else
            {
                result.Add(new string[] { "MOVD", "K10000", "D" + parent.ParaAddr });
            }
            // The point count, X and Y powers and unit flag are written only for the kinds named
            // on each line, and other kinds leave those registers untouched. For mid profiles the
            // count is the number of mid points.
            if(parent is Frees.FreeParams) { result.Add(new string[] { "MOVD", "K" + keypoints.Count(), "D" + (parent.ParaAddr + 2) }); }
            else if(parent is Frees.MidParams) { result.Add(new string[] { "MOVD", "K" + (parent as Frees.MidParams).MidPoints.Count(), "D" + (parent.ParaAddr + 2) }); }
            if(parent is Frees.FreeParams) { result.Add(new string[] { "MOVF", "K" + parent.XPower, "D" + (parent.ParaAddr + 4) }); }
            if(parent is Frees.FreeParams) { result.Add(new string[] { "MOVF", "K" + parent.YPower, "D" + (parent.ParaAddr + 6) }); }
            // The unit flag is 0 when IsPls is set and 1 otherwise.
            if(parent is Frees.FreeParams) { result.Add(new string[] { "MOVD", "K" + (parent.IsPls ? 0 : 1), "D" + (parent.ParaAddr + 8) }); }
            // Mid profiles skip the round settings at offsets 10 to 16.
            if(!(parent is Frees.MidParams))
            {
                result.Add(new string[] { "MOVF", "K" + parent.XRMov, "D" + (parent.ParaAddr + 10) });
                result.Add(new string[] { "MOVD", "K" + parent.XRPls, "D" + (parent.ParaAddr + 12) });
                // Offset 14 holds the diameter for fly profiles and the Y round move for all
                // others, matching the two enum members that share D14.
                if (parent is Flys.FlyParams)
                {
                    result.Add(new string[] { "MOVF", "K" + (parent as Flys.FlyParams).YDiameter, "D" + (parent.ParaAddr + 14) });
                }
                else
                {
                    result.Add(new string[] { "MOVF", "K" + parent.YRMov, "D" + (parent.ParaAddr + 14) });
                }
                result.Add(new string[] { "MOVD", "K" + parent.YRPls, "D" + (parent.ParaAddr + 16) });
            }
            // The Y velocity limit is written for every kind.
            result.Add(new string[] { "MOVD", "K" + parent.YLimitedVelocity, "D" + (parent.ParaAddr + 18) });

            result.Add(new string[] { "NETWORK", "1" });
            result.Add(new string[] { "LD", "M8151" });
            if(parent is Flys.FlyParams)
            {
                Flys.FlyParams fly = parent as Flys.FlyParams;
                result.Add(new string[] { "MOVF", "K" + fly.XTotalLen, "D" + parent.DataAddr });
                result.Add(new string[] { "MOVF", "K" + fly.SyncDegree, "D" + (parent.DataAddr + 2) });
                result.Add(new string[] { "MOVD", "K" + fly.KnifeNumber, "D" + (parent.DataAddr + 4) });
                // The curve type is stored as the controller reads it back (FlyParams.ReadData_KeyPoint):
                // 2 for Polygen3, 1 for Sin and 0 for Polygen2.
                result.Add(new string[] { "MOVD", "K" + (fly.CurveType == Enum_LineType.Polygen3 ? 2 : fly.CurveType == Enum_LineType.Sin ? 1 : 0), "D" + (parent.DataAddr + 6) });
                result.Add(new string[] { "MOVF", "K" + fly.SyncStartDegree, "D" + (parent.DataAddr + 8) });
                result.Add(new string[] { "MOVF", "K" + fly.SyncStartX, "D" + (parent.DataAddr + 10) });
                result.Add(new string[] { "MOVF", "K" + fly.StartVelocity, "D" + (parent.DataAddr + 12) });
            }
            else if(parent is Follows.FollowParams)
            {
                Follows.FollowParams follow = parent as Follows.FollowParams;
                result.Add(new string[] { "MOVF", "K" + follow.XTotalLen, "D" + parent.DataAddr });
                result.Add(new string[] { "MOVF", "K" + follow.XAcceLen, "D" + (parent.DataAddr + 2) });
                result.Add(new string[] { "MOVF", "K" + follow.XSyncLen, "D" + (parent.DataAddr + 4) });
                result.Add(new string[] { "MOVF", "K" + follow.XDeceLen, "D" + (parent.DataAddr + 6) });
                result.Add(new string[] { "MOVF", "K" + follow.XPToNLen, "D" + (parent.DataAddr + 8) });
                result.Add(new string[] { "MOVF", "K" + follow.XNToPLen, "D" + (parent.DataAddr + 10) });
                result.Add(new string[] { "MOVF", "K" + follow.YLimitLen, "D" + (parent.DataAddr + 12) });
                // Offset 14 of the data area is skipped for follow profiles, as the enum defines
                // no data field there.
                result.Add(new string[] { "MOVF", "K" + follow.XPreWaitLen, "D" + (parent.DataAddr + 16) });
            }
            else if(parent is Frees.FreeParams)
            {
                for(int i = 0; i < keypoints.Count(); i++)
                {
                    KeyPoint point = keypoints[i];
                    // IsMM selects a float move for X and Y, otherwise a 32-bit integer move. Line
                    // type, K and resolution always use the same moves.
                    if(parent.IsMM)
                    {
                        // Key point i starts at DataAddr + i * 10, with X, Y, line type, K and
                        // resolution at +0, +2, +4, +6 and +8.
                        result.Add(new string[] { "MOVF", "K" + point.X, "D" + (parent.DataAddr + i * 10) });
                        result.Add(new string[] { "MOVF", "K" + point.Y, "D" + (parent.DataAddr + i * 10 + 2) });
                    }
                    else
                    {
                        result.Add(new string[] { "MOVD", "K" + point.X, "D" + (parent.DataAddr + i * 10) });
                        result.Add(new string[] { "MOVD", "K" + point.Y, "D" + (parent.DataAddr + i * 10 + 2) });
                    }
                    result.Add(new string[] { "MOVD", "K" + (int)point.LineType, "D" + (parent.DataAddr + i * 10 + 4) });
                    result.Add(new string[] { "MOVF", "K" + point.K, "D" + (parent.DataAddr + i * 10 + 6) });
                    result.Add(new string[] { "MOVD", "K" + point.Resolution, "D" + (parent.DataAddr + i * 10 + 8) });
                }
            }
            else if(parent is Frees.MidParams)
            {
                Frees.MidParams mid = parent as Frees.MidParams;
                for(int i = 0; i < mid.MidPoints.Count(); i++)
                {
                    Frees.MidParamsMidPoint point = mid.MidPoints[i];
                    // Mid points are packed four registers apart, X then Y, unlike the
                    // ten-register key point blocks.
                    result.Add(new string[] { "MOVD", "K" + point.X, "D" + (parent.DataAddr + i * 4) });
                    result.Add(new string[] { "MOVD", "K" + point.Y, "D" + (parent.DataAddr + i * 4 + 2) });
                }
            }
            return result;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void IvProp(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

    }
}
