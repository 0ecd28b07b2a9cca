/*
 * Page view model that only hands the app settings to ViewModelBase.
 */
using KingdomOfAztec.Services.Interfaces;

namespace KingdomOfAztec.ViewModels;

public class FirstGameHelperPageViewModel : ViewModelBase
{
    public FirstGameHelperPageViewModel(IAppSettings settings) : base(settings)
    {
    }
}
