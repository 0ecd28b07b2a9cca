/*
 * Tests the daily reward page, opened from the menu by prize.png. A Day N GradientLabel
 * highlighted in #FF9901 marks the day to claim, and a check.png image in a day's Grid marks a
 * claimed day. The day reached and the last claim time are kept in the preferences file as day and
 * prevGainTime.
 */
using System.Text.Json;
using KingdomOfAztec.CustomRenders;
using KingdomOfAztec.Services.Implementation;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace KingdomOfAztec.Tests;

public class RewardTests
{
    static bool Checked(Phone phone, string day) =>
        phone.Find<Grid>(day).Children.OfType<Image>().Any(image => image.Source.ToString() == "check.png");

    static readonly Color Highlight = Color.FromArgb("#FF9901");

    [Fact]
    public void Reward_FirstVisitClaimsDayOneOnceADay()
    {
        using var phone = Phone.AtMenu();
        phone.RunTo<Views.RewardPage>("tap prize.png");
        Assert.Equal(Highlight, phone.Find<GradientLabel>("Day 1").FirstColor);
        Assert.Equal(Highlight, phone.Find<GradientLabel>("+500").FirstColor);

        phone.Run("tap Claim", "tap Claim");
        phone.Until(() => phone.Preferences.Contains("\"day\":2"));
        // There are three Claim taps in all, yet Score is 8500, 8000 plus one +500, so the same
        // day counts only once.
        phone.Run("tap Claim", "wait 800");
        Assert.True(Checked(phone, "first"));
        Assert.Equal(8500, new AppSettings().Score);
        Assert.Contains("\"prevGainTime\"", phone.Preferences);

        phone.RunTo<Views.MenuPage>("tap back.png");
        phone.RunTo<Views.RewardPage>("tap prize.png");
        Assert.True(Checked(phone, "first"));
        Assert.False(Checked(phone, "second"));
        var stored = phone.Preferences;
        phone.Run("tap Claim", "wait 800");
        // After a claim earlier that day, a new tap changes neither the preferences file nor the
        // Score.
        Assert.Equal(stored, phone.Preferences);
        Assert.Equal(8500, new AppSettings().Score);
    }

    [Fact]
    public void Reward_ClaimingDaySevenStartsAgainAtDayOne()
    {
        // prevGainTime is two days back, so day 7 is open to claim, and after the claim the stored
        // day goes back to 1.
        var twoDaysAgo = JsonSerializer.Serialize(DateTime.Now.AddDays(-2));
        using var phone = Phone.AtMenu($"{{\"privacy\":true,\"day\":7,\"prevGainTime\":{twoDaysAgo}}}");
        phone.RunTo<Views.RewardPage>("tap prize.png");
        Assert.Equal(Highlight, phone.Find<GradientLabel>("Day 7").FirstColor);
        Assert.All(new[] { "first", "second", "third", "fourth", "fifth", "sixth" }, day => Assert.True(Checked(phone, day)));
        Assert.False(Checked(phone, "seventh"));

        phone.Run("tap Claim");
        phone.Until(() => phone.Preferences.Contains("\"day\":1"));
        Assert.True(Checked(phone, "seventh"));
        Assert.Equal(0, phone.Find<GradientLabel>("+10000").Opacity);
        Assert.IsType<Views.RewardPage>(phone.Page);
    }
}
