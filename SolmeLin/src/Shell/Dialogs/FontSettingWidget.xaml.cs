/*
 * Lets the user set font family, size and colour for each of nine text areas and previews the
 * result live. Initialize fills the area list with wrappers around the demo font data and copies
 * the saved FontManager settings into them. On the first call only, it also builds the family and
 * size lists and the DemoCanvas. Setting Current rebuilds the size list, selects the matching size
 * and family, and switches the preview. Changing size or family writes straight into the current
 * FontData and redraws the preview.
 */
using System;
using System.Xml.Serialization;
using System.Linq;
using SolmeLin.Shell.Managers;
using SolmeLin.Utility;
using System.Drawing.Text;
using System.Drawing;
using SolmeLin.Shell.Models;
using System.Windows.Controls;
using System.ComponentModel;

namespace SolmeLin.Shell.Dialogs
{
	/// <summary>
	/// Interaction logic for FontSettingWidget.xaml
	/// </summary>
	public partial class FontSettingWidget : System.Windows.Controls.UserControl
	{
		private FontDataItem current;
		private DemoCanvas demo;
		public DemoCanvas Demo{get{return demo;}}
		
		/// <summary>
		/// True until the first Initialize finishes; it guards the parts that are built only once.
		/// </summary>
		private bool isfirstinitialize;

		public FontSettingWidget()
		{
			InitializeComponent();
			isfirstinitialize = true;
		}

		public void Initialize()
		{
			// On later calls the handler is detached while the list is cleared. Clearing raises
			// SelectionChanged with a null item, which the handler would otherwise pass to the
			// Current setter.
			if (!isfirstinitialize) {
				CB_Range.SelectionChanged -= ComboBox_SelectionChanged;
				CB_Range.Items.Clear();
				CB_Range.SelectionChanged += ComboBox_SelectionChanged;
			}
			CB_Range.Items.Add(new FontDataItem(DemoFontManager.GetTextLadder()));
			CB_Range.Items.Add(new FontDataItem(DemoFontManager.GetTextTitle()));
			CB_Range.Items.Add(new FontDataItem(DemoFontManager.GetTextComment()));
			CB_Range.Items.Add(new FontDataItem(DemoFontManager.GetFunc()));
			CB_Range.Items.Add(new FontDataItem(DemoFontManager.GetFBDNetwork()));
			CB_Range.Items.Add(new FontDataItem(DemoFontManager.GetFBDValue()));
			CB_Range.Items.Add(new FontDataItem(DemoFontManager.GetFBDComment()));
			CB_Range.Items.Add(new FontDataItem(DemoFontManager.GetFBDTable()));
			CB_Range.Items.Add(new FontDataItem(DemoFontManager.GetFBDMonitor()));

			// Copies the saved settings from FontManager into the demo fonts, so the preview
			// starts from the current settings.
			DemoFontManager.GetTextLadder().Setup(FontManager.GetTextLadder());
			DemoFontManager.GetTextTitle().Setup(FontManager.GetTextTitle());
			DemoFontManager.GetTextComment().Setup(FontManager.GetTextComment());
			DemoFontManager.GetFunc().Setup(FontManager.GetFunc());
			DemoFontManager.GetFBDComment().Setup(FontManager.GetFBDComment());
			DemoFontManager.GetFBDNetwork().Setup(FontManager.GetFBDNetwork());
			DemoFontManager.GetFBDTable().Setup(FontManager.GetFBDTable());
			DemoFontManager.GetFBDValue().Setup(FontManager.GetFBDValue());
			DemoFontManager.GetFBDMonitor().Setup(FontManager.GetFBDMonitor());
			
			if (isfirstinitialize) {
				foreach (FontFamily _fontFamily in new InstalledFontCollection().Families)
				{
					// Installed families whose name contains this text are left out of the list.
					if(_fontFamily.Name.Contains("方正"))
						continue;
					FontFamilyItem item = new FontFamilyItem(_fontFamily);
					CB_Family.Items.Add(item);
				}
				for (uint i = DemoFontManager.GetLadder().FontRange.Start; i < DemoFontManager.GetLadder().FontRange.End; i++)
				{
					ComboBoxItem item = new ComboBoxItem();
					item.Content = i;
					CB_Size.Items.Add(item);
				}
				demo=new DemoCanvas();
				GB_Demo.Content=demo;
			}
			// Selecting the first area raises SelectionChanged, which sets Current and so fills
			// the size and family selections before the text is redrawn.
			CB_Range.SelectedIndex = 0;
			demo.TextView.RefreshText();
			isfirstinitialize = false;
		}

		private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (sender == CB_Range) {
				FontDataItem item = (FontDataItem)CB_Range.SelectedItem;
				Current = item;
			}
			if(sender == CB_Size)
			{
				// The Current setter clears this list, which raises the event with no items; that
				// case must do nothing.
				if(CB_Size.Items.Count<=0)
				{
					return;
				}
				ComboBoxItem item=(ComboBoxItem)CB_Size.SelectedItem;
				// Content holds a boxed uint, so only an unboxing cast to uint works. The value
				// goes into the shared FontData, then cached text is invalidated and both the text
				// and FBD previews are rebuilt.
				Current.Data.FontSize = (uint)item.Content;
				TextLineBaseDrawer.InvalidateText();
				demo.TextView.RefreshText();
				App.IFParent.LoadFBDDemo();
				demo.FBD.Update();
			}
			if(sender==CB_Family)
			{
				FontFamilyItem item=(FontFamilyItem)CB_Family.SelectedItem;
				// The System.Drawing family from the installed list is turned into a WPF family by
				// name.
				Current.Data.FontFamily=new System.Windows.Media.FontFamily(item.Family.Name);
				TextLineBaseDrawer.InvalidateText();
				demo.TextView.RefreshText();
				App.IFParent.LoadFBDDemo();
				demo.FBD.Update();
			}
		}

		public FontDataItem Current
		{
			set {
				current = value;
				CB_Size.Items.Clear();
				// Sizes run from FontRange.Start to End - 1; a range of 8 to 20 lists 8 through
				// 19. If no size matches, the size box stays unselected. If no family name
				// matches, the family box keeps its previous choice.
				for (uint i = current.Data.FontRange.Start; i < current.Data.FontRange.End; i++)
				{
					ComboBoxItem item = new ComboBoxItem();
					item.Content = i;
					CB_Size.Items.Add(item);
				}
				for (int i = 0; i < CB_Size.Items.Count; i++)
				{
					if ((uint)((ComboBoxItem)CB_Size.Items[i]).Content == current.Data.FontSize)
					{
						CB_Size.SelectedIndex = i;
						break;
					}
				}
				for (int i = 0; i < CB_Family.Items.Count; i++)
				{
					if (((FontFamilyItem)CB_Family.Items[i]).Family.Name.Equals(current.Data.FontFamily.ToString()))
					{
						CB_Family.SelectedIndex = i;
						break;
					}
				}
				BD_Color.Background = current.Data.FontColor;
				// The preview follows the data's Name: the function block name shows the function
				// block, the four FBD names listed show the FBD view, and any other name shows the
				// ladder diagram.
				if (current.Data.Name == Properties.Resources.FuncBlock)
				{
					Demo.ShowFuncBlock();
				}
				else if((current.Data.Name == Properties.Resources.Text_FBDComment) || (current.Data.Name == Properties.Resources.Text_FBDNetwork) || (current.Data.Name == Properties.Resources.Text_FBDValue) || (current.Data.Name == Properties.Resources.Text_FBDTable) )
				{
					Demo.ShowFBD();
				}
				else
				{
					Demo.ShowDiagram();
				}
			}
			get { return current; }
		}

		private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Closed is hooked before the modal ShowDialog call, so the swatch picks up whatever
			// colour the dialog leaves in Current.Data.
			Dialogs.ColorSettingDialog dlg = new ColorSettingDialog(this, Current.Data, 1);
			dlg.Closed += (sender1, e1) => {
				BD_Color.Background = Current.Data.FontColor;
			};
			dlg.ShowDialog();
		}
	}

	/// <summary>
	/// Wraps a FontData for the area list, and ToString gives the shown text. PropertyChanged
	/// starts with an empty handler, so the setter can raise it without a null check, even from the
	/// constructor.
	/// </summary>
	public class FontDataItem : INotifyPropertyChanged
	{
		private FontData data;
		public FontData Data { get { return data; } private set{ data = value; PropertyChanged(this,new PropertyChangedEventArgs("Data"));} }
		public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };
		public override string ToString()
		{
			return Data.Name;
		}
		public FontDataItem(FontData _data) { Data = _data; }
	}
	
	/// <summary>
	/// The same pattern for a System.Drawing FontFamily in the family list, shown by its Name.
	/// </summary>
	public class FontFamilyItem : INotifyPropertyChanged
	{
		private FontFamily family;
		public FontFamily Family { get { return family; } private set{ family = value; PropertyChanged(this,new PropertyChangedEventArgs("Family"));} }
		public event PropertyChangedEventHandler PropertyChanged = (a,b)=>{};
		public override string ToString()
		{
			return Family.Name;
		}
		public FontFamilyItem(FontFamily _family) { Family = _family; }
	}
}
