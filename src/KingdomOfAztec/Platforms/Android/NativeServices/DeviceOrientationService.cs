/*
 * Sets the orientation requested by the current Android activity by mapping the MAUI portrait or
 * landscape value to its Android equivalent.
 */
using Android.App;
using Android.Content.PM;

namespace KingdomOfAztec.Platforms.Android.NativeServices
{
    public class DeviceOrientationService
    {
        private static readonly IReadOnlyDictionary<DisplayOrientation, ScreenOrientation> _androidDisplayOrientationMap = new Dictionary<DisplayOrientation, ScreenOrientation>
        {
            [DisplayOrientation.Portrait] = ScreenOrientation.Portrait,
            [DisplayOrientation.Landscape] = ScreenOrientation.Landscape
        };

        public async Task SetDeviceOrientation(DisplayOrientation displayOrientation)
        {
            var activity = Microsoft.Maui.ApplicationModel.ActivityStateManager.Default.GetCurrentActivity();

            if (activity is not null)
            {
                // Values missing from the map, such as Unknown, leave the activity unchanged.
                if (_androidDisplayOrientationMap.TryGetValue(displayOrientation, out ScreenOrientation androidLandscape))
                {
                    activity.RequestedOrientation = androidLandscape;
                }
            }

            // The delay runs in every case, even when no activity or mapping was found, so
            // awaiting callers resume about 100 ms later.
            await Task.Delay(100);
        }
    }
}
