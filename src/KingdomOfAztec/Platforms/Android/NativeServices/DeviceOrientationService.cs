using Android.Content;
using KingdomOfAztec.Services.Interfaces;
using Microsoft.Maui.Controls.PlatformConfiguration;

namespace KingdomOfAztec.Platforms.Android.NativeServices
{
    public class DeviceOrientationService : IDeviceOrientationService
    {
        public void LoockOrientation(DeviceOrientation deviceOrientation)
        {
        }
    }
}
