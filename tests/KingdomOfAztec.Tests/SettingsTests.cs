/*
 * Drives the settings page from the menu through the Phone harness, checking how slider positions
 * map to volume and vibration output, that they survive leaving and reopening the page, and that
 * reset stores a score of 8000.
 */
using KingdomOfAztec.Services.Implementation;
using KingdomOfAztec.Views;
using Microsoft.Maui.Controls;

namespace KingdomOfAztec.Tests;

public class SettingsTests
{
    [Fact]
    public void Settings_SlidersSetVolumeAndVibrationAndResetRestoresTheScore()
    {
        using var phone = Phone.AtMenu();
        // Split then Skip(1) keeps one piece per occurrence, so opening the page must log exactly
        // one vibration.
        Assert.Single(phone.RunTo<SettingsPage>("tap gear.png").Split("vibrate").Skip(1));
        Assert.Equal(40, phone.Find<Slider>("volumeSlider").Value);
        Assert.Equal(40, phone.Find<Slider>("vibrationSlider").Value);

        Assert.Contains("audio: volume 0.8", phone.Run("set volumeSlider 80"));
        Assert.Contains("audio: volume 0", phone.Run("set volumeSlider 5"));
        Assert.Contains("vibrate 500 ms", phone.Run("set vibrationSlider 100"));

        // A fresh AppSettings both writes and reads the stored score.
        new AppSettings().Score = 1234;
        Assert.Contains("toast: The score was successfully reset to 8000!", phone.Run("tap Reset score"));
        Assert.Equal(8000, new AppSettings().Score);

        Assert.Contains("vibrate 500 ms", phone.RunTo<MenuPage>("tap back.png"));
        phone.RunTo<SettingsPage>("tap gear.png");
        Assert.Equal(5, phone.Find<Slider>("volumeSlider").Value);
        Assert.Equal(100, phone.Find<Slider>("vibrationSlider").Value);

        phone.Run("set vibrationSlider 0");
        Assert.DoesNotContain("vibrate", phone.RunTo<MenuPage>("tap back.png") + phone.RunTo<RewardPage>("tap prize.png"));
    }
}
