using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 比较工程中一张Modbus表的快照
    /// </summary>
    public class CompareModbusModel
    {
        public CompareModbusModel(ModbusModel _model)
        {
            Name = _model?.Name ?? string.Empty;
            // A null model gives an empty name and no rows. Otherwise ItemID is the zero-based
            // position in Children at snapshot time.
            Children = _model == null ? new List<CompareModbusItem>()
                : _model.Children.Select((item, id) => new CompareModbusItem(id, item)).ToList();
        }

        public string Name { get; private set; }
        public IList<CompareModbusItem> Children { get; private set; }
    }

    /// <summary>
    /// Modbus表中一行的快照，ItemID为行号
    /// </summary>
    public class CompareModbusItem
    {
        public CompareModbusItem(int _itemid, ModbusItem _item)
        {
            ItemID = _itemid;
            // _item must not be null. The fields are copied now, so later edits to the table do
            // not change the snapshot.
            SlaveID = _item.SlaveID;
            HandleCode = _item.HandleCode;
            SlaveRegister = _item.SlaveRegister;
            SlaveCount = _item.SlaveCount;
            MasteRegister = _item.MasteRegister;
        }

        public int ItemID { get; private set; }
        public string SlaveID { get; private set; }
        public string HandleCode { get; private set; }
        public string SlaveRegister { get; private set; }
        public string SlaveCount { get; private set; }
        public string MasteRegister { get; private set; }
    }
}
