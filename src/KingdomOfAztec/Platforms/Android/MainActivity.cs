/*
 * Android launcher activity that locks the app to portrait. After MAUI creates its window, it
 * draws content edge to edge with the system bars hidden.
 */
using Android.App;
using Android.Content.PM;
using Android.Media;
using Android.Runtime;
using Android.OS;
using Android.Views;
using AndroidX.Core.View;


namespace KingdomOfAztec
{
    /// <summary>
    /// Listing these changes keeps the activity from being recreated on rotation, resize, UI mode
    /// or density changes.
    /// </summary>
    [Activity(Theme = "@style/TransparentSplash", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait,  ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            WindowCompat.SetDecorFitsSystemWindows(Window, false);

            var windowInsetsController = WindowCompat.GetInsetsController(Window, Window.DecorView);

            if (windowInsetsController != null)
            {
                // Hidden bars reappear briefly when the user swipes from a screen edge.
                windowInsetsController.SystemBarsBehavior = (int)WindowInsetsControllerBehavior.ShowTransientBarsBySwipe;
                windowInsetsController.Hide(WindowInsetsCompat.Type.SystemBars());
            }

            // ShortEdges lets content extend into the display cutout area.
            Window.Attributes.LayoutInDisplayCutoutMode = Android.Views.LayoutInDisplayCutoutMode.ShortEdges;
            Window.AddFlags(WindowManagerFlags.LayoutNoLimits);
        }
    }
}
