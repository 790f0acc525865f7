namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD元件的一个引脚：填写的软元件或常数，或者连线
    /// </summary>
    public class FBDValueModel : IFBDValueModel
    {
        private FBDUnitModel parent;
        private FBDValueFormat format;
        private string text;
        private string error;
        private bool isrouteoccupied;
        private ValueModel vm;

        public FBDValueModel(FBDUnitModel _parent, FBDValueFormat _format)
        {
            parent = _parent;
            format = _format;
            text = string.Empty;
            ValueFormat vf = VF;
            // Built once from the format. Pins without an operand keep vm null and accept any
            // text.
            vm = vf != null ? new ValueModel(null, vf) : null;
        }

        #region 属性
        public FBDUnitModel Parent { get { return parent; } }
        IFBDUnitModel IFBDValueModel.Parent { get { return parent; } }
        public int ID { get { return format.ID; } }
        /// <summary>所在的列（元件内）：左侧引脚为0，右侧为最后一列</summary>
        public int X { get { return format.IsLeft ? 0 : parent.Width - 1; } }
        /// <summary>所在的行（元件内）</summary>
        public int Y { get { return format.Row; } }
        public FBDValueFormat Format { get { return format; } }
        IFBDValueFormat IFBDValueModel.Format { get { return format; } }
        /// <summary>对应梯形图指令操作数的格式，没有时为空</summary>
        public ValueFormat VF
        {
            // Looks up the format by the parent type's PT, then by PTID. Both must be in range.
            get { return format.ToPT ? LadderUnitModel.Formats[(int)format.Parent.PT].Formats[format.PTID] : null; }
        }
        IValueFormat IFBDValueModel.VF { get { return VF; } }
        /// <summary>按VF解析的操作数，没有VF时为空</summary>
        public ValueModel VM { get { return vm; } }
        /// <summary>
        /// 软元件或常数。有VF时按它校验：合法时写成规范文本，不合法时保留原文并记在Error中
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                // Null becomes empty and text is trimmed. Empty text is never validated, so it
                // carries no error.
                string t = (value ?? string.Empty).Trim();
                error = null;
                if (vm != null && t.Length > 0)
                {
                    error = vm.Assert(t);
                    // A valid value is replaced by vm's canonical text. An invalid one keeps the
                    // trimmed input.
                    if (error == null) t = vm.Text;
                }
                text = t;
                // Notifies on every set, even when the text is unchanged.
                parent?.InvokePost();
            }
        }
        /// <summary>Text的错误，合法时为空</summary>
        public string Error { get { return error; } }
        /// <summary>是否已经连线</summary>
        public bool IsRouteOccupied
        {
            get { return isrouteoccupied; }
            // Setting true on a pin that cannot route stores false, yet still notifies.
            set { isrouteoccupied = value && format.CanRoute; parent?.InvokePost(); }
        }
        #endregion

        /// <summary>
        /// 读取时设置内容，不发出修改通知
        /// </summary>
        internal void Load(string _text, bool _isrouteoccupied)
        {
            text = (_text ?? string.Empty).Trim();
            // Error is recomputed, but the text stays as saved rather than canonical, and nothing
            // is notified.
            error = vm != null && text.Length > 0 ? vm.Assert(text) : null;
            isrouteoccupied = _isrouteoccupied && format.CanRoute;
        }

        public override string ToString()
        {
            return string.Format("{0}={1}", format.Name, text);
        }
    }
}
