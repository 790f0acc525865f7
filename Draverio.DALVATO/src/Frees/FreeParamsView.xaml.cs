/*
 * WPF control for editing a FreeParams key-point list through a data grid and a right-click menu.
 * The Params and KeyPoint dependency properties supply the set and the selected point. Menu items
 * forward to AddLeft, AddRight and Remove, and are enabled or disabled whenever the menu's
 * visibility changes. A committed edit in the line-type column is written straight to the point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Draverio.DALVATO.Frees
{
	//自由曲線模組·參數模組
	public partial class FreeParamsView : UserControl
	{
		/// <summary>
		/// Both properties route changes to virtual hooks that are empty here.
		/// </summary>
		public static readonly DependencyProperty ParamsProperty = DependencyProperty.Register("Params", typeof(FreeParams), typeof(FreeParamsView), new PropertyMetadata(null, OnPropertyChanged_Params));
		public static readonly DependencyProperty KeyPointProperty = DependencyProperty.Register("KeyPoint", typeof(FreeParamsKeyPoint), typeof(FreeParamsView), new PropertyMetadata(null, OnPropertyChanged_KeyPoint));

		public FreeParamsView()
		{
			InitializeComponent();
		}
		public FreeParams Params
		{
			get { return (FreeParams)GetValue(ParamsProperty); }
			set { SetValue(ParamsProperty, value); }
		}
		private static void OnPropertyChanged_Params(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is FreeParamsView)
			{
				((FreeParamsView)d).OnParamsChanged(e);
			}
		}
		protected virtual void OnParamsChanged(DependencyPropertyChangedEventArgs e)
		{
		}
		public FreeParamsKeyPoint KeyPoint
		{
			get { return (FreeParamsKeyPoint)GetValue(KeyPointProperty); }
			set { SetValue(KeyPointProperty, value); }
		}
		private static void OnPropertyChanged_KeyPoint(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is FreeParamsView)
			{
				((FreeParamsView)d).OnKeyPointChanged(e);
			}
		}
		protected virtual void OnKeyPointChanged(DependencyPropertyChangedEventArgs e)
		{
		}

		//在左側增加關鍵點
		private void MI_AddLeft_Click(object sender, RoutedEventArgs e)
		{
			Params.AddLeft(KeyPoint);
		}
		//在右側增加關鍵點
		private void MI_AddRight_Click(object sender, RoutedEventArgs e)
		{
			Params.AddRight(KeyPoint);
		}
		//刪除關鍵點
		private void MI_Remove_Click(object sender, RoutedEventArgs e)
		{
			Params.Remove(KeyPoint);
		}

		//右鍵選單啟動
		private void CM_RightButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// AddLeft needs a previous point, AddRight a next one, and Remove only interior points
			// so the first and last stay: with three points, ID 1 enables all three and ID 0 only
			// AddRight.
			MI_AddLeft.IsEnabled = (KeyPoint != null && KeyPoint.ID > 0);
			MI_AddRight.IsEnabled = (KeyPoint != null && KeyPoint.ID + 1 < Params.KeyPoints.Count);
			MI_Remove.IsEnabled = (KeyPoint != null && KeyPoint.ID > 0 && KeyPoint.ID + 1 < Params.KeyPoints.Count);
		}

		//編輯結束
		private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			if (!(e.Row.DataContext is FreeParamsKeyPoint))
			{
				return;
			}
			FreeParamsKeyPoint point = (FreeParamsKeyPoint)e.Row.DataContext;
			// The chosen line type is written to the point as soon as the edit is committed.
			if (e.EditAction == DataGridEditAction.Commit && e.Column == ColumnL && e.EditingElement is ComboBox)
			{
				ComboBox box = (ComboBox)e.EditingElement;
				// Assigning runs the point's LineType setter, which refreshes its CanEdit and Calc
				// properties and triggers CurveUpdate.
				point.LineType = (Curves.LineType)box.SelectedItem;
			}
		}
	}
}
