/*
 * Backs the main menu, and initialises the audio controller once at construction. Each of the five
 * commands vibrates and sends the shell to one game, the reward page or the settings page.
 * HasNavigated is a one-shot latch shared by all five, so after the first accepted tap every later
 * tap is ignored until the flag is set back to false through its public setter.
 */
using System.Windows.Input;
using KingdomOfAztec.Services.Interfaces;

namespace KingdomOfAztec.ViewModels;

public class MenuPageViewModel : ViewModelBase
{
    /// <summary>
    /// Set before the navigation is awaited, so a second tap arriving during that await is already
    /// blocked.
    /// </summary>
    public bool HasNavigated { get; set; }

    #region Commands

    public ICommand NavigateToSettingsCommand => new Command(OnNavigateToSettings);

    public ICommand NavigateToFirstGameCommand => new Command(OnNavigateToFirstGame);

    public ICommand NavigateToSecondGameCommand => new Command(OnNavigateToSecondGame);
    
    public ICommand NavigateToThirdGameCommand => new Command(OnNavigateToThirdGame);

    public ICommand ClaimDailyRewardCommand => new Command(OnClaimDailyReward);

    #endregion
    
    public MenuPageViewModel(IAppSettings settings, IAudioController controller) : base(settings)
    {
        controller.Init();
    }


    private async void OnNavigateToFirstGame()
    {
        if (HasNavigated) return;
        
        Vibrate();
        HasNavigated = true;
        await Shell.Current.GoToAsync("/FirstGamePage");
    }
    
    private async void OnNavigateToSecondGame()
    {
        if (HasNavigated) return;
        
        Vibrate();
        HasNavigated = true;
        await Shell.Current.GoToAsync("/SecondGamePage");
    }
    
    private async void OnNavigateToThirdGame()
    {
        if (HasNavigated) return;
        
        Vibrate();
        HasNavigated = true;
        await Shell.Current.GoToAsync("/ThirdGamePage");
    }

    
    private async void OnClaimDailyReward()
    {
        if (HasNavigated) return;
        
        Vibrate();
        HasNavigated = true;
        // Unlike the game routes, reward and settings pass true to animate the transition.
        await Shell.Current.GoToAsync("/RewardPage", true);
    }
    

    private async void OnNavigateToSettings()
    {
        if (HasNavigated) return;
        
        Vibrate();
        HasNavigated = true;
        await Shell.Current.GoToAsync("/SettingsPage", true);
    }


    
}
