using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD网络中的一个元件：占从(X,Y)起Width×Height格，引脚在左右两侧
    /// </summary>
    public class FBDUnitModel : IFBDUnitModel
    {
        #region 成员变量
        private FBDNetworkModel parent;
        private FBDUnitType type;
        private int x;
        private int y;
        private int width;
        private int height;
        private List<FBDValueModel> children;
        #endregion

        public FBDUnitModel(FBDNetworkModel _parent, FBDUnitType _type)
        {
            parent = _parent;
            type = _type;
            width = type.Width;
            height = type.Height;
            // One value model per pin, in the type's Items order. Save and Load match pins by this
            // index.
            children = type.Items.Select(f => new FBDValueModel(this, f)).ToList();
        }

        /// <summary>引脚修改后发出</summary>
        public event FBDUnitEventHandler Post;

        #region 属性
        public FBDNetworkModel Parent { get { return parent; } internal set { parent = value; } }
        IFBDNetworkModel IFBDUnitModel.Parent { get { return parent; } }
        public FBDUnitType Type { get { return type; } }
        IFBDUnitType IFBDUnitModel.Type { get { return type; } }
        public int X { get { return x; } set { x = value; } }
        public int Y { get { return y; } set { y = value; } }
        /// <summary>
        /// Clamped to at least 1, so bad loaded sizes never yield an empty unit.
        /// </summary>
        public int Width { get { return width; } set { width = Math.Max(1, value); } }
        public int Height { get { return height; } set { height = Math.Max(1, value); } }
        public IList<FBDValueModel> Children { get { return children.AsReadOnly(); } }
        IEnumerable<IFBDValueModel> IFBDUnitModel.Children { get { return children; } }
        #endregion

        #region 连接
        /// <summary>
        /// 与左侧(x,y)格相连的引脚：x为X-1、行为Y加引脚行的左侧引脚，没有时为空
        /// </summary>
        public FBDValueModel GetLinkLeft(int _x, int _y)
        {
            // Left pins touch only column X-1. For example, a unit at (3,2) links cell (2, 2+row).
            return _x != x - 1 ? null : children.FirstOrDefault(v => v.Format.IsLink && v.Format.IsLeft && y + v.Y == _y);
        }

        /// <summary>
        /// 与右侧(x,y)格相连的引脚：x为X+Width、行为Y加引脚行的右侧引脚，没有时为空
        /// </summary>
        public FBDValueModel GetLinkRight(int _x, int _y)
        {
            // Right pins touch the column just past the unit. With X=3 and Width=2 that is column
            // 5.
            return _x != x + width ? null : children.FirstOrDefault(v => v.Format.IsLink && !v.Format.IsLeft && y + v.Y == _y);
        }

        /// <summary>
        /// 是否与左侧(x,y)格相连：有左侧引脚，或者是穿过该行的连线
        /// </summary>
        public bool IsLinkLeft(int _x, int _y)
        {
            if (GetLinkLeft(_x, _y) != null) return true;
            // Left-shaped kinds (the lines) link on every row they cover, not only pin rows.
            return type.Shape == Enum_FBDUnitShape.Left && _x == x - 1 && _y >= y && _y < y + height;
        }
        #endregion

        /// <summary>引脚修改：通知监听者，网络被修改</summary>
        public void InvokePost()
        {
            // Unit listeners are told before the network is marked modified.
            Post?.Invoke(this, new FBDUnitEventArgs(this, FBDUnitEventArgs.Types.Change));
            parent?.InvokeModify();
        }

        /// <summary>
        /// 当前时间（毫秒计数），一次打印或刷新中所有元件共用同一时间
        /// </summary>
        public static int GetTime()
        {
            // Environment.TickCount wraps to negative after about 24.9 days, so compare times by
            // subtraction, not by order.
            return Environment.TickCount;
        }

        #region 保存/读取
        /// <summary>
        /// 格式：种类、指令、X、Y、宽、高、各引脚（文本、是否连线）
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            // Field order must match Load exactly. The kind is stored as its two enum numbers.
            writer.Write((int)type.E);
            writer.Write((int)type.PT);
            writer.Write(x);
            writer.Write(y);
            writer.Write(width);
            writer.Write(height);
            writer.Write(children.Count);
            foreach (var value in children)
            {
                writer.Write(value.Text);
                writer.Write(value.IsRouteOccupied);
            }
        }

        /// <summary>
        /// 读取Save写入的元件（竖线读成FBDVLineModel），不加入网络
        /// </summary>
        public static FBDUnitModel Load(FBDNetworkModel parent, BinaryReader reader)
        {
            var e = (Enum_FBDUnitType)reader.ReadInt32();
            var pt = (LadderUnitModel.Types)reader.ReadInt32();
            // VLINE is rebuilt as FBDVLineModel so the subclass survives a save and load.
            FBDUnitModel unit = e == Enum_FBDUnitType.VLINE
                ? new FBDVLineModel(parent)
                : new FBDUnitModel(parent, FBDUnitType.Get(e, pt));
            // x and y are set directly, while width and height go through the setters and are
            // clamped to at least 1.
            unit.x = reader.ReadInt32();
            unit.y = reader.ReadInt32();
            unit.Width = reader.ReadInt32();
            unit.Height = reader.ReadInt32();
            int count = reader.ReadInt32();
            // Saved pins beyond the current pin table are still read to keep the stream aligned,
            // then dropped. Pins not in the stream keep their defaults.
            for (int i = 0; i < count; i++)
            {
                string text = reader.ReadString();
                bool routed = reader.ReadBoolean();
                if (i < unit.children.Count) unit.children[i].Load(text, routed);
            }
            return unit;
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0} ({1}, {2})", type.Name, x, y);
        }
    }
}
