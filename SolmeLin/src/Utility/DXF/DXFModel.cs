using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;

namespace SolmeLin.Utility.DXF
{
    /// <summary>
    /// DXF图纸的图形：ENTITIES段中的直线、圆、圆弧和多段线（ASCII格式）
    /// </summary>
    public class DXFModel
    {
        /// <summary>
        /// 一个图形：圆和圆弧用Center/Radius/角度（度），直线和多段线用Points
        /// </summary>
        public class Entity
        {
            public string Type { get; set; }
            public List<Point> Points { get; } = new List<Point>();
            public Point Center { get; set; }
            public double Radius { get; set; }
            public double StartAngle { get; set; }
            public double EndAngle { get; set; }
            public bool IsClosed { get; set; }
            /// <summary>线型不是实线</summary>
            public bool IsDash { get; set; }
        }

        private readonly List<Entity> entities = new List<Entity>();

        /// <summary>
        /// The whole file is read and parsed in the constructor; I/O and format errors surface
        /// here.
        /// </summary>
        public DXFModel(string filename)
        {
            FileName = filename;
            Load(File.ReadAllLines(filename));
        }

        public string FileName { get; private set; }
        public IList<Entity> Entities { get { return entities; } }

        /// <summary>所有图形的外接矩形，没有图形时为空矩形</summary>
        public Rect Bounds
        {
            get
            {
                Rect rect = Rect.Empty;
                foreach (var e in entities)
                {
                    foreach (var p in e.Points) rect.Union(p);
                    // Recomputed on every read; an arc adds its full circle's box, so Bounds can
                    // exceed the drawn arc.
                    if (e.Radius > 0) rect.Union(new Rect(e.Center.X - e.Radius, e.Center.Y - e.Radius, e.Radius * 2, e.Radius * 2));
                }
                return rect;
            }
        }

        /// <summary>
        /// Invariant culture so "1.5" parses on any system locale; a blank or bad value throws
        /// FormatException.
        /// </summary>
        private static double D(string s) { return double.Parse(s.Trim(), CultureInfo.InvariantCulture); }

        private void Load(string[] lines)
        {
            bool inentities = false;
            Entity current = null;
            double x = 0;
            // ASCII DXF comes in pairs: group code line, then value line. An unpaired last line is
            // ignored.
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                int code;
                if (!int.TryParse(lines[i].Trim(), out code)) throw new InvalidDataException(string.Format("Bad group code at line {0}.", i + 1));
                string value = lines[i + 1].Trim();
                // Code 0 starts the next object or section marker, so it always closes the current
                // entity; unsupported types leave current null.
                if (code == 0)
                {
                    if (current != null) entities.Add(current);
                    current = null;
                    if (value == "ENDSEC") inentities = false;
                    else if (inentities && (value == "LINE" || value == "CIRCLE" || value == "ARC" || value == "LWPOLYLINE"))
                        current = new Entity() { Type = value };
                    continue;
                }
                // Entity types are only recognized after "2 / ENTITIES"; shapes in other sections
                // are ignored.
                if (code == 2 && value == "ENTITIES") { inentities = true; continue; }
                // Codes belonging to skipped objects fall through here.
                if (current == null) continue;
                switch (code)
                {
                    case 6:
                        string lt = value.ToUpperInvariant();
                        // A by-layer or by-block linetype is treated as solid.
                        current.IsDash = lt != "CONTINUOUS" && lt != "BYLAYER" && lt != "BYBLOCK";
                        break;
                    // X is held until the matching Y code; this relies on 10 coming before 20, and
                    // 11 before 21.
                    case 10: x = D(value); break;
                    case 20:
                        // For CIRCLE and ARC, 10/20 is the center; LWPOLYLINE repeats 10/20 per
                        // vertex; LINE uses 10/20 as its start point.
                        if (current.Type == "CIRCLE" || current.Type == "ARC") current.Center = new Point(x, D(value));
                        else current.Points.Add(new Point(x, D(value)));
                        break;
                    case 11: x = D(value); break;
                    // LINE's end point.
                    case 21: current.Points.Add(new Point(x, D(value))); break;
                    case 40: current.Radius = D(value); break;
                    case 50: current.StartAngle = D(value); break;
                    case 51: current.EndAngle = D(value); break;
                    // Only bit 1 of flag 70 is read, as the closed flag.
                    case 70: current.IsClosed = (int.Parse(value) & 1) != 0; break;
                }
            }
            // Keeps the last entity even when no code 0 follows it.
            if (current != null) entities.Add(current);
        }
    }
}
