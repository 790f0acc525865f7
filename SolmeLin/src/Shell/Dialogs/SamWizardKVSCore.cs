/*
 * Builds the seven-page conversion wizard for a `KVSConvertProject` and decides whether the wizard
 * may close. There is a start page, then pages for model selection, device remapping, temporary
 * devices, system device remapping and unsupported instructions, then a finish page. Each middle
 * page and its content view are given the same project instance, so choices made in a view are
 * visible to the page's own checks. The first page becomes current once all pages are added.
 */
using SolmeLin.Core.Models.Converts.KVS;
using SolmeLin.Global;
using SolmeLin.Shell;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs
{
    public class SamWizardKVSCore : SamWizardCore
    {
        public SamWizardKVSCore(SamWizardDialog _parent, KVSConvertProject _project)
            : base(_parent)
        {
            project = _project;
            // Page IDs 0 to 6 match each page's position in `Pages`.
            Pages.Add(new SamWizardPage(this)
            {
                ID = 0,
                Name = "起始页面",
                Title = "PLC程序转换向导",
                Content = new SamWizardDocumentControl()
                {
                    Texts = new string[]
                    {
                        "此向导可以将其他品牌的PLC程序，转换成Contoso的PLC程序。",
                        "请点击【下一步】继续。"
                    },
                }
            });
            // The page and its view share the project: the view edits it, and the page can consult
            // it (the temporary-device page uses it in `CanSkip`).
            Pages.Add(new SamWizardKVSProjectPage(this)
            {
                ID = 1,
                Name = "选择型号",
                Title = "请确认原型号并选择转换型号",
                Core = project,
                Content = new SamWizardKVSProjectView()
                {
                    Core = project,
                }
            });
            Pages.Add(new SamWizardKVSRemapPage(this)
            {
                ID = 2,
                Name = "软元件转换",
                Title = "请设置软元件的转换",
                Core = project,
                Content = new SamWizardKVSRemapView()
                {
                    Core = project
                }
            });
            Pages.Add(new SamWizardKVSCreatePage(this)
            {
                ID = 3,
                Name = "临时软元件",
                Title = "请确认临时使用的软元件",
                Core = project,
                Content = new SamWizardKVSCreateView()
                {
                    Core = project
                }
            });
            Pages.Add(new SamWizardKVSSystemRemapPage(this)
            {
                ID = 4,
                Name = "系统软元件转换",
                Title = "请确认系统软元件的转换",
                Core = project,
                Content = new SamWizardKVSSystemRemapView()
                {
                    Core = project
                }
            });
            Pages.Add(new SamWizardKVSUnsupportedInstructionPage(this)
            {
                ID = 5,
                Name = "不支持的指令",
                Title = "不支持的指令",
                Core = project,
                Content = new SamWizardKVSUnsupportedInstructionView()
                {
                    Core = project
                }
            });
            Pages.Add(new SamWizardPage(this)
            {
                ID = 6,
                Name = "完成页面",
                Title = "PLC程序转换向导",
                Content = new SamWizardDocumentControl()
                {
                    Texts = new string[]
                    {
                        "转换完成。请点击【完成】以关闭界面。"
                    }
                }
            });
            // Set last so the first page is current only after the full list exists.
            Current = Pages[0];
        }
        public override void Dispose()
        {
            // Base cleanup runs first; then the project reference is dropped.
            base.Dispose();
            project = null;
        }
        #region 成员
        KVSConvertProject project;
        #endregion

        #region 属性
        public KVSConvertProject Project
        {
            get { return project; }
        }
        #endregion

        #region 方法
        public override bool CanExit()
        {
            // The `&&` short-circuits: `base.CanExit` is asked only after the user answers Yes,
            // and any other answer keeps the wizard open.
            return
                SolmeLin.Utility.App.IFParent.ShowYesNo("关闭此向导将中止程序转换。\n确定要关闭吗？", string.Empty, Parent) == LocalizedMessageResult.Yes &&
                base.CanExit();
        }
        #endregion
    }
}
