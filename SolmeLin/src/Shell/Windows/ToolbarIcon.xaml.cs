/*
 * Shows one toolbar icon that switches between an enabled and a disabled picture as the element it
 * is attached to becomes enabled or disabled. A static constructor loads two parallel tables of
 * bitmaps from application pack resources once. Each instance picks its pair from those tables by
 * the integer id passed to its constructor. The constructor sizes both images, subscribes to the
 * parent's IsEnabledChanged event and calls Update once, so the first picture shown already
 * matches the parent's state. After that, each change of the parent's IsEnabled goes through
 * OnParentIsEnabledChanged into Update, which keeps exactly one of the two images visible; the
 * only shared state is the two static arrays, which instances read but never write.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// ToolbarIcon.xaml 的交互逻辑
    /// </summary>
    public partial class ToolbarIcon : UserControl
    {
        /// <summary>
        /// Bitmaps shown while the parent is enabled, indexed by icon id. Because the array is
        /// static, every ToolbarIcon shares the same image objects instead of loading its own
        /// copies. It is filled once in the static constructor and not reassigned anywhere else in
        /// this class.
        /// </summary>
        private static ImageSource[] EnableImageSources;
        /// <summary>
        /// Bitmaps shown while the parent is disabled, indexed by the same ids as
        /// EnableImageSources. The constructor reads both arrays with one id, so they must keep the
        /// same length and order: entry i here has to be the disabled counterpart of entry i there.
        /// </summary>
        private static ImageSource[] DisableImageSources;
        /// <summary>
        /// Runs once, before the first ToolbarIcon is created or any static member is used, and
        /// builds both image tables. If creating any BitmapImage throws, the type initializer
        /// fails. Every later use of ToolbarIcon then throws TypeInitializationException wrapping
        /// the first error, so a bad resource path surfaces as that wrapper rather than at the line
        /// that caused it.
        /// </summary>
        static ToolbarIcon()
        {
            EnableImageSources = new ImageSource[]{
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/New_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Open_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Save_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Undo_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Redo_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Cut_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Copy_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Paste_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Compile_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Download_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Upload_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Simulate_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Monitor_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ZoomIn_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ZoomOut_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Ladder_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Inst_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Comment_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ComSet_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/SysSet_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/PlcSet_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/RR_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/R_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/CC_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/C_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/NN_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/N_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/EleInit_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/EleList_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Proj_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ErrorList_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/MonList_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Brpo_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/VBrpo_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Delete_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/SelectAll_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Find_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Replace_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Edit_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/MergeN_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/SplitN_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Expand_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ExpandAll_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Collapse_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/CollapseAll_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Start_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Pause_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Stop_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Now_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Step1_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Step2_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Step3_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/CNS_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ENG_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Help_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Check_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/LadderCheck_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FuncCheck_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/SFCCheck_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/SFC_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Modbus_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Set_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/TextMode_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/LineUp_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/LineDown_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/LineLeft_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/LineRight_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/PushUp_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/PushDown_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/PushLeft_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/PushRight_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Compare_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Export_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Import_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Rename_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Close_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Add_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/VTend_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/LockView_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/QAdd_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/DeleteAll_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ExWnd_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Slow_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Quick_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/MoniStr_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Arg_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/RiseEdge_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDAnd.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDOr.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRect.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDBranch.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDLineDown.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDLineRight.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDAddRow.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDAddColumn.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDAddNetwork.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/BLChange.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/BLRemove.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/BLUp.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/BLDown.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRemoveRow.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRemoveColumn.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRemoveNetwork.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDShowAddress.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDShowLabel.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDShowBoth.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDLineUp.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDLabelTable.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDDiagramComment.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDNetworkComment.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRectAdd.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRectRemove.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRectNot.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRectMep.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Print_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/PrintPreview_En.png"))
            };
            // Built in the same order as EnableImageSources and with the same number of entries,
            // 116 in each, so valid ids run from 0 to 115 in both tables. For example, id 2 maps
            // to Save_Dis.png here and to Save_En.png in the enabled table.
            DisableImageSources = new ImageSource[]{
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/New_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Open_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Save_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Undo_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Redo_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Cut_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Copy_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Paste_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Compile_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Download_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Upload_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Simulate_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Monitor_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ZoomIn_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ZoomOut_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Ladder_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Inst_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Comment_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ComSet_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/SysSet_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/PlcSet_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/RR_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/R_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/CC_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/C_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/NN_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/N_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/EleInit_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/EleList_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Proj_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ErrorList_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/MonList_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Brpo_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/VBrpo_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Delete_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/SelectAll_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Find_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Replace_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Edit_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/MergeN_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/SplitN_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Expand_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ExpandAll_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Collapse_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/CollapseAll_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Start_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Pause_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Stop_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Now_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Step1_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Step2_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Step3_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/CNS_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ENG_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Help_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Check_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/LadderCheck_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FuncCheck_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/SFCCheck_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/SFC_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Modbus_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Set_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/TextMode_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/LineUp_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/LineDown_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/LineLeft_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/LineRight_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/PushUp_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/PushDown_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/PushLeft_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/PushRight_En.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Compare_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Export_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Import_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Rename_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Close_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Add_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/VTend_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/LockView_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/QAdd_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/DeleteAll_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/ExWnd_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Slow_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Quick_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/MoniStr_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Arg_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/RiseEdge_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDAnd_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDOr_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRect_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDBranch_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDLineDown_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDLineRight_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDAddRow_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDAddColumn_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDAddNetwork_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/BLChange_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/BLRemove_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/BLUp_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/BLDown_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRemoveRow_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRemoveColumn_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRemoveNetwork_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDShowAddress_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDShowLabel_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDShowBoth_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDLineUp_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDLabelTable_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDDiagramComment_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDNetworkComment_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRectAdd_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRectRemove_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRectNot_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/FBDRectMep_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/Print_Dis.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/Image/Toolbar/PrintPreview_Dis.png"))
            };
        }
        /// <summary>
        /// Creates the icon for slot _id and ties it to _parent, whose enabled state decides which
        /// picture is shown. _width and _height default to -1, which means leave the images'
        /// current size; only values above zero are applied. Example: new ToolbarIcon(button, 2,
        /// 16) shows the Save pair at width 16 and leaves the height untouched. _parent must not be
        /// null, because the constructor dereferences it when subscribing and again in Update.
        /// </summary>
        public ToolbarIcon(FrameworkElement _parent, int _id, int _width = -1, int _height = -1)
        {
            // Must run first, because it creates the IM_Enable and IM_Disable elements from the
            // markup and every later line of the constructor writes to them.
            InitializeComponent();
            // Kept so Update can read parent.IsEnabled on every call, and so callers can get the
            // element back through ViewParent.
            parent = _parent;
            // The id is used without a range check. A value below 0 or past the end of the tables
            // makes the next line throw IndexOutOfRangeException, before the event subscription
            // further down is made.
            id = _id;
            // Each image gets its source only here. After construction the icon never changes
            // pictures; it only switches which of the two is visible.
            IM_Enable.Source = EnableImageSources[id];
            // Taken from the same index as the enabled image, which is why the two tables must
            // stay aligned entry for entry.
            IM_Disable.Source = DisableImageSources[id];
            // The disabled picture is also drawn at half opacity, so it looks dimmer than its
            // bitmap alone. The enabled picture keeps full opacity.
            IM_Disable.Opacity = 0.5;
            // A width of 0 or below, including the default -1, skips this block and leaves both
            // images at their existing width.
            if (_width > 0)
            {
                // Both images get the same width, so the control keeps the same footprint
                // whichever picture is visible.
                IM_Enable.Width = _width;
                IM_Disable.Width = _width;
            }
            // Follows the same rule as the width: only a positive height is applied. The two
            // checks are independent, so passing only a width changes just that dimension.
            if (_height > 0)
            {
                // Both images get the same height, for the same reason as the width.
                IM_Enable.Height = _height;
                IM_Disable.Height = _height;
            }
            // Subscribes before the first Update, so no later change of the parent's state is
            // missed. IsEnabledChanged reports changes only, never the starting value, which is
            // why the constructor calls Update itself right after. WPF derives IsEnabled from
            // ancestors as well, so this also fires when an ancestor of the parent is enabled or
            // disabled.
            parent.IsEnabledChanged += OnParentIsEnabledChanged;
            // Sets the initial visibility from the parent's current IsEnabled. Without this call,
            // the images would keep whatever visibility they started with until the parent's state
            // first changed.
            Update();
        }
        #region Attributes
        /// <summary>
        /// The element whose IsEnabled drives which picture is shown; it is assigned only in the
        /// constructor.
        /// </summary>
        private FrameworkElement parent;
        /// <summary>
        /// Read-only access to the element passed to the constructor, so callers can find which
        /// control this icon belongs to.
        /// </summary>
        public FrameworkElement ViewParent
        {
            get { return parent; }
        }
        /// <summary>
        /// Index into both image tables, fixed once the constructor has run.
        /// </summary>
        private int id;
        /// <summary>
        /// Read-only. Showing a different icon means creating a new instance, because the image
        /// sources are assigned only in the constructor.
        /// </summary>
        public int ID
        {
            get { return id; }
        }
        #endregion

        #region Function
        /// <summary>
        /// Handler for the parent's IsEnabledChanged. It ignores sender and the old and new values
        /// carried in e, and lets Update re-read parent.IsEnabled, so the result always reflects
        /// the parent's current state.
        /// </summary>
        private void OnParentIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Delegates to Update, so the first display and every later change go through the same
            // logic.
            Update();
        }
        /// <summary>
        /// Public, so outside code can force a refresh. Repeated calls are harmless because it only
        /// sets visibility from the current state. It reads the parent's IsEnabled, not this
        /// control's own IsEnabled.
        /// </summary>
        public void Update()
        {
            // Hidden, unlike Collapsed, keeps the image's layout space, so switching pictures does
            // not resize the icon or shift neighbouring items. Example: with the parent enabled,
            // IM_Enable becomes Visible and IM_Disable becomes Hidden.
            IM_Enable.Visibility = parent.IsEnabled ? Visibility.Visible : Visibility.Hidden;
            // The exact inverse of the line above, so exactly one image is visible at any moment.
            // With the parent disabled, IM_Enable is Hidden and IM_Disable is Visible at half
            // opacity.
            IM_Disable.Visibility = parent.IsEnabled ? Visibility.Hidden : Visibility.Visible;
        }
        #endregion
    }
}
