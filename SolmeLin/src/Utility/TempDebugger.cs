using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SolmeLin.Utility
{
    /// <summary>
    /// A simple debug trace through System.Diagnostics.Trace. Lines written inside a branch are
    /// indented and tagged with the branch name. Branches are kept per thread, so parallel tasks
    /// each open and close their own.
    /// </summary>
    public static class TempDebugger
    {
        [ThreadStatic]
        private static Stack<string> branches;

        private static Stack<string> Branches
        {
            get { return branches ?? (branches = new Stack<string>()); }
        }

        public static void WriteLine(string message)
        {
            string prefix = new string(' ', Branches.Count * 2);
            if (Branches.Count > 0) prefix += "[" + Branches.Peek() + "] ";
            Trace.WriteLine(prefix + message);
        }

        public static void WriteLineWithDate(string message)
        {
            WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, message));
        }

        /// <summary>
        /// Opens a branch on this thread; the lines until CloseBranch are written inside it.
        /// </summary>
        public static void CreateBranch(string name)
        {
            WriteLine(name + " {");
            Branches.Push(name);
        }

        /// <summary>
        /// Closes the innermost branch of this thread; does nothing when none is open.
        /// </summary>
        public static void CloseBranch()
        {
            if (Branches.Count == 0) return;
            Branches.Pop();
            WriteLine("}");
        }
    }
}
