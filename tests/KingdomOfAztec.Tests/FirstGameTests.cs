using KingdomOfAztec.Services.Implementation;
using KingdomOfAztec.ViewModels;
using KingdomOfAztec.Views;
using KingdomOfAztec.Views.Custom.SlotView;
using Microsoft.Maui.Controls;

namespace KingdomOfAztec.Tests;

public class FirstGameTests
{
    static readonly string[] Symbols = { "a", "b", "j", "k", "ten", "wild", "q", "ws" };

    static (Phone, FirstGamePageViewModel) OpenGame()
    {
        var phone = Phone.AtMenu();
        Assert.Contains("orientation requested: Landscape", phone.RunTo<FirstGamePage>("tap PLAY#1"));
        return (phone, phone.ViewModel<FirstGamePageViewModel>());
    }

    // Gives each reel a list whose window at index 5 shows the given rows, top first.
    static void SetWindow(FirstGamePageViewModel game, params string[] rows)
    {
        var cells = rows.Select(row => row.Split(' ')).ToArray();
        List<string> Reel(int column)
        {
            // Three copies of Symbols. SlotView stopping at 5 puts reel[6] on top, then 5, then 4,
            // so row 0 of the window is cells[0].
            var reel = Enumerable.Repeat(Symbols, 3).SelectMany(x => x).ToList();
            (reel[6], reel[5], reel[4]) = (cells[0][column], cells[1][column], cells[2][column]);
            return reel;
        }
        (game.FirstSlotImages, game.SecondSlotImages, game.ThirdSlotImages, game.FourthSlotImages, game.FivthSlotImages) =
            (Reel(0), Reel(1), Reel(2), Reel(3), Reel(4));
        game.FirstIndex = game.SecondIndex = game.ThirdIndex = game.FourthIndex = game.FifthIndex = 5;
    }

    [Fact]
    public void FirstGame_SpinTakesTheBetAndPaysTheRunThatTheReelsShow()
    {
        var (phone, game) = OpenGame();
        using var _ = phone;
        Assert.Equal(7900, game.Total);
        Assert.NotEqual(Enumerable.Repeat(Symbols, 3).SelectMany(x => x), game.FirstSlotImages);
        phone.RunIdle(game, "tap game1_up_btn");
        Assert.Equal(200, game.Bet);
        phone.RunIdle(game, "tap game1_betbtn");
        Assert.Equal(100, game.Bet);

        SetWindow(game, "a k ten j q", "b b b a ten", "j q ws k a");
        // game1_up_btn is tapped mid-spin, and the Bet of 100 checked below shows the tap did
        // nothing while the controls were off.
        phone.Run("tap SPIN", "wait 300", "tap game1_up_btn", "wait 700");
        Assert.True(game.AreControlsDisabled);
        Assert.Equal(7800, game.Total);
        Assert.Equal(100, game.Bet);

        phone.Until(() => !game.AreControlsDisabled, 15000);
        // Only the middle row has a run, b b b from the left, and the test expects 350 for it, so
        // Total goes from 7800 to 8150.
        Assert.Equal(350, game.Win);
        Assert.Equal(8150, game.Total);
        Assert.Equal(8150, new AppSettings().Score);
        var reel = phone.Find<SlotView>("firstSv").Children.Cast<Image>().Select(image => image.Source.ToString());
        Assert.Equal(new[] { "a", "b", "j" }, reel);
        Assert.Equal(24, game.FirstSlotImages.Count);

        Assert.Contains("orientation requested: Portrait", phone.RunTo<MenuPage>("back"));
    }

    [Fact]
    public void FirstGame_WildsPay80EachFiveWildsPayFiveBetsAndNoSpinBelowTheBet()
    {
        var (phone, game) = OpenGame();
        using var _ = phone;

        SetWindow(game, "a k ten j q", "wild b q a ten", "j q ws k wild");
        var count = game.CountWin();
        phone.Until(() => count.IsCompleted);
        Assert.Equal(160, game.Win);

        SetWindow(game, "a k ten j q", "wild wild wild wild wild", "j q ws k a");
        count = game.CountWin();
        phone.Until(() => count.IsCompleted);
        // Win and Total add up over the two counts: 160 for the two wilds, then 500, five bets of
        // 100, for the five wilds. So Win reaches 660 and Total 7900 + 660 = 8560.
        Assert.Equal(660, game.Win);
        Assert.Equal(8560, game.Total);

        game.Total = 50;
        // With Total 50, below the bet of 100, the spin is refused: there is no vibrate line, the
        // controls stay on and Total is untouched.
        Assert.DoesNotContain("vibrate", phone.Run("tap SPIN", "wait 300"));
        Assert.False(game.AreControlsDisabled);
        Assert.Equal(50, game.Total);
    }

    [Fact]
    public void FirstGameInfo_ShowsTheRulesAndBackReturnsToTheSameGame()
    {
        var (phone, game) = OpenGame();
        using var _ = phone;
        phone.RunIdle(game, "tap game1_up_btn");

        Assert.Contains("orientation requested: Portrait", phone.RunTo<FirstGameHelperPage>("tap game1_info", "tap game1_info"));

        Assert.Contains("orientation requested: Landscape", phone.RunTo<FirstGamePage>("tap back.png"));
        Assert.Same(game, phone.Page.BindingContext);
        Assert.Equal(7900, game.Total);
        Assert.Equal(200, game.Bet);

        // Tapping game1_info during a spin leaves the game page where it is.
        phone.Run("tap SPIN", "wait 200", "tap game1_info", "wait 400");
        Assert.IsType<FirstGamePage>(phone.Page);
        phone.RunTo<MenuPage>("back");
    }
}
