/*
 * Plays the third game with fixed multipliers set by reflection on the view model's private
 * multipliers field. It then checks the payout, card images, stored score and the bet and spin
 * controls. Total starts at 7900, and Spin takes the 100 bet from 8200 to 8100.
 */
using System.Reflection;
using KingdomOfAztec.Services.Implementation;
using KingdomOfAztec.ViewModels;
using Microsoft.Maui.Controls;

namespace KingdomOfAztec.Tests;

public class ThirdGameTests
{
    static (Phone, ThirdGamePageViewModel) OpenGame(params string[] multipliers)
    {
        var phone = Phone.AtMenu();
        phone.RunTo<Views.ThirdGamePage>("tap PLAY#3");
        var game = phone.ViewModel<ThirdGamePageViewModel>();
        typeof(ThirdGamePageViewModel).GetField("multipliers", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, multipliers);
        return (phone, game);
    }

    /// <summary>
    /// Image sources of a card grid, in child order.
    /// </summary>
    static IEnumerable<string> Sources(Phone phone, string card) =>
        phone.Find<Grid>(card).Children.OfType<Image>().Select(image => image.Source.ToString());

    [Fact]
    public void ThirdGame_ACardPaysBetTimesItsMultiplierThenBetAndSpinPlayAgain()
    {
        // The tapped card takes the first entry and the other cards take the rest in card order.
        // So secondCard gets x3, firstCard x1, and fourthCard 0, which loses.
        var (phone, game) = OpenGame("3", "1", "2", "0", "4", "5");
        using var _ = phone;
        Assert.Equal(7900, game.Total);
        Assert.False(phone.Find<Button>("+").IsEnabled);
        Assert.False(phone.Find<Button>("Spin").IsEnabled);

        phone.Run("tap secondCard");
        // The win is 100 × 3 = 300, and the score grows from 7900 to 8200.
        phone.Until(() => !game.AreControlsDisabled && game.Win == 300 && new AppSettings().Score == 8200);
        Assert.Equal(8200, game.Total);
        Assert.Equal(new[] { "game3_cardbackground.png", "game3_winlight.png", "game3_x3.png" }, Sources(phone, "secondCard"));
        Assert.Contains("game3_x1.png", Sources(phone, "firstCard"));
        Assert.Contains("game3_loselight.png", Sources(phone, "fourthCard"));
        Assert.True(phone.Find<Button>("Spin").IsEnabled);

        // A second card tap after the reveal is ignored: nothing vibrates and the win stays 300.
        Assert.DoesNotContain("vibrate", phone.Run("tap thirdCard", "wait 300"));
        Assert.Equal(300, game.Win);

        phone.RunIdle(game, "tap +");
        Assert.Equal(200, game.Bet);
        // Two minus taps from 200 stop at 100, the lowest bet.
        phone.RunIdle(game, "tap -", "tap -");
        Assert.Equal(100, game.Bet);

        phone.Run("tap Spin");
        Assert.Equal(8100, game.Total);
        Assert.True(game.AreControlsDisabled);
        Assert.False(phone.Find<Button>("+").IsEnabled);
        phone.Until(() => Sources(phone, "secondCard").SequenceEqual(new[] { "game3_cardbackground.png" }));
    }

    [Fact]
    public void ThirdGame_ALosingCardPaysNothingAndTheBetStopsAtTheBalance()
    {
        var (phone, game) = OpenGame("0", "1", "2", "3", "4", "5");
        using var _ = phone;

        phone.Run("tap firstCard");
        phone.Until(() => !game.AreControlsDisabled && new AppSettings().Score == 7900);
        Assert.Equal(0, game.Win);
        Assert.Equal(7900, game.Total);
        Assert.Contains("game3_loselight.png", Sources(phone, "firstCard"));

        // With a balance of 250, the second plus tap cannot raise the bet to 300.
        game.Total = 250;
        phone.RunIdle(game, "tap +", "tap +");
        Assert.Equal(200, game.Bet);
    }
}
