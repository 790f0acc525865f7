namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 回原点指令ZRNR：原点信号，以及可选的正、负限位和Z相信号，各有输入口和极性
    /// </summary>
    public class ZRNRModel : LadderUnitModel
    {
        /// <summary>信号极性</summary>
        public enum Poles { AlwaysOpen, AlwaysClose }

        public ZRNRModel(LadderNetworkModel _parent) : base(_parent, Types.ZRNR)
        {
            // Signal names start empty, never null. The Used flags keep their default false, so a
            // new unit uses only the origin signal.
            OriginSignal = PosLimSignal = NegLimSignal = ZDirSignal = string.Empty;
        }

        public string OriginSignal { get; set; }
        public Poles OriginPole { get; set; }
        public bool PosLimUsed { get; set; }
        public string PosLimSignal { get; set; }
        public Poles PosLimPole { get; set; }
        public bool NegLimUsed { get; set; }
        public string NegLimSignal { get; set; }
        public Poles NegLimPole { get; set; }
        public bool ZDirUsed { get; set; }
        public string ZDirSignal { get; set; }
        public Poles ZDirPole { get; set; }
    }
}
