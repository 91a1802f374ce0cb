/*
 * HVACDevice variant that keeps the base class's default-zone choice and active-zone mask
 * unchanged.
 */
namespace SoldeRa.Widget
{
    using SoldeRa.Communication.Protocol;
    using SoldeRa.Config;

    public class HVACDeviceMulti : HVACDevice
    {
        public HVACDeviceMulti(AddInConfig config) : base(config)
        {
        }
    }
}
