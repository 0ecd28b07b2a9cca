/*
 * Drives the splash screen: a looping "Loading" title and a two-stage progress bar while banner
 * data is fetched. StartLoading moves progress 0 → 0.3 over 3 s, then awaits the banner call. If
 * data arrives, progress goes 0.3 → 1 and BannerPage becomes the root. A null result or any
 * exception finishes the bar and opens HelperPage with a view model from the service helper.
 * ProgressBar must be set before StartLoading runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using epj.ProgressBar.Maui;
using KingdomOfAztec.Services.Implementation;
using KingdomOfAztec.Services.Interfaces;
using KingdomOfAztec.Views;

namespace KingdomOfAztec.ViewModels
{
    public partial class SplashPageViewModel : ViewModelBase
    {
        private readonly IBannerCaller caller;
        [ObservableProperty]
        double _progressValue;

        [ObservableProperty]
        string _title;
        public epj.ProgressBar.Maui.ProgressBar ProgressBar { get; set; }
        public SplashPageViewModel(IAppSettings settings, IBannerCaller bannerCaller) : base(settings)
        {
            caller = bannerCaller;
        }

        public async Task StartLoading()
        {
            StartTextAnimation();
            Animation animation = new(v => ProgressBar.Progress = (float)v, 0, 0.3f,Easing.SinInOut);
            ProgressBar.Animate("start", animation, length: 3000);
            // Waits as long as the first animation so the second stage starts where it ends.
            await Task.Delay(3000);
            Animation confirmAnimation = new(v => ProgressBar.Progress = (float)v, 0.3f, 1,Easing.SinInOut);
            try
            {
                var data = await caller.CallForBannerData();
                // Null data is sent down the same failure path as a thrown exception.
                if (data == null)
                    throw new Exception();
                ProgressBar.Animate("confirmOk", confirmAnimation, length: 5000);
                // Waits 50 ms past the 5000 ms animation so the bar reaches 1 before the page is
                // swapped.
                await Task.Delay(5050);
                Application.Current.MainPage = new NavigationPage(new BannerPage(caller));
            }
            catch (Exception ex) 
            {
                // Starts the failure animation only when the success animation is not still
                // running.
                if (!ProgressBar.AnimationIsRunning("confirmOk"))
                {
                    ProgressBar.Animate("confirmEx", confirmAnimation, length: 5000);
                    await Task.Delay(5050);
                }

                var vm = ServicesHelper.GetService<HelperPageViewModel>();
                Application.Current.MainPage = new NavigationPage(new HelperPage(vm));
            }
        }
        /// <summary>
        /// Cycles the title through "Loading" plus one to four dots, 600 ms apart. The un-awaited
        /// self-call starts the next cycle, and nothing in this class stops it.
        /// </summary>
        private async void StartTextAnimation()
        {
            Title = "Loading";
            await Task.Delay(600);
            Title += ".";
            await Task.Delay(600);
            Title += ".";
            await Task.Delay(600);
            Title += ".";
            await Task.Delay(600);
            Title += ".";
            StartTextAnimation();
        }

    }
}
