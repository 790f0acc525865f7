/*
 * Wraps a KVS argument together with an element count, which starts at 1 and can be changed
 * afterward.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSScriptArg
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_core"></param>
        public KVSScriptArg(Utility.Files.KVS.KVSArg _core)
        {
            core = _core;
            // A new argument counts as a single element until Number is set.
            number = 1;
        }

        /// <summary>
        /// 对应的KVS参数
        /// </summary>
        private Utility.Files.KVS.KVSArg core;

        public Utility.Files.KVS.KVSArg Core
        {
            get { return core; }
        }

        /// <summary>
        /// 元素数量
        /// </summary>
        private int number;

        public int Number
        {
            get { return number; }
            set { number = value; }
        }
    }
}
