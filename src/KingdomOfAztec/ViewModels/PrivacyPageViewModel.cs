/*
 * Backs the privacy consent screen: one command opens the policy in the system browser, and the
 * other stores the "privacy" flag and swaps the root page to the app shell.
 */
using System.Windows.Input;
using KingdomOfAztec.Services.Interfaces;

namespace KingdomOfAztec.ViewModels;

public class PrivacyPageViewModel : ViewModelBase
{
    #region Commands

    
    public ICommand OpenPolicyCommand => new Command(OnOpenPolicy);

    public ICommand AcceptedClickedCommand => new Command(OnAcceptedClicked);
    
    #endregion


    public PrivacyPageViewModel(IAppSettings settings) : base(settings)
    {
    }



    private async void OnAcceptedClicked()
    {
        // Stored before the switch so that later launches skip this screen and go straight to the
        // shell.
        Preferences.Default.Set("privacy", true);

        Vibrate();
        Application.Current!.MainPage = new AppShell();
    }
    
    private async void OnOpenPolicy()
    {
        Vibrate();
        await Launcher.OpenAsync("https://policy-site.example");
    }


    

    
}
