using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 电子凸轮指令ECAM：跟随主轴（Target）输出从轴脉冲。通用凸轮按凸轮表（Items）走，
    /// 追剪（Static）和飞剪（Flying）按机械和剪切参数生成曲线。
    /// </summary>
    public class ECAMModel : LadderUnitModel
    {
        /// <summary>凸轮类型：通用（自定义凸轮表）、追剪、飞剪</summary>
        public enum CAMTypes { General, Static, Flying }
        public enum CAMDirections { Increment, Decrement }
        public enum CAMUnits { Milimeter, Pulse }

        /// <summary>
        /// Items starts empty and every ValueModel is created here; their setters are private, so
        /// none of them is ever null after construction.
        /// </summary>
        public ECAMModel(LadderNetworkModel _parent) : base(_parent, Types.ECAM)
        {
            // Default range of the slave displacement is 0 to 1000.
            YMin = 0;
            YMax = 1000;
            Items = new List<ECAMEntity>();
            // Clutch, DControl and SynLab are bit values; every other parameter takes V's default
            // type, DWord.
            Target = V("Target"); Clutch = V("Clutch", ValueModel.Types.Bit); DControl = V("DControl", ValueModel.Types.Bit);
            XPlsMm = V("XPlsMm"); YPlsMm = V("YPlsMm");
            XRoundPls = V("XRoundPls"); XRoundSize = V("XRoundSize"); YRoundPls = V("YRoundPls"); YRoundSize = V("YRoundSize");
            CutLength = V("CutLength"); XAc = V("XAc"); XSyn = V("XSyn"); XDc = V("XDc"); YAc = V("YAc"); YTotal = V("YTotal");
            KnifeDiameter = V("KnifeDiameter"); KnifeNumber = V("KnifeNumber"); AngleAc = V("AngleAc"); AngleSyn = V("AngleSyn");
            LabelType = V("LabelType"); ProtectLength = V("ProtectLength");
            XFixVelocity = V("XFixVelocity"); XFixMove = V("XFixMove"); XFixOffset = V("XFixOffset");
            XMeasureOffset = V("XMeasureOffset"); YNowOffset = V("YNowOffset"); YTargetOffset = V("YTargetOffset");
            PhaseID = V("PhaseID"); SystemReserved = V("SystemReserved"); SynLab = V("SynLab", ValueModel.Types.Bit);
            YScaleUp = V("YScaleUp"); YScaleDown = V("YScaleDown"); FollowPerformance = V("FollowPerformance");
        }

        /// <summary>
        /// Each parameter is a ValueModel owned by this instruction and named by name; the type is
        /// DWord unless given.
        /// </summary>
        private ValueModel V(string name, ValueModel.Types type = ValueModel.Types.DWord)
        {
            return new ValueModel(this, new ValueFormat(name, type));
        }

        #region 基本设置
        public CAMTypes CAMType { get; set; }
        public CAMUnits CAMUnit { get; set; }
        public CAMDirections Direction { get; set; }
        /// <summary>跟随的主轴地址</summary>
        public ValueModel Target { get; private set; }
        /// <summary>离合信号</summary>
        public ValueModel Clutch { get; private set; }
        /// <summary>是否只由DControl控制启停</summary>
        public bool IsDControl { get; set; }
        /// <summary>
        /// Start and stop are driven by this value only when IsDControl is true.
        /// </summary>
        public ValueModel DControl { get; private set; }
        /// <summary>从轴位移范围</summary>
        public double YMin { get; set; }
        public double YMax { get; set; }
        /// <summary>每毫米脉冲数</summary>
        public ValueModel XPlsMm { get; private set; }
        public ValueModel YPlsMm { get; private set; }
        /// <summary>通用凸轮的凸轮表</summary>
        public IList<ECAMEntity> Items { get; private set; }
        #endregion

        #region 机械和剪切参数（追剪、飞剪）
        public ValueModel XRoundPls { get; private set; }
        public ValueModel XRoundSize { get; private set; }
        public ValueModel YRoundPls { get; private set; }
        public ValueModel YRoundSize { get; private set; }
        public ValueModel CutLength { get; private set; }
        public ValueModel XAc { get; private set; }
        public ValueModel XSyn { get; private set; }
        public ValueModel XDc { get; private set; }
        public ValueModel YAc { get; private set; }
        public ValueModel YTotal { get; private set; }
        public ValueModel KnifeDiameter { get; private set; }
        public ValueModel KnifeNumber { get; private set; }
        public ValueModel AngleAc { get; private set; }
        public ValueModel AngleSyn { get; private set; }
        #endregion

        #region 定位、补偿、状态和跟随
        /// <summary>按色标位置剪切（否则按长度）</summary>
        public bool IsConstLabel { get; set; }
        public ValueModel LabelType { get; private set; }
        public ValueModel ProtectLength { get; private set; }
        public ValueModel XFixVelocity { get; private set; }
        public ValueModel XFixMove { get; private set; }
        public ValueModel XFixOffset { get; private set; }
        public ValueModel XMeasureOffset { get; private set; }
        public ValueModel YNowOffset { get; private set; }
        public ValueModel YTargetOffset { get; private set; }
        public ValueModel PhaseID { get; private set; }
        public ValueModel SystemReserved { get; private set; }
        /// <summary>同步区标志</summary>
        public ValueModel SynLab { get; private set; }
        public ValueModel YScaleUp { get; private set; }
        public ValueModel YScaleDown { get; private set; }
        public ValueModel FollowPerformance { get; private set; }
        #endregion
    }
}
