/*
 * Plays the second slot game, reached by the second PLAY button, on six reels with a 4-row window.
 * OpenGame loads each reel with a 20-entry list of repeated Symbols whose window at stop index 5
 * holds the rows of Cell. The tests follow the bet, Win, Total and stored Score, both with turbo
 * and with the bonus wheel.
 */
using KingdomOfAztec.Services.Implementation;
using KingdomOfAztec.ViewModels;
using KingdomOfAztec.ViewModels.Popups;
using KingdomOfAztec.Views.Custom.SlotView;
using KingdomOfAztec.Views.Popups;
using Microsoft.Maui.Controls;

namespace KingdomOfAztec.Tests;

public class SecondGameTests
{
    static readonly string[] Symbols = { "g2_green", "g2_blue", "g2_gb", "g2_gg", "g2_purple", "g2_red", "g2_yellow", "g2_pyramid" };

    // No two equal neighbours in the 4 by 6 window at index 5 but a run of three g2_red across its second row.
    static string Cell(int row, int column) => row == 1 && column < 3 ? "g2_red" : Symbols[(3 * row + column) % 8];

    static (Phone, SecondGamePageViewModel) OpenGame()
    {
        var phone = Phone.AtMenu();
        phone.RunTo<Views.SecondGamePage>("tap PLAY#2");
        var game = phone.ViewModel<SecondGamePageViewModel>();
        List<string> Reel(int column)
        {
            var reel = Enumerable.Range(0, 20).Select(i => Symbols[i % 8]).ToList();
            // Row 0 goes to reel[6] and row 3 to reel[3], so with the stop at 5 the top row shows
            // Cell(0, column). For example, Cell(1, 1) is g2_red and Cell(2, 3) is Symbols[9 % 8],
            // g2_blue.
            for (int row = 0; row < 4; row++) reel[6 - row] = Cell(row, column);
            return reel;
        }
        (game.FirstColumnImageSources, game.SecondColumnImageSources, game.ThirdColumnImageSources) = (Reel(0), Reel(1), Reel(2));
        (game.FourthColumnImageSources, game.FivthColumnImageSources, game.SixthColumnImageSources) = (Reel(3), Reel(4), Reel(5));
        game.FirstIndex = game.SecondIndex = game.ThirdIndex = game.FourthIndex = game.FifthIndex = game.SixthIndex = 5;
        return (phone, game);
    }

    [Fact]
    public void SecondGame_WithTurboAWinIsCountedAtOnce()
    {
        var (phone, game) = OpenGame();
        using var _ = phone;
        Assert.Equal(8000, game.Total);
        phone.Run("tap game2_turboon");
        Assert.True(game.IsTurboOn);
        Assert.Contains("[game2_turbooff]", phone.Run("show"));
        // With turbo on, the reels' Duration is 150 ms.
        Assert.Equal(150, phone.Find<SlotView>("secondColumn").Duration);

        phone.Run("tap game2_respin_btn", "wait 300");
        Assert.Equal(7900, game.Total);
        Assert.False(game.AreControlsEnabled);

        phone.Until(() => game.AreControlsEnabled, 15000);
        Assert.Null(phone.Host.Popup);
        Assert.Equal(470, game.Win);
        // 7900 + 470 = 8370, and with turbo no popup is left open.
        Assert.Equal(8370, game.Total);
        Assert.Equal(8370, new AppSettings().Score);
        var reel = phone.Find<SlotView>("secondColumn").Children.Cast<Image>().Select(image => image.Source.ToString());
        // Cell(0..3, 1) top first: g2_blue, g2_red, g2_pyramid, g2_gb.
        Assert.Equal(Enumerable.Range(0, 4).Select(row => Cell(row, 1)), reel);
    }

    [Fact]
    public void SecondGame_TheNewBetAndAWinWithoutTurboPlayTheBonusWheel()
    {
        var (phone, game) = OpenGame();
        using var _ = phone;
        phone.Run("tap game2_betbtn", "wait 100");
        var bet = Assert.IsType<ChangeBetPopup>(phone.Host.Popup).BindingContext;
        phone.RunIdle(bet, "tap game2_bet_plus");
        Assert.Equal(200, new AppSettings().SecondGameBet);
        phone.RunIdle(bet, "tap game2_bet_minus", "tap game2_bet_minus");
        Assert.Equal(100, new AppSettings().SecondGameBet);
        new AppSettings().Score = 250;
        // With Score set to 250, the two plus taps leave a bet of 200, which the spin below takes
        // from 8000 to 7800.
        phone.RunIdle(bet, "tap game2_bet_plus", "tap game2_bet_plus", "tap outside");
        Assert.Null(phone.Host.Popup);

        phone.Run("tap game2_respin_btn");
        Assert.Equal(7800, game.Total);
        phone.Until(() => phone.Host.Popup is BonusGamePopup, 15000);
        var wheel = (BonusGamePopupViewModel)phone.Host.Popup.BindingContext;
        phone.Run("tap Spin");
        phone.Until(() => phone.Host.Popup == null, 12000);

        // Multiplier 0 sets Win to -200 and leaves Total at 7800. Otherwise the win is 950 per
        // multiplier, so a multiplier of 2 gives Win 1900 and Total 9700.
        long win = wheel.Multiplier == 0 ? -200 : 950 * wheel.Multiplier;
        phone.Until(() => game.Win == win, 20000);
        Assert.Equal(7800 + Math.Max(win, 0), game.Total);
        phone.Until(() => new AppSettings().Score == game.Total);
    }
}
