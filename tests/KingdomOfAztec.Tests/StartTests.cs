/*
 * Walks start-up through the Phone harness: splash, helper carousel, privacy page, then the menu.
 * The tests cover the policy link, the stored acceptance flag, menu navigation and music pausing
 * on sleep. Each test builds its own Phone, and some seed it with preferences JSON.
 */
using KingdomOfAztec.ViewModels;
using KingdomOfAztec.Views;

namespace KingdomOfAztec.Tests;

public class StartTests
{
    [Fact]
    public void Start_SplashLoadsThenHelperPageWhenTheBannerCallFails()
    {
        using var phone = new Phone();
        Assert.IsType<SplashPage>(phone.Page);

        phone.Run("wait 4000");
        var splash = phone.ViewModel<SplashPageViewModel>();
        Assert.StartsWith("Loading", splash.Title);
        // Four seconds in, the splash shows partial progress, from 5% to 30%.
        Assert.InRange(splash.ProgressBar.Progress, 0.05f, 0.3f);

        phone.Until(() => phone.Page is HelperPage, 12000);
    }

    [Fact]
    public void Onboarding_StartGoesToPrivacyBeforeThePolicyIsAccepted()
    {
        using var phone = new Phone();
        phone.Until(() => phone.Page is HelperPage);
        Assert.Matches(@"carouselHelper\n +Image \[helper_first.png\]\n +Image \[helper_second.png\]", phone.Run("show"));

        phone.Run("tap Start");

        Assert.IsType<PrivacyPage>(phone.Page);
    }

    [Fact]
    public void Privacy_ReadOpensThePolicyAndAcceptStoresItAndShowsTheMenu()
    {
        using var phone = new Phone();
        phone.Until(() => phone.Page is HelperPage);
        phone.Run("tap Start");

        Assert.Contains("open url: https://policy-site.example", phone.Run("tap Read policy"));
        Assert.IsType<PrivacyPage>(phone.Page);

        phone.Run("tap Accept");
        Assert.IsType<MenuPage>(phone.Page);
        // Acceptance is stored as a privacy flag in the preferences JSON, and the menu test seeds
        // its Phone with that same flag.
        Assert.Contains("\"privacy\":true", phone.Preferences);
    }

    [Fact]
    public void Privacy_AcceptedAtAnEarlierStartLetsStartGoStraightToTheMenu()
    {
        using var phone = Phone.AtMenu();
        Assert.IsType<MenuPage>(phone.Page);
    }

    [Fact]
    public void Menu_StartsTheMusicAndReachesEachPageOnceAndBack()
    {
        // With privacy already true, Start skips the privacy page and goes to the menu, which
        // starts looping music at volume 0.5.
        using var phone = new Phone("{\"privacy\":true}");
        phone.Until(() => phone.Page is HelperPage);

        var started = phone.Run("tap Start");
        Assert.Contains("audio: loop True", started);
        Assert.Contains("audio: volume 0.5", started);
        Assert.Contains("audio: play", started);

        var buttons = new (string, Type)[]
        {
            ("prize.png", typeof(RewardPage)), ("gear.png", typeof(SettingsPage)), ("PLAY#1", typeof(FirstGamePage)),
            ("PLAY#2", typeof(SecondGamePage)), ("PLAY#3", typeof(ThirdGamePage))
        };
        foreach (var (button, page) in buttons)
        {
            // Each button is tapped twice in one run. A single back below must still return to the
            // menu, so the double tap may open only one page.
            phone.Run($"tap {button}", $"tap {button}");
            phone.Until(() => page.IsInstanceOfType(phone.Page));

            // Reward and settings pages are left through their back.png image, and game pages
            // through system back.
            phone.RunTo<MenuPage>(phone.Page is RewardPage or SettingsPage ? "tap back.png" : "back");
        }
    }

    [Fact]
    public void SleepPausesTheMusicAndResumePlaysIt()
    {
        using var phone = Phone.AtMenu();

        Assert.Contains("audio: pause", phone.Run("sleep"));
        Assert.Contains("audio: play", phone.Run("resume"));
    }
}
