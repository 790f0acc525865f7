/*
 * Ties a module to a start unit, an end unit, an argument string and one KVSCreateValue, keeping
 * that value's RelativeContext pointing back at the hold using it.
 */
using KVSOrigin = SolmeLin.Utility.Files.KVS.KVSUnit;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSConvertModuleHold
    {
        protected KVSConvertModule parent;
        protected KVSOrigin startunit;
        protected KVSOrigin endunit;
        protected string arguments;
        protected KVSCreateValue usedvalue;

        public KVSConvertModuleHold(KVSConvertModule _parent)
        {
            parent = _parent;
        }
        public KVSConvertModule Parent { get { return parent; } }
        public KVSOrigin StartUnit { get { return startunit; } set { startunit = value; } }
        public KVSOrigin EndUnit { get { return endunit; } set { endunit = value; } }
        public string Arguments { get { return arguments; } set { arguments = value; } }
        public KVSCreateValue UsedValue
        {
            get { return usedvalue; }
            // Assigning the current value returns at once. Otherwise usedvalue is nulled, the old
            // value's RelativeContext is cleared, and the new value's RelativeContext is pointed
            // at this hold, each step only when it changes something.
            set
            {
                if (usedvalue == value)
                {
                    return;
                }

                var tmpv = usedvalue;
                usedvalue = null;
                if (tmpv != null)
                {
                    if (tmpv.RelativeContext != null)
                    {
                        tmpv.RelativeContext = null;
                    }
                }

                usedvalue = value;
                if (usedvalue != null)
                {
                    if (usedvalue.RelativeContext != this)
                    {
                        usedvalue.RelativeContext = this;
                    }
                }
            }
        }
    }
}
