/*
 * Reads the platform device's manufacturer, model, OS version and identifier from
 * CrossDeviceInfo.Current again on every property access.
 */
using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace MagnuM.Services.DeviceInfo
{
    public sealed class DeviceInfoProviderService : IDeviceInfoProviderService
    {
        public string Manufacturer => CrossDeviceInfo.Current.Manufacturer;

        public string Model => CrossDeviceInfo.Current.Model;

        public string OsVersion => CrossDeviceInfo.Current.Version;

        public string DeviceId => CrossDeviceInfo.Current.Id;
    }
}
