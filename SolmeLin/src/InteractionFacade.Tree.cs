using System.Linq;
using SolmeLin.Core.Models;
using SolmeLin.Dock.Interface;
using SolmeLin.Shell.Dialogs;
using SolmeLin.Shell.Windows;

namespace SolmeLin
{
    /// <summary>
    /// 工程树的命令（项目属性、系统变量替换、创建带参数的函数、创建梯形图函数块），
    /// 以及双击打开的Modbus表、顺控图、元件清单和软元件初始化
    /// </summary>
    public partial class InteractionFacade
    {
        #region 双击打开
        private ElementInitializeWindow wndeleinit;

        /// <summary>
        /// 软元件初始化窗口，打印时读其中的软元件；第一次用到时建立，关闭工程时随标签页释放后重建
        /// </summary>
        public ElementInitializeWindow WNDEleInit
        {
            get
            {
                // A window whose TabControl is null is discarded and rebuilt, which also covers
                // the first use.
                if (wndeleinit?.TabControl == null) wndeleinit = new ElementInitializeWindow(tcmain);
                return wndeleinit;
            }
        }

        /// <summary>双击没有在OnTreeEvent中列出的结点</summary>
        private void OpenTreeItem(QuickTreeViewInfo item)
        {
            switch (item.Type)
            {
                // For a folder node RelativeObject is not a ModbusModel, so the page opens without
                // changing the selected table.
                case QuickTreeViewInfo.Types.ModbusFolder:
                case QuickTreeViewInfo.Types.Modbus:
                    ShowModbus(item.RelativeObject as ModbusModel);
                    break;
                case QuickTreeViewInfo.Types.SFCEditor:
                    if (item.RelativeObject is SFCLadderViewModel sfc) tcmain.ShowItem(sfc);
                    break;
                case QuickTreeViewInfo.Types.ElementList:
                    ShowElementList();
                    break;
                case QuickTreeViewInfo.Types.ElementInitialize:
                    ShowElementInitialize();
                    break;
            }
        }

        /// <summary>打开工程的Modbus表页，table不为空时编辑这张表</summary>
        public ModbusTableViewModel ShowModbus(ModbusModel table)
        {
            if (mdProj == null) return null;
            // The project's existing Modbus view is reused so that there is only one page.
            var view = mdProj.Modbus.View ?? new ModbusTableViewModel(tcmain, mdProj.Modbus);
            tcmain.ShowItem(view);
            // A null table keeps the page's current selection.
            if (table != null) view.Current = table;
            return view;
        }

        /// <summary>打开元件清单</summary>
        public void ShowElementList()
        {
            if (mdProj == null) return;
            // At most one element list tab exists. An open one is brought forward.
            tcmain.ShowItem(tcmain.TabItems.OfType<ElementListWindow>().FirstOrDefault() ?? new ElementListWindow(tcmain));
        }

        /// <summary>打开软元件初始化窗口</summary>
        public void ShowElementInitialize()
        {
            if (mdProj == null) return;
            // The window is updated from the current project before it is shown.
            WNDEleInit.Update();
            tcmain.ShowItem(WNDEleInit);
        }
        #endregion

        #region 右键菜单的命令
        /// <summary>工程树右键菜单发出的命令</summary>
        private void OnTreeCommand(ProjectTreeViewEventArgs e)
        {
            switch (e.Type)
            {
                case ProjectTreeViewOpenTypes.Property:
                    ShowProjectPropertyDialog();
                    break;
                case ProjectTreeViewOpenTypes.Convert:
                    ShowReplace(e.Item.Text);
                    break;
                case ProjectTreeViewOpenTypes.CreateParamsFuncBlock:
                    if (e.RelativeObject is LadderUnitModel.Types type) CreateParamsFuncBlock(type);
                    break;
                case ProjectTreeViewOpenTypes.CreateLadderFuncBlock:
                    CreateLadderFuncBlock(e.Item);
                    break;
            }
        }

        /// <summary>工程属性对话框，确定后写回工程</summary>
        public void ShowProjectPropertyDialog()
        {
            if (mdProj == null) return;
            new ProjectPropertyDialog(this) { Owner = wndMain }.ShowDialog();
            wndMain.UpdateTitle();
        }

        /// <summary>系统变量替换：打开替换面板，查找的文字为该软元件（如SM0），替换为输入的文字</summary>
        public void ShowReplace(string text)
        {
            // This requires InitializeThreads to have created the replace window.
            wndreplace.TB_Input.Text = text;
            // The dock panel is the replace window's parent. It is floated and then shown.
            var panel = (IDockContent)wndreplace.Parent;
            dockmanager.Float(panel);
            dockmanager.Show(panel);
        }

        /// <summary>
        /// 创建带参数的函数：新函数块以指令名命名（重名时加序号），其中一个与函数块同名的函数，
        /// 参数为指令传给函数的各操作数（名称除外），然后打开它
        /// </summary>
        public void CreateParamsFuncBlock(LadderUnitModel.Types type)
        {
            if (mdProj == null) return;
            var format = LadderUnitModel.Formats[(int)type];
            string name = format.Name;
            // Suffixes are tried until the name is free. For example, if X and X_1 exist, the
            // block is named X_2.
            for (int i = 1; mdProj.FuncBlocks.Any(f => f.Name == name); i++)
                name = string.Format("{0}_{1}", format.Name, i);
            // Operands of type Invalid are left out. Each parameter is a pointer, for example a
            // bit operand a becomes "BIT* a".
            var args = format.Formats.Where(f => f.Type != ValueModel.Types.Invalid).Select(f => string.Format("{0}* {1}", CTypeName(f.Type), f.Name));
            // The result looks like "void X(BIT* a, WORD* b)\n{\n}\n".
            var funcblock = new FuncBlockModel(mdProj, name, string.Format("void {0}({1})\n{{\n}}\n", name, string.Join(", ", args)), false);
            mdProj.FuncBlocks.Add(funcblock);
            ShowFuncBlock(funcblock);
        }

        /// <summary>操作数类型在函数块中的C类型名</summary>
        private static string CTypeName(ValueModel.Types type)
        {
            // The order of the checks matters: bit first, then float, then double word. Every
            // other type is WORD.
            if (type == ValueModel.Types.Bit) return "BIT";
            if (ValueModel.FloatTypes.Contains(type)) return "FLOAT";
            return ValueModel.DoubleWordTypes.Contains(type) ? "DWORD" : "WORD";
        }

        /// <summary>
        /// 创建梯形图函数块：在函数块文件夹中新建函数块（工程树给出不重复的名称，不进入重命名），
        /// 其中一个与它同名、没有参数的函数，梯形图用CALLM调用；然后打开它
        /// </summary>
        public void CreateLadderFuncBlock(QuickTreeViewInfo folder)
        {
            if (mdProj == null) return;
            // Selecting the folder first makes AddNewFuncBlock add the block inside it.
            ptview.LB_Main.SelectedItem = folder;
            ptview.AddNewFuncBlock();
            // The new block is the last one in the list.
            var funcblock = mdProj.FuncBlocks.Last();
            // 函数以函数块此时的名称命名，所以不在树中改名
            ((QuickTreeViewInfo)funcblock.QTVItem).RenameClose();
            funcblock.Code = string.Format("void {0}(void)\n{{\n}}\n", funcblock.Name);
            // The tree item is rebuilt so that it shows the new function.
            ptview.Rebuild((QuickTreeViewInfo)funcblock.QTVItem, funcblock);
            ShowFuncBlock(funcblock);
        }
        #endregion
    }
}
