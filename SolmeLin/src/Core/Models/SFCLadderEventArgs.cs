using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 顺控图修改的通知：移除、加入和移动的单元
    /// </summary>
    public class SFCLadderEventArgs : EventArgs
    {
        private IList<SFCUnitModel> oldunits;
        private IList<SFCUnitModel> newunits;
        private IList<SFCUnitModel> moveunits;

        public SFCLadderEventArgs(IEnumerable<SFCUnitModel> _oldunits, IEnumerable<SFCUnitModel> _newunits, IEnumerable<SFCUnitModel> _moveunits)
        {
            // Copies into arrays, so later changes to the source sequences do not show. A null
            // argument becomes an empty list, so handlers never see null. The lists are
            // fixed-size, so Add throws.
            oldunits = (_oldunits ?? Enumerable.Empty<SFCUnitModel>()).ToArray();
            newunits = (_newunits ?? Enumerable.Empty<SFCUnitModel>()).ToArray();
            moveunits = (_moveunits ?? Enumerable.Empty<SFCUnitModel>()).ToArray();
        }

        /// <summary>被移除的单元</summary>
        public IList<SFCUnitModel> OldUnits { get { return oldunits; } }
        /// <summary>新加入的单元</summary>
        public IList<SFCUnitModel> NewUnits { get { return newunits; } }
        /// <summary>被移动的单元（已在新位置）</summary>
        public IList<SFCUnitModel> MoveUnits { get { return moveunits; } }
    }
}
