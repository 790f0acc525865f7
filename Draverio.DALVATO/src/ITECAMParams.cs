/*
 * Describes a cam curve: its type and resolution, its key points, the mid points between two key
 * points, and its x and y bounds, raising CurveUpdated as well as property-change notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Draverio.DALVATO.Curves;

namespace Draverio.DALVATO
{
    public interface ITECAMParams : INotifyPropertyChanged
    {
        Enum_LineType CurveType { get; set; }

        int CurveResolution { get; set; }

        IList<KeyPoint> GetKeyPoints();

        IList<MidPoint> GetMidPoints(KeyPoint kp0, KeyPoint kp1);

        void GetDimension(out double x0, out double x1, out double y0, out double y1);

        ITECAMParams Create();

        ITECAMParams Clone();

        void Load(ITECAMParams that);

        event EventHandler CurveUpdated;
    }
}
