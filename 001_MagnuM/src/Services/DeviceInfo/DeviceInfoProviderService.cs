using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace MagnuM.Services.DeviceInfo
{
    public sealed class DeviceInfoProviderService : IDeviceInfoProviderService
    {
        public string Manufacturer => Device.RuntimePlatform;

        public string Model => CrossDeviceInfo.Current.Model;

        public string OsVersion => CrossDeviceInfo.Current.Version;

        public string DeviceId => CrossDeviceInfo.Current.Id;
    }
}
