/*
 * Wraps one function block definition that the conversion pulls in. The constructor appends the
 * function's text to the parent's shared PreCode buffer after a newline and records the offset and
 * length that text occupies there. It then parses the text's header into a FuncModel, which Func
 * ladder units are later parsed against.
 */
using SolmeLin.Utility.Files.FP;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolmeLin.Core.Models.Converts.FP
{
    public class FPConvertFunc
    {
        private FPConvertFuncBlock parent;
        private FPFuncBlock core;
        private FuncModel model;

        private int start, count;

        public FPConvertFunc(FPConvertFuncBlock _parent, FPFuncBlock _core)
        {
            parent = _parent;
            core = _core;

            parent.PreCode.Append('\n');

            // Start is taken after the separating newline, so Start and Count span exactly the
            // function text inside PreCode.
            start = parent.PreCode.Length;
            count = Code.Length;

            parent.PreCode.Append(Code);

            GenModel();
        }

        public FPConvertFuncBlock Parent => parent;

        public FPFuncBlock Core => core;
        public FuncModel Model => model;

        public string Name => core.Name;
        public string Code => core.Text;

        public int Start => start;
        public int Count => count;

        /// <summary>
        /// Group 1 is the leading token before whitespace, group 3 the name up to the opening
        /// parenthesis, and group 4 the argument list between the parentheses.
        /// </summary>
        private static readonly Regex Regex_Header = new Regex(@"([^\s]*)(\s*)([^(]*)\(([^)]*)\)", RegexOptions.Compiled);
        protected void GenModel()
        {
            Match match = Regex_Header.Match(Code);
            // When the header does not match, model stays null.
            if (match.Success)
            {
                string ret = match.Groups[1].Value.Trim();
                string name = match.Groups[3].Value.Trim();
                string[] args = match.Groups[4].Value.Trim().Split(',');

                model = new FuncModel();
                // An empty argument list still splits into one empty piece, so ArgCount is 1 for
                // it.
                model.ArgCount = args.Length;
                for (int i = 0; i < args.Length; i++)
                {
                    string arg = args[i];
                    int k = arg.IndexOf(' ');
                    // An argument with no space gets neither a type nor a name.
                    if (k >= 0)
                    {
                        model.SetArgType(i, arg.Substring(0, k).Trim());
                        model.SetArgName(i, arg.Substring(k).Trim());
                    }
                }
            }
        }
    }
}
