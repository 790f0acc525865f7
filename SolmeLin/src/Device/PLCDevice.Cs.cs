/*
 * Base of the product devices, exposing only which product series each belongs to.
 */
namespace SolmeLin.Device
{
    public abstract class Device : IDevice
    {
        protected Device()
        {
        }

        public abstract EnumSeries ProductSeries { get; }
    }
}
