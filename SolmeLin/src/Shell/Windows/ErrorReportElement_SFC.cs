/*
 * Wraps one check result of an SFC ladder unit as a row for the error list, built either from the
 * unit's own check status, from an expression error on the unit or on an OR branch or merge, or
 * from a fixed message. Each constructor subscribes to the owning ladder's Post event, so a posted
 * event that lists this unit as removed or moved raises Changed. Message, Location and Icon are
 * computed on every read from the stored fields and the unit's current state. Dispose detaches the
 * handler and clears every field.
 */
using SolmeLin.Core.Models;
using SolmeLin.Properties;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;

namespace SolmeLin.Shell.Windows {
    /// <summary>
    /// Exactly one of errormessage, exprerror or neither is used by Message, and the choice also
    /// decides IsError and IsWarning.
    /// </summary>
    public class ErrorReportElement_SFC : IErrorReportElement_SFC, INotifyPropertyChanged, IDisposable {
        private SFCLadderModel parent;
        private SFCUnitModel unit;
        private SFCOrBranchModel orbranch;
        private SFCOrMergeModel ormerge;
        private SFCExprError exprerror;
        private string errormessage;
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        public RoutedEventHandler Changed = delegate { };
        /// <summary>
        /// Without an extra error, the row reports whatever the unit's own CheckStatus and Message
        /// say.
        /// </summary>
        public ErrorReportElement_SFC(SFCUnitModel _unit) {
            unit = _unit;
            parent = unit.Parent;
            parent.Post += OnReceiveSFCEvent;
        }
        /// <summary>
        /// The branch or merge, when given, supplies both the expression text and the X of Location
        /// instead of the unit.
        /// </summary>
        public ErrorReportElement_SFC(SFCUnitModel _unit, SFCExprError _exprerror, SFCOrBranchModel _orbranch, SFCOrMergeModel _ormerge) {
            unit = _unit;
            parent = unit.Parent;
            exprerror = _exprerror;
            orbranch = _orbranch;
            ormerge = _ormerge;
            parent.Post += OnReceiveSFCEvent;
        }
        public ErrorReportElement_SFC(SFCUnitModel _unit, string _errmsg) {
            unit = _unit;
            parent = unit.Parent;
            errormessage = _errmsg;
            parent.Post += OnReceiveSFCEvent;
        }
        /// <summary>
        /// The ladder's event holds this element through the handler until this runs; after it,
        /// members that read unit or parent must not be called.
        /// </summary>
        public void Dispose() {
            parent.Post -= OnReceiveSFCEvent;
            exprerror = null;
            orbranch = null;
            ormerge = null;
            unit = null;
            parent = null;
            errormessage = null;
        }
        public SFCLadderModel Parent {
            get { return parent; }
        }
        public SFCUnitModel Unit {
            get { return unit; }
        }
        public SFCOrBranchModel OrBranch {
            get { return orbranch; }
        }
        public SFCOrMergeModel OrMerge {
            get { return ormerge; }
        }
        public SFCExprError ExprError {
            get { return exprerror; }
        }
        public string ErrorMessage {
            get { return errormessage; }
        }
        /// <summary>
        /// Checks the branch first, then the merge, then a transform unit, and gives an empty
        /// string when none applies or the expression is null.
        /// </summary>
        public string ExprText {
            get {
                if (orbranch != null) {
                    return orbranch.Expr?.Text ?? String.Empty;
                } else if (ormerge != null) {
                    return ormerge.Expr?.Text ?? String.Empty;
                } else if (unit is SFCTransformModel) {
                    return (unit as SFCTransformModel).Expr?.Text ?? String.Empty;
                }
                return String.Empty; 
            }
        }
        /// <summary>
        /// A fixed message wins over an expression error, which wins over the unit's message.
        /// </summary>
        public string Message {
            get {
                if (errormessage != null) {
                    return errormessage;
                } else if (exprerror != null) {
                    string str = ExprText;
                    // For message "m", text "A+*B" and Index 3, this gives the message, the prefix
                    // "A+*", a caret, then "B". An Index below 0 or at or past the text length
                    // shows the whole text with no caret.
                    if (exprerror.Index >= 0 && exprerror.Index < str.Length) {
                        return String.Format("{0} : 在{1}^{2}", exprerror.Message, str.Substring(0, exprerror.Index), str.Substring(exprerror.Index));
                    } else {
                        return String.Format("{0} : 在{1}", exprerror.Message, str);
                    }
                }
                return unit.Message;
            }
        }
        public string Location {
            // X comes from the branch, else the merge, else the unit, while Y always comes from
            // the unit, giving for example "(5, 2)".
            get { return String.Format("({0:d}, {1:d})", orbranch != null ? orbranch.XStart : ormerge != null ? ormerge.XStart : unit.X, unit.Y); }
        }
        public bool IsError {
            get { return (errormessage != null || exprerror != null || unit.CheckStatus == SFCUnitModel.Status.ERROR); }
        }
        public bool IsWarning {
            // Cannot be true together with IsError, since it needs no extra error and a WARNING
            // status rather than ERROR.
            get { return (errormessage == null && exprerror == null && unit.CheckStatus == SFCUnitModel.Status.WARNING); }
        }
        /// <summary>
        /// Picks icons[0] for errors and icons[1] for warnings, and gives no icon otherwise.
        /// </summary>
        public ImageSource Icon {
            get { 
                if(IsError) {
                    return icons[0];
                } else if (IsWarning) {
                    return icons[1];
                } else {
                    return null;
                }
            }
        }
        private static ImageSource[] icons = {
            new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Image/ErrList/Error.png")),
            new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Image/ErrList/Warning.png")),
            new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Image/ErrList/Info.png"))
        };
        /// <summary>
        /// The else-if raises Changed at most once per event, even when the unit is in both lists.
        /// </summary>
        private void OnReceiveSFCEvent(Object sender, SFCLadderEventArgs e) {
            if (e.OldUnits != null && e.OldUnits.Contains(unit)) {
                Changed(this, new RoutedEventArgs());
            }
            else if (e.MoveUnits != null && e.MoveUnits.Contains(unit)) {
                Changed(this, new RoutedEventArgs());
            }
        }
    }
}
