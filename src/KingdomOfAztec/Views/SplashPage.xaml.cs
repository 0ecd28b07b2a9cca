/*
 * Splash screen: 1.5 seconds after appearing, it gives its progress bar to the view model and
 * awaits loading.
 */
using KingdomOfAztec.ViewModels;

namespace KingdomOfAztec.Views;

public partial class SplashPage : ContentPage
{
	public SplashPage(SplashPageViewModel vm)
	{
		InitializeComponent();
		this.BindingContext = vm;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await Task.Delay(1500);
        var viewModel = BindingContext as SplashPageViewModel;
        // Set before StartLoading, so the view model already holds the bar when loading begins.
        viewModel.ProgressBar = this.progressbar;
        await viewModel.StartLoading();
    }
}
