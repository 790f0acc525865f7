/*
 * One entry of a value remap range: ties a KVS origin value to an offset in the range's Sam area,
 * with count, mode and flags, and raises change notices for binding. Parent supplies SamBase and
 * the offset formatting and parsing, so it must be set before EditingTarget or Target are used.
 * EditingTarget parses typed text into TargetOffset and sets HasTarget. Target shows an
 * auto-adjust label, the edit text or an invalid label, by the flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSValueRemap : INotifyPropertyChanged
    {
        #region DataSource
        private KVSValueRemapRange parent;
        public KVSValueRemapRange Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                IvProp("Parent");
            }
        }
        private int id;
        public int ID
        {
            get { return id; }
            set
            {
                id = value;
                IvProp("ID");
            }
        }
        private KVSValue origin;
        public KVSValue Origin
        {
            get { return origin; }
            set
            {
                origin = value;
                IvProp("Origin");
            }
        }
        /// <summary>
        /// Set without a change notice, unlike the other properties; starts at 0.
        /// </summary>
        private int marginback;
        public int MarginBack
        {
            get { return marginback; }   // 数值紧接
            set { marginback = value; }
        }
        private int number;
        public int Number
        {
            get { return number; }
            set
            {
                number = value;
                IvProp("Number");
            }
        }
        /// <summary>
        /// Every entry returns the one static list, so the mode picker offers the same four
        /// instances each entry starts from.
        /// </summary>
        public IList<KVSValueRemapMode> Modes
        {
            get { return KVSValueRemapMode.List; }
        }
        private KVSValueRemapMode mode;
        public KVSValueRemapMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                IvProp("Mode");
            }
        }
        /// <summary>
        /// Requires Origin to be set; its offset is cast to int.
        /// </summary>
        public int OriginOffset
        {
            get { return (int)origin.Offset; }
        }
        private int targetoffset;
        public int TargetOffset
        {
            get { return targetoffset; }
            set
            {
                targetoffset = value;
                IvProp("TargetOffset");
                // EditingTarget and Target are derived from the offset, so their notices are
                // raised as well.
                IvProp("EditingTarget");
                IvProp("Target");
            }
        }
        public string EditingTarget
        {
            // E.g. base Y with offset 10 reads as Y012, using the range's octal form.
            get { return string.Format("{0}{1}", parent.SamBase, parent.SamOffsetToString(targetoffset)); }
            set
            {
                if (value == null) return;
                // 查找第一个数字对应位
                int _x;
                int _i = 0;
                while (_i < value.Length && !Char.IsDigit(value[_i])) _i++;
                if (_i >= value.Length) return;
                if (_i > 0 && !parent.SamBase.Equals(value.Substring(0, _i)))
                    return;
                if (!parent.SamTryParseOffset(value.Substring(_i, value.Length - _i), out _x))
                    return;
                HasTarget = true;
                TargetOffset = _x;
            }
        }
        public string Target
        {
            // AutoAdjust is checked before HasTarget, so it hides any set target.
            get { return AutoAdjust ? "自动调整" : (HasTarget ? EditingTarget : "无效"); }
            set { EditingTarget = value; }
        }
        public string Comment
        {
            get { return origin.Comment; }
        }
        private bool hastarget;
        public bool HasTarget
        {
            get { return hastarget; }
            set
            {
                hastarget = value;
                IvProp("HasTarget");
                IvProp("EditingTarget");
                IvProp("Target");
            }
        }
        private bool hasvarnumber;
        public bool HasVarNumber
        {
            get { return hasvarnumber; }
            set
            {
                hasvarnumber = value;
                IvProp("HasVarNumber");
            }
        }
        private bool autoadjust;
        public bool AutoAdjust
        {
            get { return autoadjust; }
            set
            {
                autoadjust = value;
                IvProp("AutoAdjust");
            }
        }
        #endregion

        #region ConstructorAndDeconstructor
        /// <summary>
        /// ID is the parent's current item count, the index the entry gets if appended next; the
        /// constructor does not add itself to Items. Mode starts as the shared AlignFront instance,
        /// with HasTarget false.
        /// </summary>
        public KVSValueRemap(KVSValueRemapRange _parent, KVSValue _origin)
        {
            parent = _parent;
            id = parent.Items.Count();
            origin = _origin;
            marginback = 0;
            number = 1;
            mode = Modes.FirstOrDefault(_mode => _mode.Kind == Enum_KVSValueRemapMode.AlignFront);
            targetoffset = 0;
        }
        /// <summary>
        /// Copies Number, Mode and TargetOffset under the given range; the new ID comes from that
        /// range's count, and HasTarget, HasVarNumber, AutoAdjust and MarginBack go back to their
        /// defaults.
        /// </summary>
        public KVSValueRemap Clone(KVSValueRemapRange _parent)
        {
            return new KVSValueRemap(_parent, origin)
            {
                Number = Number,
                Mode = Mode,
                TargetOffset = TargetOffset
            };
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void IvProp(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
