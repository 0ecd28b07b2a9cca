/*
 * Starts the app on a splash page whose view model comes from the service container. It pauses the
 * shared audio player when the app goes to the background and plays it again on resume.
 */
using KingdomOfAztec.Services.Implementation;
using KingdomOfAztec.Services.Interfaces;
using KingdomOfAztec.ViewModels;
using KingdomOfAztec.Views;
using Microsoft.Extensions.DependencyInjection;

namespace KingdomOfAztec
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            var splashPageVM = ServicesHelper.Current.GetService<SplashPageViewModel>();
            MainPage = new SplashPage(splashPageVM);
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            var audioController = ServicesHelper.GetService<IAudioController>();
            // Player can be null, so both handlers check it before use.
            if (audioController.Player != null)
                audioController.Player.Pause();
        }
        protected override void OnResume()
        {
            base.OnResume();
            var audioController = ServicesHelper.GetService<IAudioController>();
            if (audioController.Player != null)
                audioController.Player.Play();
        }
    }
    
}
