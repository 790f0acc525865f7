/*
 * Temporary-device page of the conversion wizard; it holds the project so it can decide whether
 * the page is skipped.
 */
using SolmeLin.Core.Models.Converts.KVS;
using SolmeLin.Global;
using SolmeLin.Shell;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SolmeLin.Shell.Dialogs
{
    public class SamWizardKVSCreatePage : SamWizardPage
    {
        public SamWizardKVSCreatePage(SamWizardCore _core)
            : base(_core) { }
        #region 成员
        KVSConvertProject core;
        #endregion

        #region 属性
        public KVSConvertProject Core
        {
            get { return core; }
            set { core = value; }
        }
        #endregion

        #region 方法
        /// <summary>
        /// Skippable when there is no project, the project has no values to create, or the base
        /// rule allows it; `Count()` walks the whole sequence to check for empty.
        /// </summary>
        public override bool CanSkip()
        {
            return core == null || core.CreateValues.Count() == 0 || base.CanSkip();
        }
        #endregion
    }
}
