/*
 * Tests the banner that follows the splash, served by a local AdServer. Its /offPath document
 * names a navLink and, as thmbParam, the server's own /banner.png, and each test follows the page
 * the app ends on.
 */
using KingdomOfAztec.Views;
using Microsoft.Maui.Controls;

namespace KingdomOfAztec.Tests;

public class BannerTests
{
    [Fact]
    public void Banner_IsShownAfterTheSplashAndATapOpensItsLink()
    {
        using var server = new AdServer(image => $"{{\"navLink\":\"https://offer.example/\",\"thmbParam\":\"{image}\"}}");
        using var phone = new Phone(bannerUrl: server.Url + "offPath");

        phone.Until(() => phone.Page is BannerPage, 15000);
        var source = (StreamImageSource)phone.Find<Image>("bannerImage").Source;
        // The image must carry exactly the bytes AdServer serves at /banner.png.
        Assert.Equal(AdServer.Image, ((MemoryStream)source.Stream()).ToArray());

        // The tap opens navLink, which the phone reports as an "open url:" line.
        Assert.Contains("open url: https://offer.example/", phone.Run("tap bannerImage"));
    }

    [Fact]
    public void Banner_WithAnEmptyLinkGoesToTheHelperPage()
    {
        using var server = new AdServer(image => $"{{\"navLink\":\"\",\"thmbParam\":\"{image}\"}}");
        using var phone = new Phone(bannerUrl: server.Url + "offPath");
        phone.Until(() => phone.Page is BannerPage, 15000);

        phone.Run("tap bannerImage");

        Assert.IsType<HelperPage>(phone.Page);
    }

    [Fact]
    public void Banner_AnAnswerThatIsNoBannerEndsOnTheHelperPage()
    {
        using var server = new AdServer(image => "no banner here");
        using var phone = new Phone(bannerUrl: server.Url + "offPath");

        phone.Until(() => phone.Page is HelperPage, 15000);
    }
}
