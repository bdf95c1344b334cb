/*
 * Numeric identifiers for the supported device models, stored as int values 0 through 6.
 */
namespace Framewrok.Hid
{
    public enum DeviceID : int
    {
        DEVICE_T95U = 0,
        DEVICE_T99U = 1,
        DEVICE_FLX900 = 2,
        DEVICE_MQ0U5 = 3,
        DEVICE_MQ0G3_USB = 4,
        DEVICE_MQ0G3_DONGLE = 5,
        DEVICE_T95U_B = 6
    };
}
