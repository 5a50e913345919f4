/*
 * Exposes the device manufacturer, model, OS version and identifier as strings.
 */
namespace MagnuM.Services.DeviceInfo
{
    public interface IDeviceInfoProviderService
    {
        string Manufacturer { get; }
        string Model { get; }
        string OsVersion { get; }
        string DeviceId { get; }
    }
}
