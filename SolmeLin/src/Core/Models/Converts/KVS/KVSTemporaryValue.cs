/*
 * Holds at most one KVSCreateValue and keeps that value's RelativeContext pointing back here, so
 * the link stays consistent from either side.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSTemporaryValue
    {
        /// <summary>
        /// 使用的变量
        /// </summary>
        private KVSCreateValue usedvalue;

        public KVSCreateValue UsedValue
        {
            get { return usedvalue; }
            set
            {
                if (usedvalue == value)
                    return;
                KVSCreateValue _oldvalue = usedvalue;
                // Cleared first, so that when the released value clears its context it sees no
                // link here and does not call back again.
                usedvalue = null;
                if (_oldvalue != null)
                {
                    if (_oldvalue.RelativeContext != null)
                        _oldvalue.RelativeContext = null;
                }
                usedvalue = value;
                if (usedvalue != null)
                {
                    if (usedvalue.RelativeContext != this)
                        usedvalue.RelativeContext = this;
                }
            }
        }
    }
}
