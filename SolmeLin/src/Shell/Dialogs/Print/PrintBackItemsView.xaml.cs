/*
 * Lets the user move items between two lists, Olds shown in LB_Old and News shown in LB_New, and
 * put News in order. Each button handler edits the bound IList objects in place, then gives the
 * list boxes a fresh array copy, because a list box never holds the caller's lists and only sees
 * changes when its ItemsSource is set again. SelectedOld and SelectedNew carry the item each
 * handler works on, and the single-item moves set them to the item just moved. Changes to either
 * selection raise SelectedOldChanged or SelectedNewChanged.
 */
namespace SolmeLin.Shell.Dialogs.Print
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public partial class PrintBackItemsView : UserControl
    {
        #region Dependency Property

        /// <summary>
        /// The default is a fixed-size empty array, whose IsReadOnly is false, so the handlers that
        /// add to Olds also check IsFixedSize.
        /// </summary>
        public static readonly DependencyProperty OldsProperty = DependencyProperty.Register(
            "Olds",
            typeof(IList),
            typeof(PrintBackItemsView),
            new PropertyMetadata(new object[] { }, OnPropertyChanged_Olds));
        /// <summary>
        /// Like Olds, the default is one array instance stored in the metadata, so every control
        /// that never sets News shares it.
        /// </summary>
        public static readonly DependencyProperty NewsProperty = DependencyProperty.Register(
            "News",
            typeof(IList),
            typeof(PrintBackItemsView),
            new PropertyMetadata(new object[] { }, OnPropertyChanged_News));
        /// <summary>
        /// Null means nothing is selected, and the move handlers return early on null.
        /// </summary>
        public static readonly DependencyProperty SelectedOldProperty = DependencyProperty.Register(
            "SelectedOld",
            typeof(object),
            typeof(PrintBackItemsView),
            new PropertyMetadata(null, OnPropertyChanged_SelectedOld));
        public static readonly DependencyProperty SelectedNewProperty = DependencyProperty.Register(
            "SelectedNew",
            typeof(object),
            typeof(PrintBackItemsView),
            new PropertyMetadata(null, OnPropertyChanged_SelectedNew));

        #endregion

        #region Constructor

        public PrintBackItemsView()
        {
            InitializeComponent();
        }

        #endregion

        #region Property

        public IList Olds
        {
            get { return (IList)GetValue(OldsProperty); }
            set { SetValue(OldsProperty, value); }
        }

        /// <summary>
        /// Other DependencyObject types are ignored, so only a PrintBackItemsView reaches the
        /// instance method.
        /// </summary>
        private static void OnPropertyChanged_Olds(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PrintBackItemsView)
                (d as PrintBackItemsView).OnOldsChanged(e);
        }

        /// <summary>
        /// Copies the current items into a new array, so LB_Old shows a snapshot; later in-place
        /// edits to Olds appear only when a handler copies them again.
        /// </summary>
        protected virtual void OnOldsChanged(DependencyPropertyChangedEventArgs e)
        {
            this.LB_Old.ItemsSource = Olds.Cast<object>().ToArray();
        }

        #endregion

        #region Property

        public IList News
        {
            get { return (IList)GetValue(NewsProperty); }
            set { SetValue(NewsProperty, value); }
        }

        private static void OnPropertyChanged_News(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PrintBackItemsView)
                (d as PrintBackItemsView).OnNewsChanged(e);
        }

        /// <summary>
        /// Snapshots News for LB_New, in the same way Olds is copied for LB_Old.
        /// </summary>
        protected virtual void OnNewsChanged(DependencyPropertyChangedEventArgs e)
        {
            this.LB_New.ItemsSource = News.Cast<object>().ToArray();
        }

        #endregion

        #region Property

        public Object SelectedOld
        {
            // Any item type: the section list holds PrintSelectItem, the ladder list PrintLadderItem.
            get { return GetValue(SelectedOldProperty); }
            set { SetValue(SelectedOldProperty, value); }
        }

        private static void OnPropertyChanged_SelectedOld(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PrintBackItemsView)
                (d as PrintBackItemsView).OnSelectedOldChanged(e);
        }

        /// <summary>
        /// Raised after SelectedOld's value changes, with the old and new values in the event args.
        /// </summary>
        public event DependencyPropertyChangedEventHandler SelectedOldChanged;
        protected virtual void OnSelectedOldChanged(DependencyPropertyChangedEventArgs e)
        {
            if (SelectedOldChanged != null)
                SelectedOldChanged(this, e);
        }

        #endregion

        #region Property

        public Object SelectedNew
        {
            get { return GetValue(SelectedNewProperty); }
            set { SetValue(SelectedNewProperty, value); }
        }

        private static void OnPropertyChanged_SelectedNew(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PrintBackItemsView)
                (d as PrintBackItemsView).OnSelectedNewChanged(e);
        }

        /// <summary>
        /// Also raised when the Add button sets SelectedNew to the item it moved.
        /// </summary>
        public event DependencyPropertyChangedEventHandler SelectedNewChanged;
        protected virtual void OnSelectedNewChanged(DependencyPropertyChangedEventArgs e)
        {
            if (SelectedNewChanged != null)
                SelectedNewChanged(this, e);
        }

        #endregion

        #region View Event

        /// <summary>
        /// Moves the selected Olds item to the end of News, refreshes both boxes, then selects the
        /// moved item in News.
        /// </summary>
        private void BN_Add_Click(object sender, RoutedEventArgs e)
        {
            if (Olds == null || News == null)
                return;
            if (Olds.IsReadOnly || News.IsReadOnly)
                return;
            object tValue = SelectedOld;
            if (tValue == null)
                return;
            // The item is removed from Olds before it is added, so it is never in both lists when
            // the boxes are refreshed.
            Olds.Remove(tValue);
            News.Add(tValue);
            this.LB_Old.ItemsSource = Olds.Cast<object>().ToArray();
            this.LB_New.ItemsSource = News.Cast<object>().ToArray();
            // The selection follows the item, so Up or Down can act on it right away.
            SelectedNew = tValue;
        }

        /// <summary>
        /// Appends every Olds item to News in its current order, then empties Olds.
        /// </summary>
        private void BN_AddAll_Click(object sender, RoutedEventArgs e)
        {
            if (Olds == null || News == null)
                return;
            if (Olds.IsReadOnly || News.IsReadOnly)
                return;
            // Olds and News must be different lists, because Olds is enumerated while News grows;
            // Olds is cleared only after the loop, so the enumeration sees it unchanged.
            foreach (var v in Olds)
                News.Add(v);
            Olds.Clear();
            this.LB_Old.ItemsSource = Olds.Cast<object>().ToArray();
            this.LB_New.ItemsSource = News.Cast<object>().ToArray();
        }

        /// <summary>
        /// Returns the selected News item to Olds, where it goes to the end and not back to its
        /// earlier place: with Olds [A, B] and News [C], selecting C gives Olds [A, B, C] and an
        /// empty News.
        /// </summary>
        private void BN_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (Olds == null || News == null)
                return;
            // Both lists must accept Add and Remove, so fixed-size lists such as the default
            // arrays are refused here.
            if (Olds.IsReadOnly || News.IsReadOnly || Olds.IsFixedSize || News.IsFixedSize)
                return;
            object tValue = SelectedNew;
            if (tValue == null)
                return;
            Olds.Add(tValue);
            News.Remove(tValue);
            this.LB_Old.ItemsSource = Olds.Cast<object>().ToArray();
            this.LB_New.ItemsSource = News.Cast<object>().ToArray();
            SelectedOld = tValue;
        }

        /// <summary>
        /// Moves every News item back to the end of Olds in order, then empties News.
        /// </summary>
        private void BN_RemoveAll_Click(object sender, RoutedEventArgs e)
        {
            if (Olds == null || News == null)
                return;
            if (Olds.IsReadOnly || News.IsReadOnly || Olds.IsFixedSize || News.IsFixedSize)
                return;
            foreach (var v in News)
                Olds.Add(v);
            News.Clear();
            this.LB_Old.ItemsSource = Olds.Cast<object>().ToArray();
            this.LB_New.ItemsSource = News.Cast<object>().ToArray();
        }

        /// <summary>
        /// Swaps the selected News item with the one above it. With News [A, B, C] and C selected
        /// at index 2, slot 2 gets B and slot 1 gets C, giving [A, C, B].
        /// </summary>
        private void BN_Up_Click(object sender, RoutedEventArgs e)
        {
            object tValue1 = SelectedNew;
            if (tValue1 == null)
                return;
            int tIndex1 = News.IndexOf(tValue1);
            // Index 0 is already at the top, and -1 means the item is not in News; both stop here.
            if (tIndex1 <= 0)
                return;
            // The neighbour is copied into the item's slot first; the item itself is still held in
            // tValue1 and is written into the neighbour's slot after that.
            News[tIndex1] = News[tIndex1 - 1];
            News[tIndex1 - 1] = tValue1;
            // Only LB_New is refreshed, because reordering leaves Olds unchanged.
            this.LB_New.ItemsSource = News.Cast<object>().ToArray();
        }

        /// <summary>
        /// Swaps the selected item with the one below it: [A, B, C] with A selected becomes [B, A,
        /// C]. The last item stops at the check.
        /// </summary>
        private void BN_Down_Click(object sender, RoutedEventArgs e)
        {
            object tValue1 = SelectedNew;
            if (tValue1 == null)
                return;
            int tIndex1 = News.IndexOf(tValue1);
            if (tIndex1 + 1 >= News.Count)
                return;
            News[tIndex1] = News[tIndex1 + 1];
            News[tIndex1 + 1] = tValue1;
            this.LB_New.ItemsSource = News.Cast<object>().ToArray();
        }

        /// <summary>
        /// Removes the item and inserts it at index 0: [A, B, C] with C selected becomes [C, A, B].
        /// </summary>
        private void BN_Top_Click(object sender, RoutedEventArgs e)
        {
            object tValue1 = SelectedNew;
            if (tValue1 == null)
                return;
            int tIndex1 = News.IndexOf(tValue1);
            if (tIndex1 == 0)
                return;
            News.Remove(tValue1);
            News.Insert(0, tValue1);
            this.LB_New.ItemsSource = News.Cast<object>().ToArray();
        }

        /// <summary>
        /// Removes the item and appends it: [A, B, C] with A selected becomes [B, C, A]. An item
        /// that is already last stops at the check.
        /// </summary>
        private void BN_Bottom_Click(object sender, RoutedEventArgs e)
        {
            object tValue1 = SelectedNew;
            if (tValue1 == null)
                return;
            int tIndex1 = News.IndexOf(tValue1);
            if (tIndex1 == News.Count - 1)
                return;
            News.Remove(tValue1);
            News.Add(tValue1);
            this.LB_New.ItemsSource = News.Cast<object>().ToArray();
        }

        #endregion


    }
}
