using System;
using System.IO;
using System.Linq;
using System.Windows;
using SolmeLin.Core.Models;
using SolmeLin.Core.Models.Converts.Delta;
using SolmeLin.Core.Models.Converts.FP;
using SolmeLin.Core.Models.Converts.KVS;
using SolmeLin.Core.Models.Converts.Step7;
using SolmeLin.Core.Models.Converts.XD;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Utility.Files.Delta;
using SolmeLin.Utility.Files.FP;
using SolmeLin.Utility.Files.KVS;
using SolmeLin.Utility.Files.Step7;
using SolmeLin.Utility.Files.XD;

namespace SolmeLin
{
    /// <summary>
    /// 导入其他品牌的工程：读入清单文件，转换到当前打开的工程中（没有打开的工程时先以文件名新建一个）
    /// </summary>
    public partial class InteractionFacade
    {
        /// <summary>保证有打开的工程，以导入文件的名称新建</summary>
        private ProjectModel EnsureImportProject(string filename)
        {
            // A new project takes the file name without extension, e.g. "line1.kvs" gives "line1".
            if (MDProj == null) CreateProject(Path.GetFileNameWithoutExtension(filename), null, null);
            return MDProj;
        }

        /// <summary>转换完成：刷新标题（工程已修改）</summary>
        private void EndImport()
        {
            // Marks the project modified so the title shows unsaved changes.
            MDProj?.InvokeModify(this);
            WNDMain?.UpdateTitle();
        }

        /// <summary>运行导入，读入或转换出错时提示并返回false</summary>
        private bool RunImport(Action job)
        {
            try
            {
                job();
                EndImport();
                return true;
            }
            catch (Exception e) when (e is FormatException || e is IOException || e is ArgumentException || e is InvalidOperationException)
            {
                LocalizedMessageBox.Show(e.Message, LocalizedMessageIcon.Warning, WNDMain);
                return false;
            }
        }

        /// <summary>
        /// 导入KVS：选择原机型，读入，在向导中设置转换，完成时创建临时软元件并转换
        /// </summary>
        public void ImportKVS(string filename)
        {
            var dialog = new KVSOpenDialog(Path.GetFileName(filename));
            dialog.Yes += (s, e) =>
            {
                KVSPLCType plctype = dialog.PLCType;
                dialog.Close();
                KVSProject origin = null;
                // Stops before the wizard when reading fails or yields nothing.
                if (!RunImport(() => origin = KVSListingReader.Read(filename, plctype)) || origin == null) return;
                var convert = new KVSConvertProject(origin);
                // Changing the target PLC type remaps the devices again.
                convert.PropertyChanged += (_s, _e) => { if (_e.PropertyName == "TargetPLCType") convert.AutoRemap(); };
                var wizard = new SamWizardDialog();
                var core = new SamWizardKVSCore(wizard, convert);
                wizard.Core = core;
                // The project is created only on Finish, so cancelling the wizard leaves no new
                // project.
                wizard.Finish += (_s, _e) => RunImport(() =>
                {
                    EnsureImportProject(filename);
                    // Temporary devices are created after the target project exists and before
                    // converting.
                    convert.AutoCreateValue();
                    convert.Convert();
                });
                // The core is disposed whenever the wizard closes, whether finished or cancelled.
                wizard.Closed += (_s, _e) => core.Dispose();
                wizard.ShowDialog();
            };
            dialog.No += (s, e) => dialog.Close();
            dialog.Closed += (s, e) => dialog.Dispose();
            dialog.ShowDialog();
        }

        /// <summary>
        /// 打开GXW文件：在对话框中选择工程类型、系列、机型和语言。本程序没有 GX 工程的读取与转换，
        /// 确定后提示所选的设置无法转换
        /// </summary>
        public void ImportGX(string filename)
        {
            var dialog = new GXWOpenDialog(Path.GetFileName(filename));
            dialog.Ensure += (s, e) =>
            {
                string choices = string.Join(" / ", dialog.GXProjectType, dialog.GXPLCSeries, dialog.GXPLCType, dialog.GXLanguage);
                dialog.Close();
                // Nothing is imported; only the choices are echoed back.
                LocalizedMessageBox.Show(string.Format("{0}（{1}）：没有可用的 GX 工程转换", Path.GetFileName(filename), choices), LocalizedMessageIcon.Warning, WNDMain);
            };
            dialog.Cancel += (s, e) => dialog.Close();
            dialog.Closed += (s, e) => dialog.Dispose();
            dialog.ShowDialog();
        }

        /// <summary>导入XD</summary>
        public bool ImportXD(string filename)
        {
            return RunImport(() =>
            {
                // The file is read before a project is created, so an unreadable file creates no
                // new project.
                var convert = new XDConvertProject(XDListingReader.Read(filename));
                EnsureImportProject(filename);
                convert.Convert();
            });
        }

        /// <summary>导入Delta</summary>
        public bool ImportDelta(string filename)
        {
            return RunImport(() =>
            {
                var convert = new DeltaConvertProject(DeltaListingReader.Read(filename));
                EnsureImportProject(filename);
                convert.Convert();
            });
        }

        /// <summary>导入FP</summary>
        public bool ImportFP(string filename)
        {
            return RunImport(() =>
            {
                // Read first, for the same reason as above.
                FPProject origin = FPListingReader.Read(filename);
                new FPConvertProject(origin, EnsureImportProject(filename)).Convert();
            });
        }

        /// <summary>导入Step7</summary>
        public bool ImportStep7(string filename)
        {
            return RunImport(() =>
            {
                var convert = new S7ConvertProject(S7ListingReader.Read(filename));
                // The target must be set before RemapInitialize and the network import.
                convert.Target = EnsureImportProject(filename);
                convert.RemapInitialize();
                ImportStep7Networks(convert);
            });
        }

        /// <summary>
        /// 每段程序成为一个梯形图（MAIN 为主程序），每个网络成为一个网络：网络注释为其说明，
        /// 每条语句保留原指令名、操作数按映射换成目标软元件，放在一行的最后一列
        /// </summary>
        public static void ImportStep7Networks(S7ConvertProject convert)
        {
            ProjectModel project = convert.Target;
            foreach (S7ConvertDiagram dia in convert.Diagrams)
            {
                // MAIN (any case) reuses the main diagram. Every other block becomes a new
                // diagram.
                if (dia.Source.Name.Equals("MAIN", StringComparison.OrdinalIgnoreCase))
                    dia.Target = project.MainDiagram;
                else
                {
                    dia.Target = new LadderDiagramModel(project, dia.Source.Name, false);
                    project.Diagrams.Add(dia.Target);
                }
                foreach (S7ConvertNetwork net in dia.Networks)
                {
                    // Appended after the existing networks. An empty network still gets one row.
                    var target = new LadderNetworkModel(dia.Target, dia.Target.NetworkCount, Math.Max(1, net.Source.Lines.Count), false);
                    target.Description = net.Source.Comment ?? string.Empty;
                    dia.Target.AddN(dia.Target.NetworkCount, target);
                    net.Target = target;
                    for (int y = 0; y < net.Source.Lines.Count; y++)
                    {
                        S7Network.Line line = net.Source.Lines[y];
                        var unit = LadderUnitModel.Create(target, LadderUnitModel.Types.UnknownBox);
                        // The instruction name comes first, followed by the operands mapped to
                        // target devices.
                        unit.Parse(new[] { line.Inst }.Concat(line.Args.Select(convert.Remap)).ToArray(), true, true);
                        // Each statement sits in the last column of its own row.
                        unit.X = Global.GlobalSetting.LadderXCapacity - 1;
                        unit.Y = y;
                        target.Add(unit);
                    }
                }
            }
        }
    }
}
