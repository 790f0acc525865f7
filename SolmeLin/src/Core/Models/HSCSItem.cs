namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 高速计数比较表的一项：目标值和到达时调用的子程序
    /// </summary>
    public class HSCSItem
    {
        /// <summary>
        /// ID is fixed at construction. CallName starts empty rather than null.
        /// </summary>
        public HSCSItem(int _id)
        {
            ID = _id;
            CallName = string.Empty;
        }

        public int ID { get; private set; }
        public long Target { get; set; }
        public string CallName { get; set; }

        public string S_Target { get { return Target.ToString(); } }
        public string S_CallName { get { return CallName; } }
    }
}
