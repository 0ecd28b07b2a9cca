/*
 * Shows the image of the banner last called through IBannerCaller. Tapping the banner opens its
 * action link, or, when no action is set, replaces the main page with the helper page.
 */
using KingdomOfAztec.Services.Implementation;
using KingdomOfAztec.Services.Interfaces;
using KingdomOfAztec.ViewModels;
using System;

namespace KingdomOfAztec.Views
{
    public partial class BannerPage : ContentPage
    {
        private readonly IBannerCaller _bannerCaller;

        public BannerPage(IBannerCaller caller)
		{
            _bannerCaller = caller;

			InitializeComponent();
			// Banner data must already be set before this page is built, because it is read here
			// without a null check.
			bannerImage.Source = _bannerCaller.LastCalledBannerData.BannerSource;
		}
        private async void BannerTapped(object sender, TappedEventArgs e)
        {
            if (_bannerCaller.LastCalledBannerData.Action != null && _bannerCaller.LastCalledBannerData.Action != string.Empty)
            {
                await Launcher.OpenAsync(_bannerCaller.LastCalledBannerData.Action);
            }
            else
            {
            var vm = ServicesHelper.GetService<HelperPageViewModel>();
            // Replacing MainPage discards this page and its navigation history.
            Application.Current.MainPage = new NavigationPage(new HelperPage(vm));
            }
        }
    }
}
