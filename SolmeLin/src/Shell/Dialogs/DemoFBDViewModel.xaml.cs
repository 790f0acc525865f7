/*
 * Shows a fixed sample function block network so display settings can be previewed.
 * `DemoFBDNetworkModel` builds three units on an 8-by-3 grid, each carrying `DemoFBDValueModel`
 * entries. `DemoFBDViewModel` wraps each unit in an `FBDUnitViewModel` on the `CV_Units` canvas
 * and puts a `DemoFBDTableView` below them. `Update` reapplies fonts, sets each view's position
 * from grid coordinates times the unit size, and redraws. A value model works out its format,
 * display name and value format from the type of its parent unit.
 */
using SolmeLin.Core.Models;
using SolmeLin.Shell.Managers;
using SolmeLin.Shell.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace SolmeLin.Shell.Dialogs
{
    /// <summary>
    /// DemoFBDViewModel.xaml 的交互逻辑
    /// </summary>
    public partial class DemoFBDViewModel : System.Windows.Controls.UserControl
    {
        #region 构造函数
        public DemoFBDViewModel()
            : base() 
        {
            // The model is built first because each unit view is given one of its units.
            core = new DemoFBDNetworkModel();
            v0 = new FBDUnitViewModel() { Core = core.FirstUnit };
            v1 = new FBDUnitViewModel() { Core = core.SecondUnit };
            v2 = new FBDUnitViewModel() { Core = core.ThirdUnit };
            tv = new DemoFBDTableView();
            // Runs after the views are created but before `CV_Units`, which the XAML defines, is
            // used.
            InitializeComponent();
            CV_Units.Children.Add(v0);
            CV_Units.Children.Add(v1);
            CV_Units.Children.Add(v2);
            CV_Units.Children.Add(tv);
            // Places and styles everything once so the control is correct when first shown.
            Update();
        }
        #endregion

        #region 成员
        DemoFBDNetworkModel core;
        FBDUnitViewModel v0, v1, v2;
        DemoFBDTableView tv;
        #endregion

        #region 方法
        #region 公共方法

        /// <summary>
        /// Copies only family, size and colour from `FontData`; weight and style stay as they are.
        /// </summary>
        public void SetFont(TextBlock tl, FontData fd)
        {
            tl.FontFamily = fd.FontFamily;
            tl.FontSize = fd.FontSize;
            tl.Foreground = fd.FontColor;
        }

        /// <summary>
        /// 更新梯形图编辑器界面
        /// </summary>
        public void Update()
        {
            FontData fd0 = DemoFontManager.GetFBDNetwork();
            FontData fd1 = DemoFontManager.GetFBDValue();
            FontData fd2 = DemoFontManager.GetFBDComment();
            // One grid row is a unit's height plus three comment lines, so vertical positions and
            // the table offset all use this pitch.
            double unitheight = FBDUnitViewModel.UnitHeight + FBDUnitViewModel.CommentHeight * 3;
            SetFont(TL_Dia, fd0);
            SetFont(TL_Net, fd0);
            // Left edge is grid column times unit width; for example, the third unit at X=3 starts
            // at 3*UnitWidth.
            Canvas.SetLeft(v0, FBDUnitViewModel.UnitWidth * core.FirstUnit.X);
            Canvas.SetLeft(v1, FBDUnitViewModel.UnitWidth * core.SecondUnit.X);
            Canvas.SetLeft(v2, FBDUnitViewModel.UnitWidth * core.ThirdUnit.X);
            Canvas.SetTop(v0, unitheight * core.FirstUnit.Y);
            Canvas.SetTop(v1, unitheight * core.SecondUnit.Y);
            Canvas.SetTop(v2, unitheight * core.ThirdUnit.Y);
            // The table sits under all `core.Height` rows, that is 3*unitheight from the top.
            Canvas.SetTop(tv, unitheight * core.Height);
            // Forces the unit views to redraw with the fonts that may have just changed.
            v0.InvalidateVisual();
            v1.InvalidateVisual();
            v2.InvalidateVisual();
            tv.Update();
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// 示范网络模型
    /// </summary>
    public class DemoFBDNetworkModel : Core.Models.IFBDNetworkModel
    {
        #region 构造函数
        public DemoFBDNetworkModel() {
            // 48 slots: unit cells indexed y*Width+x (Width is 8, so 3 rows use indices 0 to 23),
            // and `GetVLine` reads from offset 24 onward. The constructor fills only unit cells,
            // so every vertical-line slot stays null.
            children = new DemoFBDUnitModel[4 * 6 * 2];
            // u0 spans two rows at column 1 and so fills cells (1,1) and (1,2); u2 spans rows 0 to
            // 2 at column 3.
            u0 = new DemoFBDUnitModel(this, FBDUnitType.AND) { X = 1, Y = 1, Width = 1, Height = 2 };
            u1 = new DemoFBDUnitModel(this, FBDUnitType.HLINE) { X = 2, Y = 1, Width = 1, Height = 1 };
            u2 = new DemoFBDUnitModel(this, FBDUnitType.ListOfPT[51]) { X = 3, Y = 0, Width = 1, Height = 3 };
            // Arguments are ID, row inside the unit and text. The ID later picks the entry in the
            // unit type's `Items` list that becomes `Format`.
            u0.Children.Add(new DemoFBDValueModel(u0, 0, 0, "M0"));
            u0.Children.Add(new DemoFBDValueModel(u0, 1, 1, "M1"));
            // Empty text makes `ShowName` fall back to a route marker or "???", depending on the
            // format.
            u0.Children.Add(new DemoFBDValueModel(u0, 2, 0, string.Empty) { IsRouteOccupied = true });
            u2.Children.Add(new DemoFBDValueModel(u2, 0, 1, string.Empty) { IsRouteOccupied = true });
            u2.Children.Add(new DemoFBDValueModel(u2, 1, 1, string.Empty) { IsRouteOccupied = true });
            u2.Children.Add(new DemoFBDValueModel(u2, 2, 2, "D0"));
            u2.Children.Add(new DemoFBDValueModel(u2, 3, 2, "D1"));
            // Each unit is stored in every cell it covers: u0 at 9 and 17, u1 at 10, u2 at 3, 11
            // and 19, so a lookup in any covered cell returns the same unit.
            children[1 * Width + 1] = children[2 * Width + 1] = u0;
            children[1 * Width + 2] = u1;
            children[0 * Width + 3] = children[1 * Width + 3] = children[2 * Width + 3] = u2;
        }
        #endregion

        #region 属性
        /// <summary>
        /// ID, size and comment are constants for the sample network.
        /// </summary>
        public int ID
        {
            get { return 0; }
        }
        public int Width
        {
            get { return 8; }
        }
        public int Height
        {
            get { return 3; }
        }


        public string Comment
        {
            get { return "这是一段程序段"; }
        }

        DemoFBDUnitModel[] children;
        public DemoFBDUnitModel FirstUnit
        {
            get { return u0; }
        }
        DemoFBDUnitModel u0;
        public DemoFBDUnitModel SecondUnit
        {
            get { return u1; }
        }
        DemoFBDUnitModel u1;
        public DemoFBDUnitModel ThirdUnit
        {
            get { return u2; }
        }
        DemoFBDUnitModel u2;
        #endregion

        #region 方法
        /// <summary>
        /// Reads the unit cell directly; a coordinate whose index falls outside the array throws
        /// IndexOutOfRangeException, and an unoccupied cell returns null.
        /// </summary>
        public IFBDUnitModel GetChild(int x, int y)
        {
            return children[y * Width + x];
        }
        public IFBDUnitModel GetVLine(int x, int y)
        {
            return children[4 * 6 + y * Width + x];
        }
        #endregion
    }

    /// <summary>
    /// 示范单元模型
    /// </summary>
    public class DemoFBDUnitModel : IFBDUnitModel
    {
        #region 构造函数
        /// <summary>
        /// Stores the parent network and unit type; position and size are set later through
        /// property initializers.
        /// </summary>
        public DemoFBDUnitModel(IFBDNetworkModel _parent, FBDUnitType _type)
        {
            parent = _parent;
            type = _type;
            children = new List<DemoFBDValueModel>();
        }
        #endregion

        #region 属性
        public IFBDNetworkModel Parent
        {
            get { return parent; }
        }
        IFBDNetworkModel parent;
        public int X
        {
            get { return x; }
            set { x = value; }
        }
        int x;
        public int Y
        {
            get { return y; }
            set { y = value; }
        }
        int y;
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        int width;
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
        int height;

        /// <summary>
        /// Comment mode, ladder mode, edit mode and show mode are fixed values for the preview.
        /// </summary>
        public bool IsCommentMode
        {
            get { return true; }
        }
        public FBDUnitType Type
        {
            get { return type; }
        }
        FBDUnitType type;
        /// <summary>
        /// Explicit interface member returning the same type object as the public `Type`.
        /// </summary>
        IFBDUnitType IFBDUnitModel.Type
        {
            get { return Type; }
        }
        public Enum_FBDLadderMode LadderMode
        {
            get { return Enum_FBDLadderMode.NORMAL; }
        }
        public Enum_FBDEditMode EditMode
        {
            get { return Enum_FBDEditMode.SELECT; }
        }
        public Enum_FBDShowMode ShowMode
        {
            get { return Enum_FBDShowMode.REFRESH_PT_STATES; }
        }
        public IList<DemoFBDValueModel> Children
        {
            get { return children; }
        }
        List<DemoFBDValueModel> children;
        /// <summary>
        /// Exposes the same list to the interface, through covariance, as `IFBDValueModel` items.
        /// </summary>
        IEnumerable<IFBDValueModel> IFBDUnitModel.Children
        {
            get { return children; }
        }
        #endregion
    }

    /// <summary>
    /// 示范数值模型类
    /// </summary>
    public class DemoFBDValueModel : IFBDValueModel
    {
        #region 构造函数
        /// <summary>
        /// The constructor arguments are ID, row within the unit and text; the column (`X`) is
        /// always 0.
        /// </summary>
        public DemoFBDValueModel(DemoFBDUnitModel _parent, int _id, int _y, string _text)
        {
            parent = _parent;
            id = _id;
            y = _y;
            text = _text;
        }
        #endregion

        #region 成员
        DemoFBDUnitModel parent;
        int id;
        int y;
        string text;
        #endregion

        #region 属性
        public DemoFBDUnitModel Parent
        {
            get { return parent; }
        }
        IFBDUnitModel IFBDValueModel.Parent
        {
            get { return Parent; }
        }
        public int ID
        {
            get { return id; }
        }
        public int X
        {
            get { return 0; }
        }
        public int Y
        {
            get { return y; }
        }
        public string Text
        {
            get { return text; }
        }
        public string Comment
        {
            // Inserts the text into a fixed sentence, even when the text is empty.
            get { return string.Format("这里是一段关于这个软元件{0}的注释。", text); }
        }
        public Enum_FBDLadderMode LadderMode
        {
            get { return Enum_FBDLadderMode.NORMAL; }
        }
        public FBDValueFormat Format
        {
            get 
            {
                // Null when the parent, its type or the type's `Items` is null, or when `ID` is
                // out of range; otherwise `Items[ID]`, so u2's IDs 0 to 3 map to its first four
                // entries.
                IList<FBDValueFormat> l = Parent?.Type?.Items;
                if (l == null)
                    return null;
                if (ID < 0 || ID >= l.Count())
                    return null;
                return l[ID];
            }
        }
        IFBDValueFormat IFBDValueModel.Format
        {
            get { return Format; }
        }
        public ValueFormat VF
        {
            get
            {
                // Only formats whose `ToPT` is true get a value format; it is read from
                // `LadderUnitModel.Formats`, using the parent's PT as the index and then `PTID`.
                if (Format?.ToPT != true)
                    return null;
                return LadderUnitModel.Formats[(int)Format.Parent.PT].Formats[Format.PTID];
            }
        }
        IValueFormat IFBDValueModel.VF
        {
            get { return VF; }
        }
        public string ShowName
        {
            get
            {
                // Non-empty text wins, for example "M0". Otherwise inputs show "<<" and outputs or
                // exec show ">>" when the format can route; anything else, including a null
                // format, shows "???".
                if (text != null && text.Length > 0)
                    return text;
                switch (Format?.IO)
                {
                    case Enum_FBDValueIO.INPUT:
                    case Enum_FBDValueIO.INOUTPUT: return Format.CanRoute ? "<<" : "???";
                    case Enum_FBDValueIO.OUTPUT:
                    case Enum_FBDValueIO.EXEC: return Format.CanRoute ? ">>" : "???";
                    default: return "???";
                }
            }
        }
        public string ShowValue
        {
            get { return string.Empty; }
        }
        public IValueModel VM
        {
            get { return null; }
        }
        public bool IsRouteOccupied
        {
            get { return isrouteoccupied; }
            set { isrouteoccupied = value; }
        }
        bool isrouteoccupied;
        public object Error
        {
            get { return null; }
        }
        #endregion
    }
}
