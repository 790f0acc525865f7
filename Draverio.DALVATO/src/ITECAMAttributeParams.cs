/*
 * Describes cam attribute settings with four integer ids and addresses that raise property-change
 * notifications, plus Create, Clone and Load members.
 */
using System.ComponentModel;
namespace Draverio.DALVATO
{
    public interface ITECAMAttributeParams : INotifyPropertyChanged
    {
        int PlsOutId { get; set; }

        int PlsDirId { get; set; }

        int DataParamsAddr { get; set; }

        int StatusBitAddr { get; set; }

        ITECAMAttributeParams Create();

        ITECAMAttributeParams Clone();

        void Load(ITECAMAttributeParams that);
    }
}
