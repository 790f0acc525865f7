/*
 * Describes one special register as settable properties: id, base with offset, description text,
 * and read and write permission.
 */
using SolmeLin.Shell.Windows;
using SolmeLin.Utility;

namespace SolmeLin.Device
{
    public class SpecialRegister
    {
        public int ID { set; get; }
        public string Base { set; get; }
        public int Offset { set; get; }
        public string Describe { set; get; }
        public bool CanRead { set; get; }
        public bool CanWrite { set; get; }
    }
}
