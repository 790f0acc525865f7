/*
 * Pairs a source XDFuncBlock with its owning project and a target FuncBlockModel. It has no
 * conversion logic, and Target stays null until it is set.
 */
using SolmeLin.Utility.Files.XD;

namespace SolmeLin.Core.Models.Converts.XD
{
    public class XDConvertFuncBlock
    {
        private XDConvertProject parent;
        private XDFuncBlock origin;
        private FuncBlockModel target;

        public XDConvertFuncBlock(XDConvertProject _parent, XDFuncBlock _origin)
        {
            parent = _parent;
            origin = _origin;
        }

        // 所属的项目
        public XDConvertProject Parent { get { return parent; } }

        // 源功能块
        public XDFuncBlock Origin { get { return origin; } }

        // 目标功能块
        public FuncBlockModel Target { get { return target; } set { target = value; } }
    }
}
