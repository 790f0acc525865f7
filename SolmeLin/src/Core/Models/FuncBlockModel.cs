using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using SolmeLin.Shell.Windows;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 函数块：一段C代码，其中顶层定义的每个函数可以在梯形图中调用
    /// </summary>
    public class FuncBlockModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>函数头：返回类型、函数名、参数表，如“int add(int a, int b)”</summary>
        private static readonly Regex Regex_Header = new Regex(
            @"^\s*((?:[A-Za-z_]\w*[\s\*]+)+?)\**\s*([A-Za-z_]\w*)\s*\(([^()]*)\)\s*$", RegexOptions.Compiled);

        #region 成员变量
        private bool isdisposed;
        private ProjectModel parent;
        private string name;
        private string code;
        private bool islibrary;
        private string path;
        private object qtvitem;
        private List<FuncModel> funcs;
        private object view; // 视图类型不出现在字段上，无WPF时也能加载本类
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="_parent">所属工程</param>
        /// <param name="_name">名称</param>
        /// <param name="_code">C代码，括号、注释或字符串不完整时抛出FormatException</param>
        /// <param name="_islibrary">是否库函数块</param>
        public FuncBlockModel(ProjectModel _parent, string _name, string _code, bool _islibrary)
        {
            parent = _parent;
            name = _name ?? string.Empty;
            islibrary = _islibrary;
            funcs = new List<FuncModel>();
            code = _code ?? string.Empty;
            funcs = Analyze(code);
        }

        /// <summary>
        /// 从数据流中读取
        /// </summary>
        public FuncBlockModel(ProjectModel _parent, BinaryReader reader)
            : this(_parent, string.Empty, string.Empty, false)
        {
            // Replaces the empty name and code set by the chained constructor.
            Load(reader);
        }

        public bool IsDisposed { get { return isdisposed; } }

        public void Dispose()
        {
            // Later calls do nothing.
            if (isdisposed) return;
            isdisposed = true;
            funcs.Clear();
            parent = null;
            qtvitem = null;
        }

        /// <summary>
        /// Starts with an empty handler, so raising never needs a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void InvokePropertyChanged(string propertyname)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        #region 属性
        public ProjectModel Parent { get { return parent; } }
        public string Name
        {
            get { return name; }
            // Compares before the null fallback, so setting null on an empty name still marks the
            // project modified.
            set { if (name == value) return; name = value ?? string.Empty; parent?.InvokeModify(this); InvokePropertyChanged("Name"); }
        }
        /// <summary>代码，设置时重新分析其中的函数</summary>
        public string Code
        {
            get { return code; }
            set
            {
                if (code == value) return;
                // Analyze runs first, so a FormatException leaves both Code and Funcs unchanged.
                funcs = Analyze(value ?? string.Empty);
                code = value ?? string.Empty;
                parent?.InvokeModify(this);
                InvokePropertyChanged("Code");
                InvokePropertyChanged("Funcs");
            }
        }
        public bool IsLibrary { get { return islibrary; } }
        /// <summary>在工程树中的路径（以“.”分隔），为空表示放在函数块文件夹下</summary>
        public string Path { get { return path; } set { path = value; parent?.InvokeModify(this); } }
        /// <summary>工程树中对应的结点</summary>
        public object QTVItem { get { return qtvitem; } set { qtvitem = value; } }
        /// <summary>代码中定义的函数</summary>
        public IEnumerable<FuncModel> Funcs { get { return funcs; } }
        /// <summary>打开的编辑页，未打开时为空</summary>
        public FuncBlockViewModel View { get { return (FuncBlockViewModel)view; } set { view = value; } }
        #endregion

        #region 代码分析
        /// <summary>
        /// 找出代码顶层（花括号之外）的函数定义。注释和字符串被跳过。
        /// </summary>
        public static List<FuncModel> Analyze(string code)
        {
            var result = new List<FuncModel>();
            // 去掉注释和字符串内容（保持长度不变），以便计数括号
            var sb = new StringBuilder(code);
            // Blanked characters become spaces of the same count, so indexes found later point
            // into the original code.
            for (int i = 0; i < sb.Length; i++)
            {
                // '#' counts only when just whitespace precedes it on its line, checked on the
                // original code. The newline itself is kept.
                if ((sb[i] == '/' && i + 1 < sb.Length && sb[i + 1] == '/')
                    || (sb[i] == '#' && _IsLineStart(code, i)))
                {
                    // 行注释和预处理行
                    while (i < sb.Length && sb[i] != '\n') sb[i++] = ' ';
                }
                else if (sb[i] == '/' && i + 1 < sb.Length && sb[i + 1] == '*')
                {
                    int end = code.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    if (end < 0) throw new FormatException("Unclosed comment.");
                    for (; i < end + 2; i++) sb[i] = ' ';
                    i--;
                }
                else if (sb[i] == '"' || sb[i] == '\'')
                {
                    char quote = sb[i];
                    // The quotes stay; only their content is blanked.
                    for (i++; i < sb.Length && sb[i] != quote; i++)
                    {
                        if (sb[i] == '\n') throw new FormatException("Unclosed string.");
                        // A backslash blanks itself and the next character, so an escaped quote
                        // does not end the string.
                        if (sb[i] == '\\' && i + 1 < sb.Length) sb[i++] = ' ';
                        sb[i] = ' ';
                    }
                    // Reaching the end of the code before the closing quote is also an error.
                    if (i >= sb.Length) throw new FormatException("Unclosed string.");
                }
            }
            string text = sb.ToString();
            int depth = 0;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '{')
                {
                    // Only a brace opened at depth 0 starts a function body. Its header is the
                    // text since the last top-level ';' or '}'.
                    if (depth++ == 0)
                    {
                        // For example, "int x; int add(int a) {" gives the header " int add(int a)
                        // ".
                        var func = _ParseHeader(text, start, i);
                        // Braces whose header has no parameter list, such as a struct, add
                        // nothing.
                        if (func != null) result.Add(func);
                    }
                }
                else if (c == '}')
                {
                    if (--depth < 0) throw new FormatException("Unmatched '}'.");
                    // Only closing a top-level block moves the header start.
                    if (depth == 0) start = i + 1;
                }
                else if (c == ';' && depth == 0)
                {
                    start = i + 1;
                }
            }
            // Any block still open at the end is an error.
            if (depth != 0) throw new FormatException("Unmatched '{'.");
            return result;
        }

        /// <summary>第i个字符之前，本行只有空白</summary>
        private static bool _IsLineStart(string code, int i)
        {
            // Walks back to the previous newline or the start of the code.
            for (int j = i - 1; j >= 0 && code[j] != '\n'; j--)
                if (!char.IsWhiteSpace(code[j])) return false;
            return true;
        }

        private static FuncModel _ParseHeader(string text, int start, int end)
        {
            string header = text.Substring(start, end - start);
            Match match = Regex_Header.Match(header);
            if (!match.Success) return null;
            var func = new FuncModel();
            // Runs of whitespace collapse, so "unsigned   int *" becomes "unsigned int *".
            func.ReturnType = Regex.Replace(match.Groups[1].Value.Trim(), @"\s+", " ");
            func.Name = match.Groups[2].Value;
            // The pattern is anchored and its leading \s* absorbs indentation, so this is the
            // header's first non-space character.
            func.Offset = start + match.Index + (header.Length - header.TrimStart().Length);
            string arglist = match.Groups[3].Value.Trim();
            // An empty list or "void" gives zero arguments.
            string[] args = arglist.Length == 0 || arglist == "void" ? new string[0] : arglist.Split(',');
            func.ArgCount = args.Length;
            for (int i = 0; i < args.Length; i++)
            {
                // The last identifier is the name, optionally followed by [n]. Everything before
                // it is the type.
                Match am = Regex.Match(args[i].Trim(), @"^(.*?)([A-Za-z_]\w*)\s*(\[\s*\d*\s*\])?$", RegexOptions.Singleline);
                // A lone word such as "int" has an empty type part, so the whole text becomes the
                // type and the name stays empty.
                if (am.Success && am.Groups[1].Value.Trim().Length > 0)
                {
                    // The array suffix moves to the type: "char buf[8]" gives type "char[8]" and
                    // name "buf".
                    func.SetArgType(i, Regex.Replace(am.Groups[1].Value.Trim(), @"\s+", " ") + am.Groups[3].Value);
                    func.SetArgName(i, am.Groups[2].Value);
                }
                else
                    func.SetArgType(i, args[i].Trim());
            }
            return func;
        }
        #endregion

        #region 保存/读取
        public void Save(BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(code);
            // A flag precedes the path, so null and empty paths stay distinct.
            writer.Write(path != null);
            if (path != null) writer.Write(path);
        }

        public void Load(BinaryReader reader)
        {
            name = reader.ReadString();
            string _code = reader.ReadString();
            path = reader.ReadBoolean() ? reader.ReadString() : null;
            // Code is checked before it is stored. Name and path are already replaced if this
            // throws, and nothing is notified.
            funcs = Analyze(_code);
            code = _code;
        }
        #endregion
    }
}
