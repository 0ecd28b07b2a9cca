/*
 * Base for the app's view models: holds the injected IAppSettings, a vibration scaled by the
 * stored vibration power, and a back command that buzzes and then pops one Shell level.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using KingdomOfAztec.Services.Interfaces;
using System.Windows.Input;

namespace KingdomOfAztec.ViewModels;

public class ViewModelBase : ObservableObject
{
    public ICommand GoBackCommand => new Command(OnGoBack);

    protected virtual IAppSettings AppSettings { get; set; }

    public ViewModelBase(IAppSettings settings)
    {
        AppSettings = settings;
    }

    public virtual void Vibrate()
    {
        if(AppSettings.VibrationPower != 0)
        {
            // Duration uses integer arithmetic, e.g. power 5 gives 50 * 5 / 10 = 25 ms, and power
            // 0 skips vibrating entirely.
            Vibration.Vibrate(50 * AppSettings.VibrationPower/10);
        }
    }

    public virtual async void OnGoBack()
    {
        Vibrate();
        await Shell.Current.GoToAsync("..");
    }
}
