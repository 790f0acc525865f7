/*
 * Owns a project's analog I/O settings: twelve input and four output channel objects, created once
 * and kept for the object's life. AIs and AOs expose only the part that the current device type
 * offers. The device comes from the ProjectPropertyParams parent, and when the parent announces
 * NewDevice, this class re-announces the channel lists and moves each input to a mode its new list
 * allows. Settings are stored as AI and AO XML elements or as a binary header pointing to
 * per-channel headers, and Clone and Load(IParams) copy them channel by channel.
 */
using SolmeLin.Core.Files;
using SolmeLin.Device;
using SolmeLin.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace SolmeLin.Core.Models
{
    public class AIOAnalogParams : IParams, INotifyPropertyChanged, IDisposable
    {
        private bool isdisposed;

        private ProjectPropertyParams parent;
        /// <summary>
        /// Moves the subscription from the old parent to the new one, so only the current parent's
        /// changes reach OnParentPropertyChanged; a null value leaves no subscription.
        /// </summary>
        public ProjectPropertyParams Parent
        {
            set
            {
                if (parent != null)
                    parent.PropertyChanged -= OnParentPropertyChanged;
                parent = value;
                if (parent != null)
                    parent.PropertyChanged += OnParentPropertyChanged;
                IvProp("Parent");
            }
            get
            {
                return parent;
            }
        }

        /// <summary>
        /// Uses the parent's NewDevice first and falls back to the project's Device. The result is
        /// null when the parent is null or both are missing.
        /// </summary>
        public PLCDevice Device
        {
            get
            {
                return parent?.NewDevice ?? parent?.Parent?.Device;
            }
        }

        /// <summary>
        /// Twelve inputs and four outputs, each at the index equal to its ID, until Dispose sets
        /// both lists to null.
        /// </summary>
        private List<AIOAnalogInputParams> ais;
        private List<AIOAnalogOutputParams> aos;

        /// <summary>
        /// The full lists, whatever the device type, unlike AIs and AOs.
        /// </summary>
        public IList<AIOAnalogInputParams> AllInputs
        {
            get { return ais; }
        }

        public IList<AIOAnalogOutputParams> AllOutputs
        {
            get { return aos; }
        }

        /// <summary>
        /// GetRange returns a new list of the same channel objects, so edits to a channel show
        /// everywhere, but adding to the returned list changes nothing here. Device must be
        /// non-null. Example: an XC2 shows AI0 to AI3, an XC3 all twelve, and any other type AI0 to
        /// AI7.
        /// </summary>
        public IList<AIOAnalogInputParams> AIs
        {
            get
            {
                switch (Device.Type.Type)
                {
                    case EnumPLCType.XC1:
                    case EnumPLCType.XC1E:
                    case EnumPLCType.XC1EC:
                    case EnumPLCType.XC1EP:
                    case EnumPLCType.XC2:
                    case EnumPLCType.XCM:
                    case EnumPLCType.XCE:
                        return ais.GetRange(0, 4);
                    case EnumPLCType.XC3:
                    case EnumPLCType.XCP:
                        return ais;
                    case EnumPLCType.PM02:
                    case EnumPLCType.PM10:
                    case EnumPLCType.PM20:
                    case EnumPLCType.PM22:
                    case EnumPLCType.PM60:
                    case EnumPLCType.CM06:
                    case EnumPLCType.CM10:
                    default:
                        return ais.GetRange(0, 8);
                }
            }
        }

        /// <summary>
        /// An empty list means the type has no outputs. XC2 and XC1EC are not in this case list, so
        /// like every other type they get AO0 and AO1.
        /// </summary>
        public IList<AIOAnalogOutputParams> AOs
        {
            get
            {
                switch (Device.Type.Type)
                {
                    case EnumPLCType.XC1:
                    case EnumPLCType.XC1E:
                    case EnumPLCType.XC1EP:
                    case EnumPLCType.XCM:
                    case EnumPLCType.XCE:
                    case EnumPLCType.XC3:
                    case EnumPLCType.XCP:
                        return new List<AIOAnalogOutputParams>();
                    default:
                        return aos.GetRange(0, 2);
                }
            }
        }

        public bool HasAOs
        {
            get
            {
                return AOs.Count() > 0;
            }
        }

        /// <summary>
        /// Parent is assigned first, so each input's default mode, taken from Modes in its
        /// constructor, is chosen for the parent's device rather than for a null Device.
        /// </summary>
        public AIOAnalogParams(ProjectPropertyParams _parent)
        {
            Parent = _parent;
            ais = new List<AIOAnalogInputParams>();
            aos = new List<AIOAnalogOutputParams>();
            for (int i = 0; i < 12; i++)
                ais.Add(new AIOAnalogInputParams(this, i));
            for (int i = 0; i < 4; i++)
                aos.Add(new AIOAnalogOutputParams(this, i));
        }

        /// <summary>
        /// Channels are matched by their ID attribute, and a channel missing from the element keeps
        /// its values. Mode and tick are list positions, as in the header.
        /// </summary>
        public void Load(XElement xe)
        {
            // A null element loads nothing.
            if (xe == null)
                return;
            foreach (XElement x in xe.Elements("AI"))
            {
                try
                {
                    // A missing or non-numeric ID throws inside the lookup, and the catch skips
                    // the element; an ID with no channel, such as 12, is skipped too.
                    var ai = ais.FirstOrDefault(p => p.ID == (int)x.Attribute("ID"));
                    if (ai == null) continue;
                    // Attributes are applied one at a time, so if a later one is missing, the
                    // exception stops the rest while the values set before it stay.
                    ai.IsEnabled = (bool)x.Attribute("IsEnabled");
                    ai.IsFixed = (bool)x.Attribute("IsFixed");
                    ai.Digit0 = (int)x.Attribute("Digit0");
                    ai.Digit1 = (int)x.Attribute("Digit1");
                    ai.DOffset = (int)x.Attribute("DOffset");
                    int mode = (int)x.Attribute("Mode"), tick = (int)x.Attribute("Tick");
                    // Positions are read against the channel's current Modes, which depend on
                    // Device at load time. An out-of-range value, such as the -1 that Save writes
                    // for a mode not in the list, gives null.
                    ai.Mode = mode >= 0 && mode < ai.Modes.Count() ? ai.Modes[mode] : null;
                    ai.Tick = tick >= 0 && tick < ai.Ticks.Count() ? ai.Ticks[tick] : null;
                    ai.IsModeReg = (bool)x.Attribute("IsModeReg");
                    ai.ModeReg = (int)x.Attribute("ModeReg");
                }
                catch (Exception) { }
            }
            foreach (XElement x in xe.Elements("AO"))
            {
                try
                {
                    // Outputs follow the same rules as inputs, without IsFixed and DOffset.
                    var ao = aos.FirstOrDefault(p => p.ID == (int)x.Attribute("ID"));
                    if (ao == null) continue;
                    ao.IsEnabled = (bool)x.Attribute("IsEnabled");
                    ao.Digit0 = (int)x.Attribute("Digit0");
                    ao.Digit1 = (int)x.Attribute("Digit1");
                    int mode = (int)x.Attribute("Mode"), tick = (int)x.Attribute("Tick");
                    ao.Mode = mode >= 0 && mode < ao.Modes.Count() ? ao.Modes[mode] : null;
                    ao.Tick = tick >= 0 && tick < ao.Ticks.Count() ? ao.Ticks[tick] : null;
                    ao.IsModeReg = (bool)x.Attribute("IsModeReg");
                    ao.ModeReg = (int)x.Attribute("ModeReg");
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Like the header form, all 12 inputs and 4 outputs are written, one element each.
        /// </summary>
        public void Save(XElement xe)
        {
            // Mode and Tick are written as positions in each channel's current lists, with -1 for
            // a value not in them.
            foreach (var ai in ais)
                xe.Add(new XElement("AI",
                    new XAttribute("ID", ai.ID), new XAttribute("IsEnabled", ai.IsEnabled), new XAttribute("IsFixed", ai.IsFixed),
                    new XAttribute("Mode", ai.Modes.IndexOf(ai.Mode)), new XAttribute("Tick", ai.Ticks.IndexOf(ai.Tick)),
                    new XAttribute("Digit0", ai.Digit0), new XAttribute("Digit1", ai.Digit1), new XAttribute("DOffset", ai.DOffset),
                    new XAttribute("IsModeReg", ai.IsModeReg), new XAttribute("ModeReg", ai.ModeReg)));
            foreach (var ao in aos)
                xe.Add(new XElement("AO",
                    new XAttribute("ID", ao.ID), new XAttribute("IsEnabled", ao.IsEnabled),
                    new XAttribute("Mode", ao.Modes.IndexOf(ao.Mode)), new XAttribute("Tick", ao.Ticks.IndexOf(ao.Tick)),
                    new XAttribute("Digit0", ao.Digit0), new XAttribute("Digit1", ao.Digit1),
                    new XAttribute("IsModeReg", ao.IsModeReg), new XAttribute("ModeReg", ao.ModeReg)));
        }

        /// <summary>
        /// Starts at lpAI and adds each header's HeaderSize to reach the next AI header. Headers
        /// beyond the channel count are still stepped over but ignored, and if there are fewer
        /// headers the remaining channels keep their values. Example: dwAICount 8 loads AI0 to AI7
        /// and leaves AI8 to AI11 unchanged.
        /// </summary>
        public void Load(AIOAnalogParamsHeader header)
        {
            int lp = header.lpAI;
            TempDebugger.WriteLine(string.Format("Device Type={0}", Device?.Type?.Type));
            for (int i = 0; i < header.dwAICount; i++)
            {
                AIOAnalogInputParamsHeader aiheader = (AIOAnalogInputParamsHeader)FileFormat.GetHeader(lp, FileHeaderTypes.P_AIO_AI);
                if (i < ais.Count())
                {
                    TempDebugger.WriteLine(string.Format("Load AI{0}", i));
                    ais[i].Load(aiheader);
                }
                lp += aiheader.HeaderSize;
            }

            // Outputs are walked the same way, starting from lpAO.
            lp = header.lpAO;
            for (int i = 0; i < header.dwAOCount; i++)
            {
                AIOAnalogOutputParamsHeader aoheader = (AIOAnalogOutputParamsHeader)FileFormat.GetHeader(lp, FileHeaderTypes.P_AIO_AO);
                if (i < aos.Count())
                {
                    aos[i].Load(aoheader);
                }
                lp += aoheader.HeaderSize;
            }
        }

        /// <summary>
        /// Allocates one header per channel, twelve for inputs and four for outputs, and records
        /// only each group's count and first header position; Load(header) reaches the rest by
        /// stepping HeaderSize.
        /// </summary>
        public void Save(AIOAnalogParamsHeader header)
        {
            var aiheaders = ais.Select(ai => FileFormat.AllocHeader(FileHeaderTypes.P_AIO_AI)).ToArray();
            var aoheaders = aos.Select(ao => FileFormat.AllocHeader(FileHeaderTypes.P_AIO_AO)).ToArray();

            header.dwAICount = aiheaders.Length;
            header.lpAI = aiheaders[0].LPHeader;
            header.dwAOCount = aoheaders.Length;
            header.lpAO = aoheaders[0].LPHeader;

            for (int i = 0; i < aiheaders.Length; i++)
            {
                AIOAnalogInputParamsHeader aiheader = (AIOAnalogInputParamsHeader)aiheaders[i].Header;
                ais[i].Save(aiheader);
            }
            for (int i = 0; i < aoheaders.Length; i++)
            {
                AIOAnalogOutputParamsHeader aoheader = (AIOAnalogOutputParamsHeader)aoheaders[i].Header;
                aos[i].Save(aoheader);
            }
        }

        /// <summary>
        /// Builds a fresh object under the given parent and copies every channel into it. The copy
        /// shares no channel objects with this one, though the static Mode and Tick instances are
        /// shared.
        /// </summary>
        public AIOAnalogParams Clone(ProjectPropertyParams _parent)
        {
            AIOAnalogParams that = new AIOAnalogParams(_parent);
            that.Load(this);
            return that;
        }

        /// <summary>
        /// The interface form gives a copy with no parent, so its Device is null until a Parent is
        /// set.
        /// </summary>
        IParams IParams.Clone() => Clone(null);

        /// <summary>
        /// Anything other than AIOAnalogParams is ignored. Channels are paired by list position,
        /// which matches because both objects are built with twelve inputs and four outputs.
        /// </summary>
        public void Load(IParams _that)
        {
            if (!(_that is AIOAnalogParams))
                return;
            AIOAnalogParams that = (AIOAnalogParams)_that;
            for (int i = 0; i < ais.Count(); i++)
                ais[i].Load(that.ais[i]);
            for (int i = 0; i < aos.Count(); i++)
                aos[i].Load(that.aos[i]);
        }

        /// <summary>
        /// No rule is checked; every setting is accepted.
        /// </summary>
        public bool CheckParams()
        {
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void IvProp(string name)
        {

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Only a NewDevice change is handled, since it can change both the visible channel counts
        /// and each input's mode list. Modes is announced first, then any mode missing from the new
        /// list is replaced by the first entry. Example: AI5 set to PT100 on a PM10 becomes
        /// Volt0To5 after a switch to XC1, because List_AI_G43_G50 has no PT100. Outputs need no
        /// step because their list never changes.
        /// </summary>
        private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NewDevice"))
            {
                IvProp("AIs");
                IvProp("AOs");
                IvProp("HasAOs");
                foreach (var v in ais)
                {
                    var m = v.Mode;
                    v.IvProp("Modes");
                    v.Mode = v.Modes.Contains(m) ? m : v.Modes.FirstOrDefault();
                }
            }
        }

        public bool IsDisposed
        {
            get
            {
                return isdisposed;
            }
        }

        /// <summary>
        /// A second call returns at once. Setting Parent to null unhooks from the parent's event,
        /// and clearing PropertyChanged drops this object's own subscribers before the channels are
        /// disposed. Afterwards AllInputs and AllOutputs return null.
        /// </summary>
        public void Dispose()
        {
            if (isdisposed)
                return;
            isdisposed = true;
            Parent = null;
            PropertyChanged = null;
            foreach (var v in ais)
                v.Dispose();
            foreach (var v in aos)
                v.Dispose();
            ais.Clear();
            aos.Clear();
            ais = null;
            aos = null;
        }
    }
}
