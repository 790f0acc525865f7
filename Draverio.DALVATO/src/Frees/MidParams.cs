/*
 * Holds a free curve as an ordered list of integer points whose IDs mirror their list indexes, and
 * exposes it to DALVATOParams as two key points, the first and last, with the points between them
 * as midpoints. Edits made through AddLeft, AddRight, Remove or a point's X and Y setters renumber
 * the IDs where needed and raise a curve update through the parent. MidParamsView puts these edits
 * in a context menu and enables each item only where its index arithmetic is valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

using Draverio.DALVATO.Curves;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace Draverio.DALVATO.Frees
{
    public class MidParams : DALVATOParams
    {
        /// <summary>
        /// Order matters: the first and last entries are the curve's ends, and each entry's ID must
        /// equal its index for AddLeft and AddRight.
        /// </summary>
        private ObservableCollection<MidParamsMidPoint> midpoints;
        /// <summary>
        /// Guard for CurveUpdate, so a point change made while a curve update is running does not
        /// start another one.
        /// </summary>
        private bool cancurveupdate = true;

        public MidParams()
        {
            midpoints = new ObservableCollection<MidParamsMidPoint>();
            // Setting X and Y here already goes through the point setters, which call CurveUpdate
            // on this parent during construction.
            midpoints.Add(new MidParamsMidPoint(this) { ID = 0, X = 0, Y = 0 });
            midpoints.Add(new MidParamsMidPoint(this) { ID = 1, X = 10000, Y = 10000 });
        }
        public IList<MidParamsMidPoint> MidPoints { get { return midpoints; } }

        /// <summary>
        /// Expects at least one point, since the first and last entries are read without a null
        /// check. The final key point's last argument is the number of interior points: with the
        /// default two points it is 0, and after one AddRight it is 1.
        /// </summary>
        public override IList<KeyPoint> GetKeyPoints()
        {
            var results = new List<KeyPoint>();
            MidParamsMidPoint start = midpoints.FirstOrDefault();
            MidParamsMidPoint final = midpoints.LastOrDefault();
            results.Add(new KeyPoint(Enum_KeyPoint.Free,
                start.X, start.Y, 0,
                Enum_LineType.Line, 0));
            results.Add(new KeyPoint(Enum_KeyPoint.Free,
                final.X, final.Y, 0,
                Enum_LineType.Line, midpoints.Count() - 2));
            return results;
        }

        /// <summary>
        /// kp0 and kp1 are not read; every point strictly between the first and last is returned in
        /// list order.
        /// </summary>
        public override IList<MidPoint> GetMidPoints(KeyPoint kp0, KeyPoint kp1)
        {
            var results = new List<MidPoint>();
            for (int i = 1; i < midpoints.Count() - 1; i++)
                results.Add(new MidPoint(midpoints[i].X, midpoints[i].Y));
            return results;
        }

        /// <summary>
        /// Bounding box of all points; with an empty list the results stay at Double.MaxValue and
        /// Double.MinValue, so the minimum ends above the maximum.
        /// </summary>
        public override void GetDimension(out double x0, out double x1, out double y0, out double y1)
        {
            x0 = Double.MaxValue;
            x1 = Double.MinValue;
            y0 = Double.MaxValue;
            y1 = Double.MinValue;
            foreach (var mp in midpoints)
            {
                x0 = Math.Min(x0, mp.X);
                x1 = Math.Max(x1, mp.X);
                y0 = Math.Min(y0, mp.Y);
                y1 = Math.Max(y1, mp.Y);
            }
        }

        public override ITECAMParams Create()
        {
            return new MidParams();
        }
        /// <summary>
        /// Rebuilds the list with new points owned by this instance, not the source's objects,
        /// numbering them by position so IDs match indexes even if the source's did not.
        /// </summary>
        public override void Load(ITECAMParams _that)
        {
            base.Load(_that);
            if (!(_that is MidParams))
                return;
            var that = (MidParams)_that;
            midpoints.Clear();
            foreach (var mp in that.MidPoints)
            {
                var mpc = new MidParamsMidPoint(this);
                mpc.ID = midpoints.Count();
                mpc.X = mp.X;
                mpc.Y = mp.Y;
                midpoints.Add(mpc);
            }
        }
        /// <summary>
        /// After the base data: the point count, then X and Y of each point as Int32.
        /// Load(BinaryReader) reads them back in the same order.
        /// </summary>
        public override void Save(BinaryWriter bw)
        {
            base.Save(bw);
            bw.Write(midpoints.Count());
            foreach (var mp in midpoints)
            {
                bw.Write(mp.X);
                bw.Write(mp.Y);
            }
        }
        /// <summary>
        /// Clears the list and rebuilds it from the count written by Save, with each point's ID set
        /// to its read position.
        /// </summary>
        public override void Load(BinaryReader br)
        {
            base.Load(br);
            int count = br.ReadInt32();
            midpoints.Clear();
            for (int i = 0; i < count; i++)
            {
                var mpc = new MidParamsMidPoint(this) { ID = i };
                mpc.X = br.ReadInt32();
                mpc.Y = br.ReadInt32();
                midpoints.Add(mpc);
            }
        }

        /// <summary>
        /// Integer division truncates, so the middle of (0,0) and (10000,10000) is (5000,5000) but
        /// the middle of 1 and 2 is 1. The new point's ID is left at 0 until UpdateKeyPointIds
        /// runs.
        /// </summary>
        public MidParamsMidPoint GetMiddle(MidParamsMidPoint p0, MidParamsMidPoint p1)
        {
            return new MidParamsMidPoint(this) { X = (p0.X + p1.X) / 2, Y = (p0.Y + p1.Y) / 2 };
        }
        /// <summary>
        /// Restores the rule that each ID equals its index; it has to run after every insert or
        /// removal, because AddLeft and AddRight index the list by ID.
        /// </summary>
        public void UpdateKeyPointIds()
        {
            for (int i = 0; i < midpoints.Count(); i++)
                midpoints[i].ID = i;
        }

        /// <summary>
        /// Requires p.ID &gt; 0. The new point goes in at p's index, pushing p one place right:
        /// with points 0 and 1, AddLeft on point 1 inserts the middle at index 1, and renumbering
        /// gives IDs 0, 1 and 2.
        /// </summary>
        public void AddLeft(MidParamsMidPoint p)
        {
            var p1 = midpoints[p.ID - 1];
            var p2 = p;
            var p0 = GetMiddle(p1, p2);
            midpoints.Insert(p2.ID, p0);
            UpdateKeyPointIds();
            IvCurveUpdated();
        }

        /// <summary>
        /// Requires a point after p; inserting at the next point's index places the middle between
        /// p and it.
        /// </summary>
        public void AddRight(MidParamsMidPoint p)
        {
            var p1 = p;
            var p2 = midpoints[p.ID + 1];
            var p0 = GetMiddle(p1, p2);
            midpoints.Insert(p2.ID, p0);
            UpdateKeyPointIds();
            IvCurveUpdated();
        }

        /// <summary>
        /// Removing the first or last point changes which points GetKeyPoints treats as ends; the
        /// view only enables removal for interior points.
        /// </summary>
        public void Remove(MidParamsMidPoint p)
        {
            midpoints.Remove(p);
            UpdateKeyPointIds();
            IvCurveUpdated();
        }

        /// <summary>
        /// While IvCurveUpdated runs the flag is false, so nested calls from point setters return
        /// at once and one outer change raises one update.
        /// </summary>
        internal void CurveUpdate()
        {
            if (!cancurveupdate)
                return;
            cancurveupdate = false;
            IvCurveUpdated();
            cancurveupdate = true;
        }
    }
    /// <summary>
    /// One editable point of a MidParams curve, with change notification so bound grids refresh.
    /// </summary>
    public class MidParamsMidPoint : INotifyPropertyChanged
    {
        private MidParams parent;
        private int id;
        private int x, y;

        public MidParamsMidPoint(MidParams _parent)
        {
            parent = _parent;
        }

        public MidParams Parent { get { return parent; } }
        public int ID { get { return id; } set { _SetID(value); } }
        public int X { get { return x; } set { _SetX(value); } }
        public int Y { get { return y; } set { _SetY(value); } }

        /// <summary>
        /// Changing the ID only notifies; it does not raise a curve update, since renumbering does
        /// not move the curve.
        /// </summary>
        protected void _SetID(int value)
        {
            id = value;
            IvProp("ID");
        }
        /// <summary>
        /// Notifies first, then asks the parent for a curve update; a point without a parent only
        /// notifies.
        /// </summary>
        protected void _SetX(int value)
        {
            x = value;
            IvProp("X");
            if (parent != null)
                parent.CurveUpdate();
        }
        protected void _SetY(int value)
        {
            y = value;
            IvProp("Y");
            if (parent != null)
                parent.CurveUpdate();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void IvProp(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
    /// <summary>
    /// MidParamsView.xaml 的交互逻辑
    /// </summary>
    public partial class MidParamsView : UserControl
    {
        public MidParamsView()
        {
            InitializeComponent();
        }

        public MidParams Params
        {
            get { return (MidParams)GetValue(ParamsProperty); }
            set { SetValue(ParamsProperty, value); }
        }
        public static readonly DependencyProperty ParamsProperty
            = DependencyProperty.Register("Params",
            typeof(MidParams), typeof(MidParamsView),
            new PropertyMetadata(null, OnPropertyChanged_Params));
        static void OnPropertyChanged_Params(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is MidParamsView))
                return;
            ((MidParamsView)d).OnParamsChanged(e);
        }
        protected virtual void OnParamsChanged(DependencyPropertyChangedEventArgs e) { }

        public MidParamsMidPoint MidPoint
        {
            get { return (MidParamsMidPoint)GetValue(MidPointProperty); }
            set { SetValue(MidPointProperty, value); }
        }
        public static readonly DependencyProperty MidPointProperty
            = DependencyProperty.Register("MidPoint",
            typeof(MidParamsMidPoint), typeof(MidParamsView),
            new PropertyMetadata(null, OnPropertyChanged_MidPoint));
        static void OnPropertyChanged_MidPoint(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is MidParamsView))
                return;
            ((MidParamsView)d).OnMidPointChanged(e);
        }
        protected virtual void OnMidPointChanged(DependencyPropertyChangedEventArgs e) { }

        private void MI_AddLeft_Click(object sender, RoutedEventArgs e)
        {
            Params.AddLeft(MidPoint);
        }

        private void MI_AddRight_Click(object sender, RoutedEventArgs e)
        {
            Params.AddRight(MidPoint);
        }

        private void MI_Remove_Click(object sender, RoutedEventArgs e)
        {
            Params.Remove(MidPoint);
        }

        /// <summary>
        /// Mirrors the preconditions of the edit methods: adding to the left needs a point before,
        /// adding to the right needs a point after, and removal is allowed only for interior points
        /// so both ends stay in place.
        /// </summary>
        private void CM_RightButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MI_AddLeft.IsEnabled = (MidPoint != null && MidPoint.ID > 0);
            MI_AddRight.IsEnabled = (MidPoint != null && MidPoint.ID + 1 < Params.MidPoints.Count());
            MI_Remove.IsEnabled = (MidPoint != null && MidPoint.ID > 0 && MidPoint.ID + 1 < Params.MidPoints.Count());
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (!(e.Row.DataContext is MidParamsMidPoint))
                return;
            var p = (MidParamsMidPoint)e.Row.DataContext;
        }
    }
}
