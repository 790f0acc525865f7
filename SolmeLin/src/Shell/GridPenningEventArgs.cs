using System;
using System.Windows;

namespace SolmeLin.Shell
{
    /// <summary>
    /// GridPenning redraws the whole control on every EntityChanged, whatever the Action.
    /// </summary>
    public enum GridPenningEntityChangedAction
    {
        /// <summary>全部重画</summary>
        Reset,
        /// <summary>在区域内补画新的线段</summary>
        DrawLines
    }

    public delegate void GridPenningEntityChangedEventHandler(object sender, GridPenningEntityChangedEventArgs e);
    public delegate void GridPenningSizeChangedEventHandler(object sender, GridPenningSizeChangedEventArgs e);

    /// <summary>
    /// 图元变化：受影响的区域、图元和处理方式
    /// </summary>
    public class GridPenningEntityChangedEventArgs : EventArgs
    {
        public Rect Rect { get; private set; }
        public IGridPenningEntity[] Entities { get; private set; }
        public GridPenningEntityChangedAction Action { get; private set; }

        /// <summary>
        /// The entities array is kept as passed, not copied.
        /// </summary>
        public GridPenningEntityChangedEventArgs(Rect _rect, IGridPenningEntity[] _entities, GridPenningEntityChangedAction _action)
        {
            Rect = _rect;
            Entities = _entities;
            Action = _action;
        }
    }

    /// <summary>
    /// 坐标范围变化
    /// </summary>
    public class GridPenningSizeChangedEventArgs : EventArgs
    {
        public Rect OldRect { get; private set; }
        public Rect NewRect { get; private set; }

        public GridPenningSizeChangedEventArgs(Rect _oldrect, Rect _newrect)
        {
            OldRect = _oldrect;
            NewRect = _newrect;
        }
    }
}
