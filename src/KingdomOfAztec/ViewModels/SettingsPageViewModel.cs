/*
 * Backs the settings screen: volume and vibration values are persisted to AppSettings and applied
 * to the audio player or the vibrator. The score can also be reset, with a toast confirming it.
 * Setters act at once, so moving a bound slider takes effect on each change.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using KingdomOfAztec.Services.Interfaces;
using System.Windows.Input;

namespace KingdomOfAztec.ViewModels;

public class SettingsPageViewModel : ViewModelBase
{
    private readonly IAudioController _controller;
    private int _volumeValue;
    private int _vibrationValue;
    public int VolumeValue
    {
        get => _volumeValue;
        set
        { 
            SetProperty(ref _volumeValue, value);
            // The constructor sets VolumeValue before assigning _controller, so the initial load
            // only stores the field and neither writes settings nor touches the player.
            if(_controller != null)
            {
                AppSettings.VolumePower = value;
                // Scales the integer to a fraction, e.g. 50 becomes 0.5.
                UpdateVolumeSettings(value / 100d);
            }
        }
    }
    public int VibrationValue
    {
        get => _vibrationValue;
        set
        {
            SetProperty(ref _vibrationValue, value);
            UpdateVibrationSettings(value);
        }
    }
    public bool CanVibrate { get; set; }
    public SettingsPageViewModel(IAppSettings settings, IAudioController controller) : base(settings)
    {
        VolumeValue = settings.VolumePower;
        VibrationValue = settings.VibrationPower;
        _controller = controller;
    }

    public ICommand ResetScoreCommand => new Command(OnResetScore);

    private async void OnResetScore()
    {
        // Overwrites the stored score with 8000, then shows a short toast at font size 14.
        AppSettings.Score = 8000;
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        string text = $"The score was successfully reset to 8000!";
        ToastDuration duration = ToastDuration.Short;
        double fontSize = 14;

        await Toast.Make(text, duration, fontSize).Show(cancellationTokenSource.Token);
    }

    private void UpdateVolumeSettings(double value)
    {
        // Anything at or below 0.1 (a VolumeValue of 10 or less) mutes the player entirely.
        if(value > 0.1 )
        {
            _controller.Player.Volume = value;
        }
        else
        {
            _controller.Player.Volume = 0;
        }
    }
    private void UpdateVibrationSettings(int value)
    {
        // CanVibrate defaults to false, so until the view sets it, vibration changes (including
        // the constructor's) are neither stored nor felt.
        if(!CanVibrate)
        {
            return;
        }
        AppSettings.VibrationPower = value;
        if (value != 0)
        {
            // A non-zero value gives a test buzz, whose strength comes from the power just stored.
            Vibrate();
        }
    }
}
