using System.ComponentModel;
using System.IO;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 梯形图网络中某一行上方的行注释
    /// </summary>
    public class LadderLineComment : INotifyPropertyChanged
    {
        private LadderNetworkModel parent;
        private int y;
        private string text;

        public LadderLineComment(LadderNetworkModel _parent)
        {
            parent = _parent;
            text = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public LadderNetworkModel Parent { get { return parent; } }
        /// <summary>所在行</summary>
        public int Y
        {
            get { return y; }
            // Assigning an equal row returns early without an event.
            set { if (y == value) return; y = value; PropertyChanged(this, new PropertyChangedEventArgs("Y")); }
        }
        /// <summary>注释文本，可有多行</summary>
        public string Text
        {
            get { return text; }
            set { if (text == value) return; text = value ?? string.Empty; PropertyChanged(this, new PropertyChangedEventArgs("Text")); }
        }

        /// <summary>
        /// Y is written before the text, and Load reads them in the same order.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(y);
            writer.Write(text);
        }

        public void Load(BinaryReader reader)
        {
            // Unlike the other models' Load, this goes through the properties, so listeners get Y
            // and Text change events.
            Y = reader.ReadInt32();
            Text = reader.ReadString();
        }
    }
}
