using System;
using System.ComponentModel;

using SolmeLin.Shell.Models;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 数据模型：属于一个父模型，可以关联一个视图
    /// </summary>
    public interface IModel : IDisposable, INotifyPropertyChanged
    {
        /// <summary>父模型，根模型为空</summary>
        IModel Parent { get; }
        /// <summary>关联的视图，未打开时为空</summary>
        IViewModel View { get; set; }
    }

    /// <summary>模型与视图的双向关联</summary>
    public static class ModelViews
    {
        /// <summary>换成新视图：旧视图若还指向本模型则解除，新视图指向本模型</summary>
        public static void Link(IModel model, ref IViewModel view, IViewModel value)
        {
            if (view == value) return;
            IViewModel old = view;
            // Cleared first, so if old.Core's setter calls back into Link, the equality check sees
            // null and returns.
            view = null;
            if (old != null && old.Core == model) old.Core = null;
            // Assigned before view.Core, so a call back with the same view stops at the equality
            // check.
            view = value;
            if (view != null && view.Core != model) view.Core = model;
        }
    }
}
