using System.ComponentModel;
using System.Linq;

namespace SolmeLin.Device
{
    /// <summary>
    /// Keeps the PLC model chosen for the program (one shared instance) and builds the device
    /// object of a model.
    /// </summary>
    public class DeviceManager : INotifyPropertyChanged
    {
        private static DeviceManager plcDeviceManager;

        private PLCType selectDeviceType;
        private PLCDevice selectDevice;

        /// <summary>
        /// Starts on FGs_32MT_A, the same model as PLCDevice.DefaultDevice.
        /// </summary>
        private DeviceManager()
        {
            selectDeviceType = PLCType.FGs_32MT_A;
            selectDevice = GetDeviceByType(selectDeviceType);
        }

        /// <summary>
        /// The shared manager, made on first use.
        /// </summary>
        public static DeviceManager GetPLCDeviceManager()
        {
            if (plcDeviceManager == null)
            {
                plcDeviceManager = new DeviceManager();
            }
            return plcDeviceManager;
        }

        #region Selection
        /// <summary>
        /// Device of the selected model; changes only through SetSelectDeviceType.
        /// </summary>
        public PLCDevice SelectDevice { get { return selectDevice; } }

        /// <summary>
        /// Selects a model and builds its device. Null or the model already selected changes
        /// nothing and raises no event.
        /// </summary>
        public void SetSelectDeviceType(PLCType type)
        {
            if (type == null || type == selectDeviceType)
            {
                return;
            }
            selectDeviceType = type;
            selectDevice = GetDeviceByType(type);
            IvProp("SelectDevice");
        }

        /// <summary>
        /// For a list's selected item: a PLCType, or a model name as PLCType.ToString gives it.
        /// Anything else (null included) keeps the current selection.
        /// </summary>
        public void SetSelectDeviceType(object item)
        {
            PLCType type = item as PLCType;
            if (type == null && item is string)
            {
                type = PLCType.List.FirstOrDefault(t => t.Name == (string)item);
            }
            SetSelectDeviceType(type);
        }

        /// <summary>
        /// Model at the given position of PLCType.List, or null when the index is out of range.
        /// </summary>
        public PLCType GetTypeByIndex(int index)
        {
            if (index < 0 || index >= PLCType.List.Count)
            {
                return null;
            }
            return PLCType.List[index];
        }
        #endregion

        #region Factory
        /// <summary>
        /// Builds a new device for the model. The V2.5 models share the device class of their
        /// first version, and null gives the default FGs_32MT_A device.
        /// </summary>
        public static PLCDevice GetDeviceByType(PLCType type)
        {
            if (type == null)
            {
                return new FGs32MTDevice(PLCType.FGs_32MT_A);
            }
            switch (type.Type)
            {
                case EnumPLCType.FGs_16MR_A:
                    return new FGs16MRDevice(type);
                case EnumPLCType.FGm_64MT_A:
                    return new FGm64MTDevice(type);
                case EnumPLCType.EA_GC043_16M4AI:
                case EnumPLCType.EA_GC043_16M4AI_V2_5:
                case EnumPLCType.SK_GC043_16M4AA:
                    return new EA_GC043_16M4AIDevice(type);
                case EnumPLCType.EA_GC050_32MAI:
                case EnumPLCType.EA_GC050_32MAI_V2_5:
                    return new EA_GC050_32MAIDevice(type);
                case EnumPLCType.EA_GC070_24MAI:
                    return new EA_GC070_24MAIDevice(type);
                case EnumPLCType.EA_GC070_24MAA:
                case EnumPLCType.EA_GC070_24MAA_V2_5:
                    return new EA_GC070_24MAADevice(type);
                case EnumPLCType.EA_GC070_32MAA:
                case EnumPLCType.EA_GC070_32MAA_V2_5:
                    return new EA_GC070_32MAADevice(type);
                case EnumPLCType.SK_GC070_32MAA:
                case EnumPLCType.SK_GC070_32MAA_V2_5:
                    return new SK_GC070_32MAADevice(type);
                case EnumPLCType.FGs_32MT_A:
                default:
                    return new FGs32MTDevice(type);
            }
        }
        #endregion

        #region Notification
        public event PropertyChangedEventHandler PropertyChanged;

        protected void IvProp(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
