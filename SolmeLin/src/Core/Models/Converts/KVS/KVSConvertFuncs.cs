/*
 * Describes helper functions generated during conversion: KVSConvertFunc holds a name, source text
 * and an ordered argument list, and raises PropertyChanged when Name, Text or a subclass field
 * changes. Subclasses fix TaskType. The script variants carry the ladder line they came from,
 * KVSConvertUnitFunc carries a unit code, a flag and a Next link, and KVSConvertCustomFunc takes
 * its type in the constructor. Creator classes build a KVSConvertUnitFunc from a level and a flag;
 * the base creator returns null, and the two BLD creators emit the text of a bit-test function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.ComponentModel;

using KVSOrigin = SolmeLin.Utility.Files.KVS.KVSUnit;
using Origin = SolmeLin.Utility.Files.KVS.KVSLadderLine;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public abstract class KVSConvertFunc : INotifyPropertyChanged
    {
        protected string name;
        protected string text;
        protected List<KVSConvertFuncArg> args;

        public KVSConvertFunc(string _name)
        {
            name = _name;
            args = new List<KVSConvertFuncArg>();
        }
        public string Name { get { return name; } set { name = value; IvProp("Name"); } }
        public string Text { get { return text; } set { text = value; IvProp("Text"); } }
        public IList<KVSConvertFuncArg> Args { get { return args; } }
        public abstract Enum_KVSConvertFunc_TaskType TaskType { get; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raising is skipped when no handler is attached; callers pass the property's own name, as
        /// the Text setter passes "Text".
        /// </summary>
        protected void IvProp(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// One parameter of a generated function: Format is the value format the argument takes, Type
    /// the type name written in the text, and Name the parameter name.
    /// </summary>
    public class KVSConvertFuncArg
    {
        protected KVSConvertFunc parent;
        protected int id;
        protected ValueFormat format;
        protected string name;
        protected string type;

        public KVSConvertFuncArg(KVSConvertFunc _parent, ValueFormat _format, string _type, string _name)
        {
            parent = _parent;
            format = _format;
            type = _type;
            name = _name;
            // ID is the parent's argument count at construction, so it matches the argument's
            // index only when the argument is added to parent.Args right after being built, as the
            // creators below do. Two arguments built before either is added would share an ID.
            id = parent.Args.Count();
        }

        /// <summary>
        /// Parent and ID can be reassigned independently; changing Parent leaves ID as it was.
        /// </summary>
        public KVSConvertFunc Parent { get { return parent; } set { parent = value; } }
        public int ID { get { return id; } set { id = value; } }
        public ValueFormat Format { get { return format; }}
        public string Name { get { return name; } }
        public string Type { get { return type; } }
    }

    public abstract class KVSConvertScriptFunc : KVSConvertFunc
    {
        protected Origin line;

        public KVSConvertScriptFunc(string _name) : base(_name)
        {
        }

        /// <summary>
        /// Setting Line raises PropertyChanged with "Line".
        /// </summary>
        public Origin Line
        {
            get { return line; }
            set { line = value; IvProp("Line"); }
        }
    }

    public class KVSConvertLineScriptFunc : KVSConvertScriptFunc
    {
        public KVSConvertLineScriptFunc(string _name) : base(_name)
        {
        }

        public override Enum_KVSConvertFunc_TaskType TaskType
        {
            get { return Enum_KVSConvertFunc_TaskType.LineScript; }
        }
    }

    public class KVSConvertRectScriptFunc : KVSConvertScriptFunc
    {
        public KVSConvertRectScriptFunc(string _name) : base(_name)
        {
        }

        public override Enum_KVSConvertFunc_TaskType TaskType
        {
            get { return Enum_KVSConvertFunc_TaskType.RectScript; }
        }
    }

    public class KVSConvertUnitFunc : KVSConvertFunc
    {
        protected ushort unitcode;
        protected uint unitflag;

        /// <summary>
        /// Links to a further unit function, forming a chain; the setter raises no notification.
        /// </summary>
        protected KVSConvertUnitFunc next;

        public override Enum_KVSConvertFunc_TaskType TaskType
        {
            get { return Enum_KVSConvertFunc_TaskType.Unit; }
        }

        public KVSConvertUnitFunc(string _name) : base(_name)
        {
        }
        public ushort UnitCode { get { return unitcode; } set { unitcode = value; IvProp("UnitCode"); } }
        public uint UnitFlag { get { return unitflag; } set { unitflag = value; IvProp("UnitFlag"); } }
        public KVSConvertUnitFunc Next { get { return next; } set { next = value; } }
    }

    public class KVSConvertCustomFunc : KVSConvertFunc
    {
        protected Enum_KVSConvertFunc_TaskType tasktype;

        /// <summary>
        /// TaskType is fixed at construction and has no setter.
        /// </summary>
        public KVSConvertCustomFunc(string _name, Enum_KVSConvertFunc_TaskType _tasktype) : base(_name)
        {
            tasktype = _tasktype;
        }

        public override Enum_KVSConvertFunc_TaskType TaskType
        {
            get { return tasktype; }
        }
    }

    public class KVSConvertFuncCreator
    {
        /// <summary>
        /// The base creator produces nothing for any level and flag, and ToUnitFuncUnique likewise
        /// returns null for any unit.
        /// </summary>
        public virtual KVSConvertUnitFunc ToUnitFunc(ushort level, uint flag)
        {
            return null;
        }

        public virtual KVSConvertUnitFunc ToUnitFuncUnique(KVSOrigin unit)
        {
            return null;
        }
    }

    public class KVSBLDFuncCreator : KVSConvertFuncCreator
    {
        /// <summary>
        /// Shared formats for the generated W and P arguments: WORD for P and for W below level 1,
        /// DWORD for W at level 1.
        /// </summary>
        protected static readonly ValueFormat WORD = new ValueFormat("W", ValueModel.Types.WORD, true, true, 0, new ValueRegex[0]);
        protected static readonly ValueFormat DWORD = new ValueFormat("D", ValueModel.Types.DWORD, true, true, 0, new ValueRegex[0]);

        public override KVSConvertUnitFunc ToUnitFunc(ushort level, uint flag)
        {
            KVSConvertUnitFunc func = null;
            StringBuilder tmptext = new StringBuilder();

            // Level 1 with flag 5 gives "BLDD_5"; any other level with flag 5 gives "BLDW_5".
            string tmpname = string.Format("{0}_{1}", level == 1 ? "BLDD" : "BLDW", flag);
            if (flag == 0)
            {
                // With flag 0, the function takes only P and tests bit P[0] of the flag literal
                // written into the text, so the body reads (0U>>P[0])&1.
                tmptext.Append(string.Format("int {0}(WORD P) \n{{\n", tmpname));
                tmptext.Append(string.Format("\treturn ({0}U>>P[0])&1;\n", flag));
                tmptext.Append(string.Format("}}\n", tmpname));

                func = new KVSConvertUnitFunc(tmpname);
                func.Text = tmptext.ToString();
                func.Args.Add(new KVSConvertFuncArg(func, WORD, "WORD", "P"));
            }
            else
            {
                // Otherwise W is typed UDWORD at level 1 and UWORD at other levels, and the
                // function returns bit P[0] of W[0]; the argument order W then P matches the text.
                tmptext.Append(string.Format("int {0}({1} W, WORD P) \n{{\n", tmpname, level == 1 ? "UDWORD" : "UWORD"));
                tmptext.Append(string.Format("\treturn (W[0]>>P[0])&1;\n"));
                tmptext.Append(string.Format("}}\n"));

                func = new KVSConvertUnitFunc(tmpname);
                func.Text = tmptext.ToString();
                func.Args.Add(new KVSConvertFuncArg(func, level == 1 ? DWORD : WORD, level == 1 ? "UDWORD" : "UWORD", "W"));
                func.Args.Add(new KVSConvertFuncArg(func, WORD, "WORD", "P"));
            }
            return func;
        }
    }

    public class KVSBLDBFuncCreator : KVSConvertFuncCreator
    {
        protected static readonly ValueFormat WORD = new ValueFormat("W", ValueModel.Types.WORD, true, true, 0, new ValueRegex[0]);
        protected static readonly ValueFormat DWORD = new ValueFormat("D", ValueModel.Types.DWORD, true, true, 0, new ValueRegex[0]);

        public override KVSConvertUnitFunc ToUnitFunc(ushort level, uint flag)
        {
            KVSConvertUnitFunc func = null;
            StringBuilder tmptext = new StringBuilder();

            // Same layout as KVSBLDFuncCreator, but named BLDBD or BLDBW, and each body negates
            // the bit test with !.
            string tmpname = string.Format("{0}_{1}", level == 1 ? "BLDBD" : "BLDBW", flag);
            if (flag == 0)
            {
                tmptext.Append(string.Format("int {0}(WORD P) \n{{\n", tmpname));
                tmptext.Append(string.Format("\treturn !(({0}U>>P[0])&1);\n", flag));
                tmptext.Append(string.Format("}}\n", tmpname));

                func = new KVSConvertUnitFunc(tmpname);
                func.Text = tmptext.ToString();
                func.Args.Add(new KVSConvertFuncArg(func, WORD, "WORD", "P"));
            }
            else
            {
                tmptext.Append(string.Format("int {0}({1} W, WORD P) \n{{\n", tmpname, level == 1 ? "UDWORD" : "UWORD"));
                tmptext.Append(string.Format("\treturn !((W[0]>>P[0])&1);\n"));
                tmptext.Append(string.Format("}}\n"));

                func = new KVSConvertUnitFunc(tmpname);
                func.Text = tmptext.ToString();
                func.Args.Add(new KVSConvertFuncArg(func, level == 1 ? DWORD : WORD, level == 1 ? "UDWORD" : "UWORD", "W"));
                func.Args.Add(new KVSConvertFuncArg(func, WORD, "WORD", "P"));
            }
            return func;
        }
    }
}
