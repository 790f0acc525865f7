namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 脉冲表中的一段：频率、脉冲数、段末等待的事件、跳转条件、跳转到的段、是否结束
    /// </summary>
    public class TBLElement
    {
        /// <summary>段末等待的事件</summary>
        public enum WaitEvents { None, PulseEnd, Time, Signal }

        public TBLElement(int _id)
        {
            ID = _id;
            // The text fields start empty rather than null.
            Freq = Number = Cond = string.Empty;
            // -1 means no jump. Jump_S shows any negative value as blank.
            Jump = -1;
        }

        /// <summary>段号</summary>
        public int ID { get; private set; }
        /// <summary>频率（常数或寄存器）</summary>
        public string Freq { get; set; }
        /// <summary>脉冲数（常数或寄存器）</summary>
        public string Number { get; set; }
        /// <summary>
        /// This defaults to None, the first enum member.
        /// </summary>
        public WaitEvents WaitEvent { get; set; }
        /// <summary>跳转条件（位软元件），为空不跳转</summary>
        public string Cond { get; set; }
        /// <summary>条件成立时跳转到的段，-1为顺序执行</summary>
        public int Jump { get; set; }
        /// <summary>本段后结束</summary>
        public bool IsEnd { get; set; }

        /// <summary>
        /// The _S properties are display strings. Freq_S, Number_S and Cond_S return the raw text
        /// unchanged.
        /// </summary>
        public string Freq_S { get { return Freq; } }
        public string Number_S { get { return Number; } }
        public string WaitEvent_S { get { return WaitEvent.ToString(); } }
        public string Cond_S { get { return Cond; } }
        public string Jump_S { get { return Jump < 0 ? string.Empty : Jump.ToString(); } }
        public string End_S { get { return IsEnd ? "Yes" : "No"; } }
    }
}
