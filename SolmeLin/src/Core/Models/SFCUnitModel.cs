using System;
using System.Collections.Generic;
using System.IO;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 顺控图中的一个单元：初始步、步、转移或跳转，占一格。步可以带选择分支和选择汇合。
    /// </summary>
    public class SFCUnitModel : ISFCUnitModel
    {
        #region 类型
        public enum Types
        {
            /// <summary>初始步</summary>
            InitialStep,
            /// <summary>步</summary>
            Step,
            /// <summary>转移（见SFCTransformModel）</summary>
            Transform,
            /// <summary>跳转到Name给出的步</summary>
            Jump
        }

        /// <summary>检查结果</summary>
        public enum Status
        {
            NORMAL,
            WARNING,
            ERROR
        }
        #endregion

        #region 成员变量
        private SFCLadderModel parent;
        private Types type;
        private int x;
        private int y;
        private string name;
        private List<SFCOrBranchModel> branches;
        private List<SFCOrMergeModel> merges;
        private Status checkstatus;
        private string message;
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="_parent">所属顺控图，可为空</param>
        /// <param name="_type">类型（转移请用SFCTransformModel）</param>
        /// <param name="_name">步的软元件（如S0），跳转的目标步</param>
        public SFCUnitModel(SFCLadderModel _parent, Types _type, string _name = "")
        {
            parent = _parent;
            type = _type;
            // Names are trimmed and upper-cased here and in the Name setter, with null becoming
            // empty, so s0 and S0 name the same step.
            name = (_name ?? string.Empty).Trim().ToUpperInvariant();
            branches = new List<SFCOrBranchModel>();
            merges = new List<SFCOrMergeModel>();
            message = string.Empty;
        }

        #region 属性
        /// <summary>
        /// Only this assembly may move a unit to another diagram.
        /// </summary>
        public SFCLadderModel Parent { get { return parent; } internal set { parent = value; } }
        public Types Type { get { return type; } }
        public bool IsStep { get { return type == Types.InitialStep || type == Types.Step; } }
        public int X { get { return x; } set { x = value; } }
        public int Y { get { return y; } set { y = value; } }
        /// <summary>步的软元件，或跳转的目标步</summary>
        public string Name
        {
            get { return name; }
            set { name = (value ?? string.Empty).Trim().ToUpperInvariant(); parent?.InvokeModify(); }
        }
        /// <summary>选择分支（只有步有）</summary>
        public IList<SFCOrBranchModel> Branches { get { return branches; } }
        /// <summary>选择汇合（只有步有）</summary>
        public IList<SFCOrMergeModel> Merges { get { return merges; } }
        /// <summary>上次检查的结果</summary>
        public Status CheckStatus { get { return checkstatus; } }
        /// <summary>上次检查的信息，正常时为空串</summary>
        public string Message { get { return message; } }
        #endregion

        #region 检查
        /// <summary>
        /// 设置检查结果；已有错误时不被警告覆盖
        /// </summary>
        public void SetCheck(Status status, string msg)
        {
            // Status order is NORMAL < WARNING < ERROR. A lower status is ignored, and an equal
            // one replaces the message. Call ClearCheck before rechecking, or an old error
            // survives.
            if (status < checkstatus) return;
            checkstatus = status;
            message = msg ?? string.Empty;
        }

        /// <summary>清除检查结果</summary>
        public void ClearCheck()
        {
            checkstatus = Status.NORMAL;
            message = string.Empty;
        }

        /// <summary>
        /// 检查单元本身：步和跳转目标必须是S软元件，分支和汇合的条件必须合法
        /// </summary>
        public virtual void Check()
        {
            if (type != Types.Transform)
            {
                // The name is validated with the first operand format of LD and then required to
                // be an S device. An empty name fails as well.
                var value = new ValueModel(null, LadderUnitModel.Formats[(int)LadderUnitModel.Types.LD].Formats[0]);
                string msg = value.Assert(name);
                if (msg == null && value.Base != ValueModel.Bases.S)
                    msg = string.Format("{0}不是状态软元件S", name);
                if (msg != null)
                    SetCheck(Status.ERROR, msg);
            }
            foreach (var branch in branches)
                if (branch.Expr.Error != null)
                    SetCheck(Status.ERROR, string.Format("分支条件错误：{0}", branch.Expr.Error.Message));
            foreach (var merge in merges)
                if (merge.Expr.Error != null)
                    SetCheck(Status.ERROR, string.Format("汇合条件错误：{0}", merge.Expr.Error.Message));
        }
        #endregion

        #region 保存/读取
        /// <summary>
        /// 格式：类型、X、Y、名称、各分支、各汇合，然后是子类的内容
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            // Load reads these fields in exactly this order, so any change here needs the same
            // change there.
            writer.Write((int)type);
            writer.Write(x);
            writer.Write(y);
            writer.Write(name);
            writer.Write(branches.Count);
            foreach (var branch in branches) branch.Save(writer);
            writer.Write(merges.Count);
            foreach (var merge in merges) merge.Save(writer);
            // Subclass data comes last, after the branch and merge lists.
            SaveContent(writer);
        }

        protected virtual void SaveContent(BinaryWriter writer) { }

        protected virtual void LoadContent(BinaryReader reader) { }

        /// <summary>
        /// 读取Save写入的单元，转移读成SFCTransformModel
        /// </summary>
        public static SFCUnitModel Load(SFCLadderModel parent, BinaryReader reader)
        {
            int t = reader.ReadInt32();
            // An unknown type stops the read before anything else is consumed.
            if (!Enum.IsDefined(typeof(Types), t))
                throw new InvalidDataException(string.Format("Unknown SFC unit type {0}", t));
            int x = reader.ReadInt32();
            int y = reader.ReadInt32();
            string name = reader.ReadString();
            // A transform starts with an empty condition and the name just read is dropped.
            // LoadContent supplies the condition.
            SFCUnitModel unit = (Types)t == Types.Transform
                ? new SFCTransformModel(parent, string.Empty)
                : new SFCUnitModel(parent, (Types)t, name);
            unit.x = x;
            unit.y = y;
            int count = reader.ReadInt32();
            // Branches and merges are parented to the new unit, not to the diagram.
            for (int i = 0; i < count; i++) unit.branches.Add(SFCOrBranchModel.Load(unit, reader));
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++) unit.merges.Add(SFCOrMergeModel.Load(unit, reader));
            unit.LoadContent(reader);
            return unit;
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0} {1} ({2}, {3})", type, name, x, y);
        }
    }
}
