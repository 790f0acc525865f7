/*
 * Hosts one drawing visual as this Panel's only visual and logical child, pinned to the top-left
 * of the owning row canvas, behind the row's other children, with a fixed 18 by 600 size. Update
 * passes redraw requests on to that visual. For a selected row the redraw waits 50 ms on a
 * background task first. Dispose detaches and disposes the visual exactly once.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Threading;

namespace SolmeLin.Shell.Windows
{
    public class QuickTreeViewContainer : Panel, IDisposable
    {
        #region 构造函数

        private bool isdisposed;
        private QuickTreeViewItem parent;
        private QuickTreeViewInner content;
        public QuickTreeViewContainer(QuickTreeViewItem _parent)
        {
            parent = _parent;
            content = new QuickTreeViewInner(this);
            Panel.SetZIndex(this, -1);
            Canvas.SetTop(this, 0);
            Canvas.SetLeft(this, 0);
            this.AddVisualChild(content);
            this.AddLogicalChild(content);
            this.Height = 18;
            this.Width = 600;
            this.Background = Brushes.Transparent;
            this.Focusable = false;
        }

        #endregion

        #region Panel

        public bool IsDisposed
        {
            get { return isdisposed; }
        }

        public void Dispose()
        {
            // The flag is set before anything is torn down, so a second Dispose returns here
            // instead of removing an already removed child.
            if (isdisposed)
                return;
            isdisposed = true;
            this.RemoveVisualChild(content);
            this.RemoveLogicalChild(content);
            content?.Dispose();
            parent = null;
            content = null;
        }

        #endregion

        #region 公有成员

        public QuickTreeViewItem ViewParent
        {
            get { return parent; }
        }

        public QuickTreeViewInner ViewContent
        {
            get { return content; }
        }

        #endregion

        #region 继承成员以及父子容器显示关系

        protected override int VisualChildrenCount
        {
            get
            {
                // After Dispose content is null, and reporting zero children stops WPF from asking
                // GetVisualChild for it.
                if (content == null) return 0;
                return 1;
            }
        }
        protected override Visual GetVisualChild(int index)
        {
            // The index is ignored because there is never more than one child.
            return content;
        }

        #endregion

        #region 公共方法

        public void Update()
        {
            if(ViewParent?.Info?.IsSelected == true)
            {
                // A drawing visual may only be touched on its owning thread. The deferred path
                // therefore sleeps off the UI thread and then marshals back through
                // Dispatcher.Invoke. The ?. re-checks content, which Dispose may have cleared
                // during the 50 ms wait.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(50);
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        content?.Update();
                    }));
                });
            }
            else
            {
                content?.Update();
            }            
        }

        #endregion
    }
}
