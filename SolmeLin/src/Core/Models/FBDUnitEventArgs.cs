using System;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD元件的加入、移除或修改
    /// </summary>
    public class FBDUnitEventArgs : EventArgs
    {
        /// <summary>
        /// InvokePost only ever raises Change. Add and Remove are left to other senders.
        /// </summary>
        public enum Types
        {
            Add,
            Remove,
            /// <summary>引脚或大小改变</summary>
            Change
        }

        private FBDUnitModel unit;
        private Types type;

        public FBDUnitEventArgs(FBDUnitModel _unit, Types _type)
        {
            unit = _unit;
            type = _type;
        }

        public FBDUnitModel Unit { get { return unit; } }
        public Types Type { get { return type; } }
    }
}
