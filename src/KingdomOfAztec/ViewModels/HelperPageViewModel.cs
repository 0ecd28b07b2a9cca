/*
 * Backs an intro screen listing two helper image names. Its start command replaces the app's root
 * page, choosing by the stored "privacy" flag, which is written when the policy is accepted.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using KingdomOfAztec.Services.Implementation;
using KingdomOfAztec.Services.Interfaces;
using KingdomOfAztec.Views;

namespace KingdomOfAztec.ViewModels;

public partial class HelperPageViewModel : ViewModelBase
{
    [ObservableProperty] private List<string> _images;

    public ICommand StartButtonCommand => new Command(OnStartButtonCommand);
    
    public HelperPageViewModel(IAppSettings settings) : base(settings)
    {
        Images = new List<string> { "helper_first", "helper_second" };
    }
    
    
    private void OnStartButtonCommand()
    {
        // Defaults to false, so a first run with no stored flag goes to the privacy page.
        if (Preferences.Default.Get("privacy", false))
        {
            Application.Current!.MainPage = new AppShell();
            return;
        }

        var vm = ServicesHelper.GetService<PrivacyPageViewModel>();
            
        Application.Current!.MainPage = new NavigationPage(new PrivacyPage(vm));
    }
}
