using System;

namespace SolmeLin.Shell.Managers
{
    /// <summary>
    /// Pack URIs for images compiled as resources into the SolmeLin assembly; moving or renaming a
    /// file breaks the matching path.
    /// </summary>
    public class IconManager
    {
        public const String RoutineImage = "pack://application:,,,/SolmeLin;component/Resources/Image/MainStyle/Routines.png";
        public const String FuncImage = "pack://application:,,,/SolmeLin;component/Resources/Image/MainStyle/FUNC.png";
        public const String ModbusImage = "pack://application:,,,/SolmeLin;component/Resources/Image/MainStyle/ModBusTable.png";
        public const String SFCImage = "pack://application:,,,/SolmeLin;component/Resources/Image/SFC/SFC.png";
    }
}
