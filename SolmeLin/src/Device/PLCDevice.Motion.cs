/*
 * A device that reports the Motion product series and adds nothing else.
 */
using SolmeLin.Core.Models;
using SolmeLin.Utility;
namespace SolmeLin.Device
{
    public class MotionDevice : Device
    {
        public override EnumSeries ProductSeries
        {
            get { return EnumSeries.Motion; }
        }
    }
}
