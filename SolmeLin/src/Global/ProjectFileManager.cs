/*
 * Keeps two lists of project file entries, recents and backups, each a SortedList keyed by the
 * entry itself, so their order follows ProjectFileInfo.CompareTo (time, then file name). Entries
 * are added with the current time and trimmed to MaxCapacity by dropping entries from the end of
 * the sort order. Removed entries are disposed, and each change raises PropertyChanged for
 * "Recents" or "Backups" so bindings re-read the array copies. Save writes Recent and Backup child
 * elements into a given XElement, and Load rebuilds both lists from them. Each entry keeps a
 * back-reference to the manager, which its Header uses to get its index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using System.Xml.Linq;

namespace SolmeLin.Global
{
    public class ProjectFileManager : INotifyPropertyChanged
    {
        private IInteractionFacade ifParent;
        /// <summary>
        /// Key and value are the same object. The key gives ordering and duplicate detection
        /// through CompareTo, so two entries with equal time and file name count as one.
        /// </summary>
        private SortedList<ProjectFileInfo, ProjectFileInfo> recents;
        private SortedList<ProjectFileInfo, ProjectFileInfo> backups;
        public static readonly int MaxCapacity = 10;

        /// <summary>
        /// Starts as an empty delegate, so raising the event needs no null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public ProjectFileManager(IInteractionFacade _ifParent)
        {
            ifParent = _ifParent; 
            recents = new SortedList<ProjectFileInfo, ProjectFileInfo>();
            backups = new SortedList<ProjectFileInfo, ProjectFileInfo>();
        }

        public IInteractionFacade IFParent { get { return ifParent; } }
        /// <summary>
        /// The program was started by a host tool (App.SamDrawStartInfo is set); the facade sets it.
        /// </summary>
        public bool IsHostMode { get; set; }
        /// <summary>
        /// Returns a fresh array on each call, in sort order, so changes to the result do not reach
        /// the internal list.
        /// </summary>
        public IList<ProjectFileInfo> Recents { get { return recents.Values.ToArray(); } }
        public IList<ProjectFileInfo> Backups { get { return backups.Values.ToArray(); } }

        public void Save(XElement xele)
        {
            XElement element = null;
            foreach (ProjectFileInfo pfinfo in recents.Values)
            {
                element = new XElement("Recent");
                pfinfo.Save(element);
                xele.Add(element);
            }
            foreach (ProjectFileInfo pfinfo in backups.Values)
            {
                element = new XElement("Backup");
                pfinfo.Save(element);
                xele.Add(element);
            }
        }
        public void Load(XElement xele)
        {
            ProjectFileInfo pfinfo = null;
            // Both lists are cleared first, so Load replaces the lists rather than merging into
            // them.
            recents.Clear();
            foreach (XElement element in xele.Elements("Recent"))
            {
                try
                {
                    // An element missing an attribute throws here and is skipped by the empty
                    // catch. An entry equal to one already loaded is also skipped.
                    pfinfo = new ProjectFileInfo(this, element);
                    if (!recents.ContainsKey(pfinfo))
                    {
                        recents.Add(pfinfo, pfinfo);
                    }
                }
                catch (Exception)
                {

                }
            }
            backups.Clear();
            foreach (XElement element in xele.Elements("Backup"))
            {
                try
                {
                    pfinfo = new ProjectFileInfo(this, element);
                    if (!backups.ContainsKey(pfinfo))
                    {
                        backups.Add(pfinfo, pfinfo);
                    }
                }
                catch (Exception)
                {

                }
            }
            // When the program runs under a host, recents read from the file are discarded, but
            // backups are kept.
            if (IsHostMode)
            {
                recents.Clear();
            }
            // Both notifications are raised even if nothing changed.
            PropertyChanged(this, new PropertyChangedEventArgs("Recents"));
            PropertyChanged(this, new PropertyChangedEventArgs("Backups"));
        }

        public void AddRecent(string projname, string filename)
        {
            LocalizedDateTime dateTime = new LocalizedDateTime(DateTime.Now);
            ProjectFileInfo pfinfo = new ProjectFileInfo(this, dateTime, projname, filename);
            // Any recent with the same file name is removed first, whatever its project name or
            // time, so each file appears once. ToArray copies the keys so the list is not modified
            // while it is being enumerated.
            foreach (ProjectFileInfo info in (from i in recents where i.Value.FileName.Equals(filename) select i.Key).ToArray())
            {
                recents.Remove(info);
            }
            recents.Add(pfinfo, pfinfo);
            // Trimming removes from the end of the sort order. For example, with MaxCapacity 10
            // and 11 entries, the entry at index 10 is removed and disposed, leaving 10.
            while (recents.Count() > MaxCapacity)
            {
                pfinfo = recents.LastOrDefault().Value;
                recents.RemoveAt(recents.Count() - 1);
                if (pfinfo != null)
                {
                    pfinfo.Dispose();
                }
            }
            PropertyChanged(this, new PropertyChangedEventArgs("Recents"));
        }
        public void AddBackup(string projname, string filename)
        {
            LocalizedDateTime dateTime = new LocalizedDateTime(DateTime.Now);
            ProjectFileInfo pfinfo = new ProjectFileInfo(this, dateTime, projname, filename);
            // An entry with the same time and file name as an existing one replaces it.
            if (backups.ContainsKey(pfinfo))
            {
                // RemoveBackup disposes the old entry and raises a Backups notification before the
                // new one is added.
                RemoveBackup(backups[pfinfo]);
            }
            backups.Add(pfinfo, pfinfo);
            while (backups.Count() > MaxCapacity)
            {
                pfinfo = backups.LastOrDefault().Value;
                backups.RemoveAt(backups.Count() - 1);
                if (pfinfo != null)
                {
                    pfinfo.Dispose();
                }
            }
            PropertyChanged(this, new PropertyChangedEventArgs("Backups"));
        }
        public void RemoveRecent(ProjectFileInfo pfinfo)
        {
            // An entry not in the list is ignored and raises no notification. Lookup uses
            // CompareTo, so an equal but distinct instance matches, and it is the passed-in
            // instance that gets disposed.
            if (recents.ContainsKey(pfinfo))
            {
                recents.Remove(pfinfo);
                if (pfinfo != null)
                {
                    pfinfo.Dispose();
                }
                PropertyChanged(this, new PropertyChangedEventArgs("Recents"));
            }
        }
        public void RemoveBackup(ProjectFileInfo pfinfo)
        {
            if (backups.ContainsKey(pfinfo))
            {
                backups.Remove(pfinfo);
                if (pfinfo != null)
                {
                    pfinfo.Dispose();
                }
                PropertyChanged(this, new PropertyChangedEventArgs("Backups"));
            }
        }

        public bool IsRecent(ProjectFileInfo pfinfo) { return recents.ContainsKey(pfinfo); }
        public bool IsBackup(ProjectFileInfo pfinfo) { return backups.ContainsKey(pfinfo); }
        /// <summary>
        /// Returns the position within whichever list holds the entry, checking recents first, or
        /// -1 if neither does. The two lists have separate index ranges, so 0 can mean either list.
        /// </summary>
        public int IndexOf(ProjectFileInfo pfinfo)
        {
            if (recents.ContainsKey(pfinfo))
            {
                return recents.IndexOfKey(pfinfo);
            }
            if (backups.ContainsKey(pfinfo))
            {
                return backups.IndexOfKey(pfinfo);
            }
            return -1;
        }
    }
    /// <summary>
    /// One entry: a time, a project name and a file name. Dispose nulls the parent and time, so a
    /// disposed entry can no longer be compared or give a Header.
    /// </summary>
    public class ProjectFileInfo : IComparable<ProjectFileInfo>, IDisposable
    {
        private ProjectFileManager parent;
        private LocalizedDateTime time;
        private string projname;
        private string filename;

        public ProjectFileManager Parent { get { return parent; } }
        public LocalizedDateTime Time { get { return time; } }
        /// <summary>
        /// Null fields read as empty strings, so comparing FileName does not fail on a missing
        /// name.
        /// </summary>
        public string ProjName { get { return projname == null ? String.Empty : projname; } }
        public string FileName { get { return filename == null ? String.Empty : filename; } }

        public string Header
        {
            get 
            {
                // The prefix is the index from the manager. A recent shows its truncated file name
                // with each underscore doubled, and a backup shows its project name. For example,
                // the second recent with file a_b gives "1:a__b" if Trunc leaves the name
                // unchanged.
                return String.Format("{0}:{1}", parent.IndexOf(this),parent.IsRecent(this) ? Utility.StringHelper.Trunc(filename).Replace("_","__"):projname); 
            }
        }

        public ProjectFileInfo(ProjectFileManager _parent, LocalizedDateTime _time, string _projname, string _filename)
        {
            parent = _parent; 
            time = _time; 
            projname = _projname; 
            filename = _filename;
        }
        /// <summary>
        /// Throws if an attribute is missing, which the manager's Load catches.
        /// </summary>
        public ProjectFileInfo(ProjectFileManager _parent, XElement xele)
        {
            parent = _parent;
            Load(xele);
        }

        public void Dispose()
        {
            parent = null;
            time = null;
            projname = null;
            filename = null;
        }

        /// <summary>
        /// Project name takes no part in the comparison, so entries that differ only in project
        /// name are equal keys. File names use culture-sensitive string comparison.
        /// </summary>
        public int CompareTo(ProjectFileInfo other)
        {
            int i;
            if ((i = this.Time.CompareTo(other.Time)) != 0)
                return i;
            if ((i = this.FileName.CompareTo(other.FileName)) != 0)
                return i;
            return 0;
        }
        public void Save(XElement xele)
        {
            // These attribute names match those Load reads. The time is stored as its ToString
            // text and read back with LocalizedDateTime.Parse.
            xele.SetAttributeValue("Time", time.ToString());
            xele.SetAttributeValue("Project", projname);
            xele.SetAttributeValue("File", filename);
        }
        public void Load(XElement xele)
        {
            time = LocalizedDateTime.Parse(xele.Attribute("Time").Value);
            projname = xele.Attribute("Project").Value;
            filename = xele.Attribute("File").Value;
        }
    }
}
