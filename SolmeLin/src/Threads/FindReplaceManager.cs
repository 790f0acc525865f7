/*
 * Polls the find and replace windows from a timer thread. When a window flags that its input or
 * replacement text changed, it runs that window's matching update method on the window's own
 * dispatcher.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace SolmeLin.Threads
{
    public class FindReplaceManager : TimerThreadManager
    {
        private InteractionFacade parent;
        public InteractionFacade Parent
        {
            get
            {
                return parent;
            }
        }

        public FindReplaceManager(InteractionFacade _parent) : base("查找/替换输入更新", false, true)
        {
            parent = _parent;
            TimeSpan = 200;
        }

        protected override void Handle()
        {
            // Any exception, for instance when WNDReplace or WNDFind is null, ends the pass
            // silently and skips the checks that were still to come.
            try
            {
                if (Parent.WNDReplace.InputChanged)
                {
                    // Dispatcher.Invoke is synchronous, so this thread waits until the UI has run
                    // the update at Background priority, behind pending input and rendering work.
                    Parent.WNDReplace.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        Parent.WNDReplace.TB_Input_Update();
                    }));
                }
                if (Parent.WNDReplace.ReplaceChanged)
                {
                    Parent.WNDReplace.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        Parent.WNDReplace.TB_Change_Update();
                    }));
                }
                if (Parent.WNDFind.InputChanged)
                {
                    Parent.WNDFind.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        Parent.WNDFind.TB_Input_Update();
                    }));
                }
            }
            catch(Exception)
            {
            }
        }
    }
}
