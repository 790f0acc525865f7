/*
 * Decides at start-up how the editor runs, based on the parent process and the arguments. When the
 * parent's name contains one of four host tool names, it builds a SamDrawStartInfo from four
 * positional arguments and the inherited standard handles. It then prepares the project file under
 * LadderPath. For a new project it writes a placeholder .ssr, answers on the output pipe and
 * exits; for the open codes it picks the .ssp or .ssr to open and deletes the other. Otherwise all
 * arguments together name the file to open. The window runs in this process for a devenv parent, a
 * host launch or an administrator; any other launch restarts the program elevated.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SolmeLin.Utility;
using SolmeLin.Core.Models;
using SolmeLin.Threads;
using System.Runtime.InteropServices;

namespace SolmeLin.AppMain
{
    public static class StartPoint
    {
        /// <summary>
        /// Win32 identifiers for GetStdHandle: -10 selects standard input and -11 standard output,
        /// the two that Main reads for a host launch.
        /// </summary>
        public const int STD_INPUT_HANDLE = -10;
        public const int STD_OUTPUT_HANDLE = -11;
        public const int STD_ERROR_HANDLE = -12;

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetStdHandle(int nStdHandle);
        /// <summary>
        /// With CharSet.Ansi the string is marshalled as ANSI bytes, and nNumberOfBytesToWrite
        /// counts bytes of that marshalled buffer, not characters.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern int WriteFile(IntPtr hFile, string lpBuffer, int nNumberOfBytesToWrite, ref int lpNumberOfBytesWrite, IntPtr lpOverlapped);
        /// <summary>
        /// Parent detection upper-cases the process name before matching, so the host names match
        /// whatever their case. A null parent, or one whose name matches none of them, falls
        /// through to the plain-launch branch.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            //获取父进程
            var parent = SolmeLin.Utility.Extensions.ProcessExtensions.GetCurrentParent();
            //是否由SAMTOOL启动
            if (parent?.ProcessName?.ToUpper()?.Contains("SATOOL") == true
                || parent?.ProcessName?.ToUpper()?.Contains("SKTOOL") == true
                || parent?.ProcessName?.ToUpper()?.Contains("HFTOOL") == true
                || parent?.ProcessName?.ToUpper()?.Contains("HMIMANAGER") == true)
            {
                // Both launch paths create a fresh SolmeLinStartInfo. Only this path also sets
                // App.SamDrawStartInfo, and later code, here and in StdPipeManager, tests that for
                // null to tell a host launch apart.
                App.SolmeLinStartInfo = new SolmeLinStartInfo();
                //SamDraw的启动信息存放到App.SamDrawStartInfo中
                SamDrawStartInfo info = new SamDrawStartInfo();
                //是否由SKTOOL启动
                if(parent?.ProcessName?.ToUpper()?.Contains("SKTOOL") == true
                     || parent?.ProcessName?.ToUpper()?.Contains("HMIMANAGER") == true)
                {
                    //是SKTOOL则打上标记
                    info.IsSKTOOL = true;
                }
                else
                {
                    info.IsSKTOOL = false;
                }
                info.Process = parent;
                // A host must pass at least four arguments: a numeric code, a numeric language,
                // the project name and the HMI device name. Fewer throw IndexOutOfRangeException,
                // and a non-numeric code throws FormatException, before any window exists.
                info.Code = (SamDrawCode)int.Parse(args[0]);
                info.Language = (SamDrawLanguage)int.Parse(args[1]);
                info.ProjectName = args[2];
                info.HMIDeviceName = args[3];
                // The inherited standard input and output handles become the host channel:
                // StdPipeManager polls HIPipe for commands and writes its replies to HOPipe.
                info.HIPipe = GetStdHandle(STD_INPUT_HANDLE);
                info.HOPipe = GetStdHandle(STD_OUTPUT_HANDLE);
                App.SamDrawStartInfo = info;
                // Both candidate paths share folder and project name and differ only in extension.
                // For ProjectName Demo they are LadderPath\Demo.ssp and LadderPath\Demo.ssr.
                string dp = string.Format("{0}\\{1}.{2}", info.LadderPath, info.ProjectName, "ssp");
                string sp = string.Format("{0}\\{1}.{2}", info.LadderPath, info.ProjectName, "ssr");
                // RNew creates only when neither file exists. If either is already there, the
                // process ends without opening a window; otherwise it carries on exactly as
                // NewProject.
                if(info.Code == SamDrawCode.RNew)
                {
                    if (System.IO.File.Exists(dp) || System.IO.File.Exists(sp))
                    {
                        return;
                    }
                    info.Code = SamDrawCode.NewProject;
                }
                switch (info.Code)
                {
                    // NewProject writes an .ssr holding the single line New, and File.Create
                    // replaces any file already there. It then reports completion with ENDSAM,
                    // whose six characters match the count 6, and returns without starting the UI.
                    case SamDrawCode.NewProject:
                        {
                            //Respond To SKTool
                            int wrb = 0;
                            //新建工程
                            //在不同的目录下创建了文本形式的工程文件
                            System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.File.Create(sp));
                            sw.WriteLine("New");
                            sw.Close();
                            StdPipeManager.WriteFile(info.HOPipe, StdPipeManager.PLC_EXIT_CODE, 6, ref wrb, IntPtr.Zero);
                        }
                        return;
                    // The three open codes differ only later, in StdPipeManager.Started; here each
                    // of them just settles which file App opens, creating a placeholder .ssr when
                    // neither exists.
                    case SamDrawCode.ROpen:
                    case SamDrawCode.ROpenRCompile:
                    case SamDrawCode.ROpenRSave:
                        {
                            //先在工程目录中寻找ssp文件，如果没有再寻找ssr文件，如果没有则创建一个文本文件ssr
                            //用于保证有工程文件可以打开，同时只会打开(ssp)和(ssr)中的其中一个
                            if (System.IO.File.Exists(dp))
                            {
                                App.AutoOpenFileFullPath = dp;
                            }
                            else if(System.IO.File.Exists(sp))
                            {
                                App.AutoOpenFileFullPath = sp;
                            }
                            else
                            {
                                System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.File.Create(sp));
                                sw.WriteLine("New");
                                sw.Close();
                                App.AutoOpenFileFullPath = sp;
                            }
                            //如果打开的是(ssp)格式，则删除文本格式(ssr)文件
                            if (App.AutoOpenFileFullPath?.Equals(dp)==true && System.IO.File.Exists(sp))
                            {
                                // Deleting the other format leaves exactly the chosen file on
                                // disk, so when both existed the .ssp is kept and the .ssr
                                // removed.
                                System.IO.File.Delete(sp);
                            }
                            //如果打开的是文本格式并且存在(ssp)格式文件，则删除(ssp)格式文件
                            if (App.AutoOpenFileFullPath?.Equals(sp) == true && System.IO.File.Exists(dp))
                            {
                                System.IO.File.Delete(dp);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // A plain launch rejoins the arguments with single spaces, so an unquoted path
                // split into My and Proj.ssr becomes My Proj.ssr again. No arguments give an empty
                // string.
                App.SolmeLinStartInfo = new SolmeLinStartInfo( );
                App.AutoOpenFileFullPath = string.Join(" ", args); 
            }
            // For host launches, every non-null format whose Outline is INTINDIRECT is marked
            // unused before the app starts; plain launches leave the formats as they are.
            if (App.SamDrawStartInfo != null)
            {
                foreach(var f in LadderUnitModel.Formats)
                {
                    if (f != null)
                    {
                        if(f.Outline == LadderUnitModel.Outlines.INTINDIRECT)
                        {
                            f.IsUsed = false;
                        }
                    }
                }
            }
            //检查父进程是否是Visual Studio
            //如果不是则检查是否是以管理员身份运行
            if (parent?.ProcessName?.Equals("devenv") == true || App.SamDrawStartInfo != null || CheckPrincipal())
            {
                // Reached when the parent is devenv, a host started the process, or the user is an
                // administrator. Because of short-circuiting, CheckPrincipal runs only when the
                // first two tests fail.
                new App().Run();
            }
            //以管理员身份运行
            else
            {
                // The same executable is started again with the runas verb and the open path
                // wrapped in quotes as one argument. This instance then ends without showing a
                // window.
                var startInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = System.Windows.Forms.Application.ExecutablePath,
                    Arguments = string.Format("\"{0}\"", App.AutoOpenFileFullPath),
                    Verb = "runas"
                };
                // Process.Start throws Win32Exception when the elevated start does not happen, for
                // instance when the consent prompt is declined. It is caught, so the program then
                // simply exits.
                try
                {
                    System.Diagnostics.Process.Start(startInfo);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                }
            }
        }
        /// <summary>
        /// 检查当前用户是否是管理员
        /// </summary>
        /// <returns>是否是管理员的状态信息</returns>
        private static bool CheckPrincipal()
        {
            // The role check uses the running process's token, so under UAC an administrator who
            // is not elevated gets false, which leads Main to the runas restart.
            var logon = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());
            return logon.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }
    }
}
