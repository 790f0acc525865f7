/*
 * Overrides a KVSUnitRemap for one suffix code. When the low three bits of a source instruction's
 * row equal Code, KVSUnitRemap clones this entry's template unit instead of its own and prefers
 * this entry's transit names. The Target and flag properties forward to that template.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSUnitSuffixRemap
    {
        /// <summary>
        /// 后缀
        /// </summary>
        private byte code;

        public byte Code
        {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// 指令
        /// </summary>
        private KVSConvertUnit target = new KVSConvertUnit();

        public KVSConvertUnit TargetUnit
        {
            // The template is exposed directly, so changes made to it affect every later
            // conversion that picks this suffix.
            get { return target; }
        }

        /// <summary>
        /// 指令类型
        /// </summary>
        public LadderUnitModel.Types Target
        {
            get { return target.InstType; }
            set { target.InstType = value; }
        }

        /// <summary>
        /// 指令是否为上升沿脉冲
        /// </summary>
        public bool IsPulselize
        {
            get { return target.IsPulselize; }
            set { target.IsPulselize = value; }
        }

        /// <summary>
        /// 指令是否为下降沿脉冲
        /// </summary>
        public bool IsInvert
        {
            get { return target.IsInvert; }
            set { target.IsInvert = value; }
        }

        /// <summary>
        /// 指令是否为无符号
        /// </summary>
        public bool IsUnsigned
        {
            get { return target.IsUnsigned; }
            set { target.IsUnsigned = value; }
        }

        /// <summary>
        /// 旧代码转新代码前的中转变量名
        /// </summary>
        private string tempin;

        public string TempIn
        {
            // A null TempIn or TempOut here falls back to the remap's own name, then to "LW_T".
            get { return tempin; }
            set { tempin = value; }
        }

        /// <summary>
        /// 旧代码转新代码后的中转变量名
        /// </summary>
        private string tempout;

        public string TempOut
        {
            get { return tempout; }
            set { tempout = value; }
        }
    }
}
