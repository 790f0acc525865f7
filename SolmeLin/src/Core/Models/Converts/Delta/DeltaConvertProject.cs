/*
 * Drives the conversion of a Delta project into the current ladder project and supplies the
 * operand mapping the diagram converters use. The constructor builds one DeltaConvertDiagram per
 * routine and one value-remap range per device range. Convert then binds each routine to a target
 * diagram, widens the global ladder width to the widest source network, converts every diagram,
 * and puts a call network at the top of the main diagram for the other diagrams. Remap turns
 * source operand text into target text, DeltaUnitRemap builds units for output boxes listed in
 * UnitRemaps, and the value-remap classes compute and display per-value address offsets for
 * editing.
 */
using SolmeLin.Global;
using SolmeLin.Utility.Files.Delta;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SolmeLin.Utility;
using static SolmeLin.Utility.App;

namespace SolmeLin.Core.Models.Converts.Delta
{
    public class DeltaConvertProject
    {
        /// <summary>
        /// Keyed by output box symbol; DeltaConvertDiagram looks symbols up here and falls back to
        /// a generic BLOCK unit for any symbol not present.
        /// </summary>
        public static readonly Dictionary<string, DeltaUnitRemap> UnitRemaps = new Dictionary<string, DeltaUnitRemap>()
        {
        };

        private DeltaProject origin;
        private List<DeltaConvertDiagram> diagrams;
        private List<DeltaValueRemapRange> remaps;

        

        

        public DeltaConvertProject(DeltaProject _origin)
        {
            // Origin is assigned first because each DeltaValueRemapRange built below reads
            // Parent.Origin.Values in its constructor.
            this.origin = _origin;
            this.diagrams = new List<DeltaConvertDiagram>();
            this.remaps = new List<DeltaValueRemapRange>();
            foreach (var routine in this.origin.Routines)
            {
                var diagram = new DeltaConvertDiagram(this, routine);
                this.diagrams.Add(diagram);
            }
            // With no Device there are no ranges and Remaps stays empty.
            if (this.origin.Device != null)
            {
                foreach (var range in this.origin.Device.Ranges)
                {
                    var remap = new DeltaValueRemapRange(this, range);
                    this.remaps.Add(remap);
                }
            }
        }

        public DeltaProject Origin { get => origin; set => origin = value; }
        public IList<DeltaConvertDiagram> Diagrams { get => diagrams; }
        public IList<DeltaValueRemapRange> Remaps { get => remaps; }

        /// <summary>
        /// Writes into the ladder project held by App.IFParent in place, naming it after the source
        /// project.
        /// </summary>
        public void Convert()
        {
            var target_project = (ProjectModel)IFParent.Project;
            var MaxUnitsCountInLadder = 0;

            target_project.ProjName = origin.Name;
            foreach (var dia in diagrams)
            {
                // A routine named exactly Main, compared case-sensitively, is written into the
                // existing main diagram; every other routine gets a new diagram of its own name
                // added to the project.
                if (dia.Origin.Name.Equals("Main"))
                {
                    dia.Target = target_project.MainDiagram;
                }
                else
                {
                    var target_dia = new LadderDiagramModel(target_project, dia.Origin.Name, true);
                    target_project.Diagrams.Add(target_dia);
                    dia.Target = target_dia;
                }
                foreach (var network in dia.Origin.Networks)
                {
                    MaxUnitsCountInLadder = Math.Max(MaxUnitsCountInLadder, network.Width);
                }
            }
            // The width is raised before any diagram is converted because the converters place
            // outputs at LadderXCapacity - 1 and draw lines up to it; the setting is global, is
            // only raised here, and keeps its new value after this conversion.
            if (GlobalSetting.LadderXCapacity < MaxUnitsCountInLadder)
            {
                GlobalSetting.LadderXCapacity = MaxUnitsCountInLadder;
            }


            foreach (var dia in diagrams)
            {
                dia.Convert();
            }

            if (true)
            {
                var main = target_project.MainDiagram;
                // Extras are the target diagrams other than main, in routine order; if no routine
                // is named Main every converted diagram counts, and if every routine targets main
                // none do.
                var extras = diagrams.Where(_dia => _dia.Target != main).Select(_dia => _dia.Target).ToArray();
                if(extras.Length>0)
                {
                    // The call network is inserted at index 0, ahead of the networks just
                    // converted into main, with one row per extra diagram.
                    var callnetwork = new LadderNetworkModel(main, 0);
                    callnetwork.RowCount = extras.Length;
                    main.AddN(0, callnetwork);

                    // Row 0 starts with a contact on M8151 and is wired by horizontal lines
                    // through column LadderXCapacity - 2 to the first call.
                    var m8151 = LadderUnitModel.Create(callnetwork, LadderUnitModel.Types.CONTACT);
                    m8151.X = 0;
                    m8151.Y = 0;
                    m8151.Parse(new string[] { "M8151" });
                    callnetwork.Add(m8151);

                    for(int i=1; i <GlobalSetting.LadderXCapacity-1; i++)
                    {
                        var hline = LadderUnitModel.Create(callnetwork, LadderUnitModel.Types.HLine);
                        hline.X = i;
                        hline.Y = 0;
                        callnetwork.Add(hline);
                    }

                    // Each extra gets a CALL by name in the last column of its own row, and a
                    // vertical link in the column before chains row i to row i + 1; with 3 extras
                    // the calls sit in rows 0, 1 and 2, links in rows 0 and 1, and every call
                    // hangs off the row-0 contact.
                    for (int i = 0; i < extras.Length; i++)
                    {
                        var extra = extras[i];
                        var scall = LadderUnitModel.Create(callnetwork, LadderUnitModel.Types.CALL);
                        scall.X = GlobalSetting.LadderXCapacity - 1;
                        scall.Y = i;
                        scall.Parse(new string[] { extra.Name });
                        callnetwork.Add(scall);
                        if(i<extras.Length-1)
                        {
                            var svline = LadderUnitModel.Create(callnetwork, LadderUnitModel.Types.VLine);
                            svline.X = GlobalSetting.LadderXCapacity - 2;
                            svline.Y = i;
                            callnetwork.AddV(svline);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks in a fixed order: a known value with system info returns its target name, or ???
        /// when that is null; otherwise an integer becomes K plus the parsed number, so 007 gives
        /// K7; otherwise a float becomes K plus the text as written, so 1.5 gives K1.5; anything
        /// else is returned unchanged.
        /// </summary>
        public string Remap(string var)
        {
            var value = default(DeltaValue);
            var ivalue = 0;
            var fvalue = 0.0f;
            if (this.origin.Values.TryGetValue(var, out value) && value.SysInfo != null)
            {
                return value.SysInfo.Target ?? "???";
            }
            else if (int.TryParse(var, out ivalue))
            {
                return $"K{ivalue}";
            }
            else if (float.TryParse(var, out fvalue))
            {
                return $"K{var}";
            }
            return var;
        }
    }

    /// <summary>
    /// Describes how an output box symbol becomes a given ladder unit type, either passing all
    /// arguments in order (IsAutoLink, the default) or placing them by index through ArgLinks and
    /// ArgCreates.
    /// </summary>
    public class DeltaUnitRemap
    {
        private string origin;
        private LadderUnitModel.Types target;
        private bool isautolink;
        private List<DeltaUnitRemapArgLink> arglinks;
        private List<DeltaUnitRemapArgCreate> argcreates;

        public DeltaUnitRemap(string _origin, LadderUnitModel.Types _target)
        {
            this.origin = _origin;
            this.target = _target;
            this.isautolink = true;
            this.arglinks = new List<DeltaUnitRemapArgLink>();
            this.argcreates = new List<DeltaUnitRemapArgCreate>();
        }

        public string Origin { get => origin; set => origin = value; }
        public LadderUnitModel.Types Target { get => target; set => target = value; }
        public bool IsAutoLink { get => isautolink; set => isautolink = value; }
        public IList<DeltaUnitRemapArgLink> ArgLinks { get => arglinks; }
        public IList<DeltaUnitRemapArgCreate> ArgCreates { get => argcreates; }

        /// <summary>
        /// Collects source operands by unit kind (the device name for contacts and coils, inputs
        /// then outputs for boxes), remaps each through the project, and parses them into a new
        /// unit of the target type.
        /// </summary>
        public virtual LadderUnitModel Create(DeltaConvertProject project, LadderNetworkModel network, DeltaUnit origin)
        {
            var target = LadderUnitModel.Create(network, this.target);
            var source_array = new List<string>();

            if(origin is DeltaInputUnit)
            {
                var input = (DeltaInputUnit)origin;
                source_array.Add(input.DevName);
            }
            else if (origin is DeltaOutputUnit)
            {
                var output = (DeltaOutputUnit)origin;
                source_array.Add(output.DevName);
            }
            else if(origin is DeltaOutputRectUnit)
            {
                var rect = (DeltaOutputRectUnit)origin;
                source_array.AddRange(rect.Ins);
                source_array.AddRange(rect.Outs);
            }
            for(int i=0; i<source_array.Count(); i++)
            {
                source_array[i] = project.Remap(source_array[i]);
            }

            if (this.isautolink)
            {
                target.Parse(source_array.ToArray(), false, false);
            }
            else
            {
                // The array is sized by the target type's format count; links copy source index
                // SID into slot TID, then fixed values are written, so a fixed value overwrites a
                // link aimed at the same slot and unset slots stay null. A link (1, 0) puts the
                // second source operand in the first slot.
                var target_array = new string[LadderUnitModel.Formats[(int)this.target].Formats.Count()];
                foreach (var arglink in this.ArgLinks)
                {
                    target_array[arglink.TID] = source_array[arglink.SID];
                }
                foreach(var create in this.argcreates)
                {
                    target_array[create.TID] = create.Value;
                }
                target.Parse(target_array, false, false);
            }
            return target;
        }
    }

    /// <summary>
    /// Pairs a source argument index with a target argument slot for remaps that do not auto-link.
    /// </summary>
    public class DeltaUnitRemapArgLink
    {
        private int sid;
        private int tid;

        public DeltaUnitRemapArgLink(int _sid, int _tid)
        {
            this.sid = _sid;
            this.tid = _tid;
        }

        public int SID { get => sid; set => sid = value; }
        public int TID { get => tid; set => tid = value; }
    }

    /// <summary>
    /// Supplies a fixed text for one target argument slot.
    /// </summary>
    public class DeltaUnitRemapArgCreate
    {
        private string value;
        private int tid;

        public DeltaUnitRemapArgCreate(int _tid, string _value)
        {
            this.tid = _tid;
            this.value = _value;
        }

        public string Value { get => value; set => this.value = value; }
        public int TID { get => tid; set => tid = value; }
    }

    public class DeltaValueRemap : global::System.ComponentModel.INotifyPropertyChanged
    {
        private DeltaValueRemapRange parent;
        private int id;
        private DeltaValue origin;
        private int originoffset;
        private int targetoffset;

        public DeltaValueRemap(DeltaValueRemapRange _parent, DeltaValue _origin)
        {
            this.parent = _parent;
            this.origin = _origin;
            // Both offsets start from the value's name as parsed by the range, so each value
            // initially keeps its numeric position under the target base.
            this.originoffset = this.parent.GetOriginOffset(this.origin.Name);
            this.targetoffset = this.originoffset;
        }

        #region "data" 
        /// <summary>
        /// Each setter raises its own name and, where a display string depends on it, that string
        /// too, so bound views refresh both.
        /// </summary>
        public DeltaValueRemapRange Parent { get => parent; set { parent = value; IvProp("Parent"); } }
        public int ID { get => id; set { id = value; IvProp("ID"); } }
        public DeltaValue Origin { get => origin; set { origin = value; IvProp("Origin"); IvProp("Origin_S"); } }
        public int OriginOffset { get => originoffset; set { originoffset = value; IvProp("OriginOffset"); IvProp("Origin_S"); } }
        public int TargetOffset { get => targetoffset; set { targetoffset = value; IvProp("TargetOffset"); IvProp("Target_S"); } }
        #endregion

        #region "view"
        public String Origin_S { get => origin?.Name; }
        /// <summary>
        /// Reads as the range's formatting of the offset; writing parses the text back to an offset
        /// through TargetOffset, which raises the notifications, and with no parent a write is
        /// ignored and a read gives null.
        /// </summary>
        public String Target_S { get => parent?.GetTargetName(this.targetoffset); set
            {
                if(parent!=null)
                {
                    TargetOffset = parent.GetTargetOffset(value);
                }
            }
        }
        #endregion
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void IvProp(string name) { PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name)); }

    }

    public class DeltaValueRemapRange
    {
        private DeltaConvertProject parent;
        private DeltaRange origin;
        private List<DeltaValueRemap> items;
        private string targetbase;
        private int targetstart;
        private int targetcount;

        /// <summary>
        /// Collects every project value whose name begins with this range's base text; the match is
        /// a plain prefix, so a base that begins another base's text also picks up that base's
        /// values.
        /// </summary>
        public DeltaValueRemapRange(DeltaConvertProject _parent, DeltaRange _origin)
        {
            this.parent = _parent;
            this.origin = _origin;
            this.items = new List<DeltaValueRemap>();
            foreach (var element in this.parent.Origin.Values.Values)
            {
                if (element.Name.StartsWith(this.OriginBase))
                {
                    var elementremap = new DeltaValueRemap(this, element);
                    this.items.Add(elementremap);
                }
            }
        }

        public DeltaConvertProject Parent { get => parent; set => parent = value; }
        public DeltaRange Origin { get => origin; set => origin = value; }
        public IList<DeltaValueRemap> Items { get => items; }

        public String OriginBase { get => origin.Base; }
        public int OriginStart { get => origin.Start; }
        public int OriginCount { get => origin.Count; }
        public string TargetBase { get => targetbase; set => targetbase = value; }
        public int TargetStart { get => targetstart; set => targetstart = value; }
        public int TargetCount { get => targetcount; set => targetcount = value; }

        /// <summary>
        /// X and Y names are read as octal digits after the first letter, so X17 gives 1*8+7 = 15;
        /// other names read a decimal number after one letter (D100 gives 100) or, failing that,
        /// after two letters; a name fitting neither case, or whose number does not parse, gives 0.
        /// </summary>
        public int GetOriginOffset(String name)
        {
            var result = 0;
            if (name.StartsWith("X") || name.StartsWith("Y"))
            {
                for (int i = 1; i < name.Length; i++)
                {
                    result = (result << 3) + (name[i] - '0');
                }
            }
            else if (name.Count() > 1 && name[1] >= '0' && name[1] <= '9')
            {
                int.TryParse(name.Substring(1), out result);
            }
            else if (name.Count() > 2 && name[2] >= '0' && name[2] <= '9')
            {
                int.TryParse(name.Substring(2), out result);
            }
            return result;
        }

        /// <summary>
        /// Target names are parsed with the same rules as origin names.
        /// </summary>
        public int GetTargetOffset(string name)
        {
            return GetOriginOffset(name);
        }

        /// <summary>
        /// For X and Y bases the offset is written as octal digit groups, three digits below 512
        /// (15 becomes Y017) and four from 512 up (600 becomes Y1130); other bases get the plain
        /// decimal offset, such as D100.
        /// </summary>
        public string GetTargetName(int offset)
        {
            if (this.targetbase.Equals("X") || this.targetbase.Equals("Y"))
            {
                if (offset >= 512)
                {
                    return $"{this.targetbase}{offset >> 9}{(offset >> 6) & 7}{(offset >> 3) & 7}{offset & 7}";
                }
                else
                {
                    return $"{this.targetbase}{(offset >> 6) & 7}{(offset >> 3) & 7}{offset & 7}";
                }
            }
            return $"{this.targetbase}{offset}";
        }
    }
}
