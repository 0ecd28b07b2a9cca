using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using KingdomOfAztec.Device;
using KingdomOfAztec.Services.Implementation;
using KingdomOfAztec.Views;
using Microsoft.Maui.Controls;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KingdomOfAztec.Tests;

// The app started on a fresh stand-in phone, as stubs/Device starts it: default settings, its own preferences
// file, a banner link on a closed port of this machine, and what the phone prints captured.
public sealed class Phone : IDisposable
{
    /// <summary>
    /// Everything the app writes to Console lands here from the constructor until Dispose.
    /// </summary>
    readonly StringWriter output = new();
    readonly TextWriter console = Console.Out;
    readonly string preferences = Path.GetTempFileName();

    public Phone(string preferencesJson = "{}", string bannerUrl = "http://127.0.0.1:9/offPath")
    {
        // AppSettings keeps these in static fields, which outlive one Phone; resetting them makes
        // each test start from the same settings.
        var defaults = new (string, object)[] { ("_volumePower", 40), ("_vibrationPower", 40), ("_score", 8000L), ("_secondGameBet", 100L) };
        foreach (var (field, value) in defaults)
            typeof(AppSettings).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        File.WriteAllText(preferences, preferencesJson);
        // Set before Start, so the app launched there sees this test's file and link.
        Environment.SetEnvironmentVariable("KINGDOM_PREFERENCES", preferences);
        Environment.SetEnvironmentVariable("KINGDOM_BANNER_URL", bannerUrl);
        Console.SetOut(output);
        Host = new Host();
        Host.Start();
    }

    public Host Host { get; }
    public Page Page => Host.Page;
    public string Preferences => File.ReadAllText(preferences);

    public T ViewModel<T>() => (T)Host.Page.BindingContext;

    public T Find<T>(string target) => (T)(object)Host.Find(target);

    // Runs typed commands and returns what the phone printed meanwhile.
    public string Run(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (var command in commands) Host.Run(command);
        // Any crash during these commands fails the test here.
        Assert.Null(Host.Crashed);
        return output.ToString()[start..];
    }

    // Runs typed commands, then waits for the page T to show, and returns what the phone printed meanwhile.
    public string RunTo<T>(params string[] commands) where T : Page
    {
        int start = output.GetStringBuilder().Length;
        Run(commands);
        Until(() => Page is T);
        return output.ToString()[start..];
    }

    // Runs typed commands, each followed by a wait until the view model's own isBusy flag is down again.
    public void RunIdle(object viewModel, params string[] commands)
    {
        // The view model must have a private instance bool field named isBusy.
        var busy = viewModel.GetType().GetField("isBusy", BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (var command in commands)
        {
            Run(command);
            Until(() => !(bool)busy.GetValue(viewModel));
        }
    }

    public void Until(Func<bool> condition, int timeout = 20000)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            // Checked before each 20 ms wait, so a condition already true never times out.
            Assert.True(clock.ElapsedMilliseconds < timeout, "timed out");
            Host.Wait(20);
        }
        Assert.Null(Host.Crashed);
    }

    // Through the splash and the helper page to the menu, with the policy accepted at an earlier start.
    public static Phone AtMenu(string preferencesJson = "{\"privacy\":true}")
    {
        var phone = new Phone(preferencesJson);
        phone.Until(() => phone.Page is HelperPage);
        phone.Run("tap Start");
        // Asserted right after the tap with no wait, so the menu must show within the tap itself.
        Assert.IsType<MenuPage>(phone.Page);
        return phone;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(preferences);
    }
}

// Serves a banner document at /offPath and a small image at /banner.png on 127.0.0.1.
public sealed class AdServer : IDisposable
{
    public static readonly byte[] Image = Encoding.ASCII.GetBytes("banner image");
    readonly HttpListener listener = new();

    public AdServer(Func<string, string> document)
    {
        // Port 0 lets the system pick a free port; the probe is stopped so HttpListener can bind
        // it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        var body = Encoding.UTF8.GetBytes(document(Url + "banner.png"));
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                // Any other path, /banner.png included, gets the image bytes.
                var answer = context.Request.Url.AbsolutePath == "/offPath" ? body : Image;
                await context.Response.OutputStream.WriteAsync(answer);
                context.Response.Close();
            }
        });
    }

    public string Url { get; }

    public void Dispose() => listener.Close();
}
