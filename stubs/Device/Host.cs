// stubs/Device: the host's part, which plays the phone. It runs the app on one UI thread, starts it as Android
// does (MainApplication, then MainActivity) and carries out typed commands: show, tap, set, wait, back (the
// phone's back button), sleep, resume.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Android.Runtime;
using CommunityToolkit.Maui.Views;
using KingdomOfAztec.CustomRenders;

namespace KingdomOfAztec.Device
{
    // The UI thread's queue: all app code and its continuations run when the host pumps it.
    sealed class UiContext : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback callback, object? state)> queue = new();

        public override void Post(SendOrPostCallback d, object? state) => queue.Add((d, state));
        public override SynchronizationContext CreateCopy() => this;

        public void RunOne(int timeout)
        {
            if (queue.TryTake(out var item, timeout)) item.callback(item.state);
        }
    }

    public sealed class Host
    {
        readonly UiContext ui = new();

        public Host() { SynchronizationContext.SetSynchronizationContext(ui); }

        public Exception? Crashed { get; private set; }

        public Page Page => Application.Current!.MainPage.Visible;

        public Popup? Popup => Application.Current!.Popups.OfType<Popup>().LastOrDefault();

        public void Start() => Guard(() =>
        {
            new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
            new MainActivity().Create();
        });

        public void Wait(int milliseconds)
        {
            var clock = Stopwatch.StartNew();
            long left;
            while (Crashed == null && (left = milliseconds - clock.ElapsedMilliseconds) > 0)
                Guard(() => ui.RunOne((int)left));
        }

        public void Run(string line)
        {
            Console.WriteLine("> " + line);
            try { Execute(line.Trim()); }
            catch (InvalidOperationException e) { Console.WriteLine(e.Message); }
        }

        void Execute(string line)
        {
            var parts = line.Split(' ', 2);
            string argument = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "show": Console.Write(Show()); break;
                case "tap": Tap(argument); break;
                case "set":
                    int space = argument.LastIndexOf(' ');
                    var slider = (Slider)Find(argument[..space]);
                    Guard(() => slider.Value = double.Parse(argument[(space + 1)..], CultureInfo.InvariantCulture));
                    break;
                case "wait": Wait(int.Parse(argument)); break;
                // A real back press first goes to the page's OnBackButtonPressed, which can cancel
                // it. Here Shell is sent straight to the previous route, and with no Shell the
                // command does nothing.
                case "back": Guard(() => Shell.Current?.GoToAsync("..")); break;
                case "sleep": Guard(Application.Current!.SendSleep); break;
                case "resume": Guard(Application.Current!.SendResume); break;
                case "": break;
                default: Console.WriteLine("unknown command: " + parts[0]); break;
            }
        }

        void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                Crashed = e;
                Console.WriteLine("app crashed: " + e);
            }
        }

        static IEnumerable<(Element element, int depth)> Tree(Element element, int depth)
        {
            yield return (element, depth);
            foreach (var child in element.Dependents.OfType<VisualElement>())
                foreach (var item in Tree(child, depth + 1)) yield return item;
        }

        Element Screen => Popup ?? (Element)Page;

        public string Show()
        {
            var text = new StringBuilder();
            foreach (var root in new Element[] { Page }.Concat(Application.Current!.Popups))
                foreach (var (element, depth) in Tree(root, 0))
                    text.Append(' ', depth * 2).AppendLine(Describe(element));
            return text.ToString();
        }

        static string Describe(Element element)
        {
            var parts = new List<string> { element.GetType().Name };
            if (element.Name != null) parts.Add(element.Name);
            if (element is Label label && label.Text != null) parts.Add($"\"{label.Text}\"");
            if (element is Button button) parts.Add($"\"{button.Text}\"");
            if (element is Image image && image.Source != null) parts.Add($"[{image.Source}]");
            if (element is Slider slider) parts.Add($"Value={slider.Value}");
            if (element is epj.ProgressBar.Maui.ProgressBar bar) parts.Add($"Progress={bar.Progress:0.##}");
            if (element is GradientLabel gradient) parts.Add($"colours {gradient.FirstColor?.ToArgbHex()} {gradient.SecondColor?.ToArgbHex()}");
            if (element is VisualElement visual)
            {
                if (!visual.IsEnabled) parts.Add("IsEnabled=false");
                if (visual.InputTransparent) parts.Add("InputTransparent=true");
                if (visual.Opacity != 1) parts.Add($"Opacity={visual.Opacity:0.##}");
            }
            return string.Join(" ", parts);
        }

        static bool Matches(Element element, string name) =>
            element.Name == name || (element is Label label && label.Text == name) || (element is Button button && button.Text == name) ||
            (element is Image { Source: FileImageSource file } && (file.File == name || Path.GetFileNameWithoutExtension(file.File) == name));

        // X is an x:Name, a Label or Button text or an Image source; X#N is the Nth match in tree order.
        public Element Find(string target)
        {
            var parts = target.Split('#');
            int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
            return Tree(Screen, 0).Select(item => item.element).Where(element => Matches(element, parts[0])).ElementAtOrDefault(index)
                ?? throw new InvalidOperationException($"nothing on screen is {target}");
        }

        void Tap(string target)
        {
            if (target == "outside")
            {
                if (Popup is { CanBeDismissedByTappingOutsideOfPopup: true } popup) Guard(() => popup.Close());
                return;
            }
            for (Element? element = Find(target); element != null; element = element.Parent)
            {
                if (element is VisualElement { IsEnabled: false })
                {
                    Console.WriteLine($"tap {target}: disabled");
                    return;
                }
                var gestures = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new();
                if (element is not Button && gestures.Count == 0) continue;
                for (var above = element; above != null; above = above.Parent)
                {
                    if (above is VisualElement { InputTransparent: true } or VisualElement { IsEnabled: false })
                    {
                        Console.WriteLine($"tap {target}: not delivered");
                        return;
                    }
                }
                Guard(() =>
                {
                    // A real Button tap raises Clicked and runs Command with CommandParameter.
                    // Here only Command runs, with null, and Clicked handlers are not called.
                    if (element is Button button) button.Command?.Execute(null);
                    foreach (var gesture in gestures) gesture.SendTapped((View)element);
                });
                return;
            }
            Console.WriteLine($"tap {target}: nothing takes it");
        }
    }
}
