/*
 * Plain settings record that links a KVS system input number to a target variable name and carries
 * an auto-adjust flag; none of its setters check the values they store.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSSystemDefaultRemap
    {
        /// <summary>
        /// KVS的系统输入编号
        /// </summary>
        private ushort syscode;

        public ushort SysCode
        {
            get { return syscode; }
            set { syscode = value; }
        }

        /// <summary>
        /// 绑定变量
        /// </summary>
        private string target;

        public string Target
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>
        /// 自动调整标志
        /// </summary>
        private bool autoadjust;

        public bool AutoAdjust
        {
            get { return autoadjust; }
            set { autoadjust = value; }
        }
    }
}
