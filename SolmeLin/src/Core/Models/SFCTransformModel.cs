using System.IO;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 转移：条件Expr成立时从上方的步转到下方的步
    /// </summary>
    public class SFCTransformModel : SFCUnitModel
    {
        private SFCExprModel expr;

        public SFCTransformModel(SFCLadderModel _parent, string _expr)
            : base(_parent, Types.Transform)
        {
            expr = new SFCExprModel(_expr);
        }

        /// <summary>转移条件</summary>
        public SFCExprModel Expr
        {
            get { return expr; }
            // Null becomes an empty condition. The owning diagram is told of the change when there
            // is one.
            set { expr = value ?? new SFCExprModel(string.Empty); Parent?.InvokeModify(); }
        }

        /// <summary>转移条件必须合法</summary>
        public override void Check()
        {
            // The base checks branches and merges first. A later error at the same level replaces
            // an earlier error's message.
            base.Check();
            if (expr.Error != null)
                SetCheck(Status.ERROR, string.Format("转移条件错误：{0}", expr.Error.Message));
        }

        protected override void SaveContent(BinaryWriter writer)
        {
            writer.Write(expr.Text);
        }

        protected override void LoadContent(BinaryReader reader)
        {
            // This replaces the empty condition that SFCUnitModel.Load constructed.
            expr = new SFCExprModel(reader.ReadString());
        }
    }
}
