// Stand-in for MAUI's pages, navigation, application and animation (Microsoft.Maui.Controls).
// Own code: Shell keeps a page stack reached through Routing, pages get OnAppearing/OnDisappearing as MAUI
// calls them, and animations run in real time on the UI thread and leave their end values.
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui.Controls
{
    internal static class AppServices
    {
        public static object Create(Type type) =>
            ActivatorUtilities.GetServiceOrCreateInstance(IPlatformApplication.Current.Services, type);
    }

    public class Page : VisualElement
    {
        public string Title { get; set; }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        // The page that is on screen when this one is shown.
        internal virtual Page Visible => this;

        internal void SendAppearing()
        {
            var page = Visible;
            Compatibility.Hosting.MauiHandlersCollectionExtensions.AttachRenderers(page);
            page.OnAppearing();
        }

        internal void SendDisappearing() => Visible.OnDisappearing();
    }

    public class ContentPage : Page
    {
        View content;
        public View Content { get => content; set { content = value; Adopt(value); } }
        internal override IEnumerable<BindableObject> Dependents => base.Dependents.Append(content).Where(x => x != null);
    }

    public class NavigationPage : Page
    {
        readonly Page root;
        public NavigationPage(Page root) { this.root = root; Adopt(root); }
        internal override Page Visible => root.Visible;
        internal override IEnumerable<BindableObject> Dependents => base.Dependents.Append(root);
    }

    public class ShellContent : Element
    {
        public DataTemplate ContentTemplate { get; set; }
        public string Route { get; set; }
    }

    public class ShellNavigationState
    {
        public ShellNavigationState(string location) { Location = location; }
        public string Location { get; }
        public static implicit operator ShellNavigationState(string location) => new(location);
    }

    public class Shell : Page
    {
        readonly List<Page> stack = new();

        public Shell() { Items = new OwnedList<ShellContent>(this); }

        public static Shell Current => Application.Current?.MainPage as Shell;
        public IList<ShellContent> Items { get; }

        internal override Page Visible
        {
            get
            {
                if (stack.Count == 0) Push((Page)Items[0].ContentTemplate.CreateContent());
                return stack[^1];
            }
        }

        internal override IEnumerable<BindableObject> Dependents => base.Dependents.Concat(Items).Concat(stack);

        void Push(Page page)
        {
            Adopt(page);
            stack.Add(page);
        }

        public Task GoToAsync(ShellNavigationState state) => GoToAsync(state, true);

        public async Task GoToAsync(ShellNavigationState state, bool animate)
        {
            if (animate) await Task.Delay(250);
            var old = Visible;
            // Only a single ".." pops, and a push uses just the last path segment, so query
            // parameters and multi-segment routes are not handled as MAUI's Shell handles them.
            if (state.Location == "..")
            {
                if (stack.Count < 2) return;
                stack.RemoveAt(stack.Count - 1);
            }
            else Push((Page)AppServices.Create(Routing.Find(state.Location.Split('/').Last())));
            if (Current != this) return;
            old.SendDisappearing();
            SendAppearing();
        }
    }

    public static class Routing
    {
        static readonly Dictionary<string, Type> routes = new();

        public static void RegisterRoute(string route, Type type) => routes[route] = type;

        internal static Type Find(string name) =>
            routes.First(route => route.Key.Split('/').Last() == name).Value;
    }

    public class Application : Element, IApplication
    {
        Page mainPage;
        internal bool Running;
        internal readonly List<Element> Popups = new();

        public Application() { Current = this; }

        public static Application Current { get; set; }
        public ResourceDictionary Resources { get; set; } = new();

        public Page MainPage
        {
            get => mainPage;
            set
            {
                var old = mainPage;
                mainPage = value;
                Adopt(value);
                if (!Running) return;
                old?.SendDisappearing();
                value.SendAppearing();
            }
        }

        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        internal void SendSleep() => OnSleep();
        internal void SendResume() => OnResume();
    }

    public class Easing
    {
        readonly Func<double, double> easingFunc;
        public Easing(Func<double, double> easingFunc) { this.easingFunc = easingFunc; }
        public double Ease(double v) => easingFunc(v);

        public static readonly Easing SinInOut = new(x => -Math.Cos(Math.PI * x) / 2 + 0.5);
        public static readonly Easing CubicInOut = new(x => x < 0.5 ? 4 * x * x * x : 1 - Math.Pow(-2 * x + 2, 3) / 2);
    }

    internal static class Tween
    {
        // Calls step with the share of time gone, from 0 to 1, about every frame, and ends after length ms.
        public static async Task Run(double length, Action<double> step)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                double t = length <= 0 ? 1 : Math.Min(1, clock.ElapsedMilliseconds / length);
                step(t);
                if (t >= 1) return;
                await Task.Delay(16);
            }
        }
    }

    public class Animation
    {
        readonly Action<double> callback;
        readonly double start, end;
        readonly Easing easing;

        /// <summary>
        /// The finished callback is neither kept nor called here, unlike MAUI's Animation.
        /// </summary>
        public Animation(Action<double> callback, double start = 0, double end = 1, Easing easing = null, Action finished = null)
        {
            this.callback = callback; this.start = start; this.end = end; this.easing = easing;
        }

        internal Task Run(uint length) => Tween.Run(length, t => callback(start + (end - start) * (easing?.Ease(t) ?? t)));
    }

    public static class AnimationExtensions
    {
        static readonly ConditionalWeakTable<IAnimatable, HashSet<string>> running = new();

        /// <summary>
        /// rate and repeat are ignored and the easing argument is unused, so the animation runs
        /// once; MAUI repeats it while repeat returns true.
        /// </summary>
        public static async void Animate(this IAnimatable self, string name, Animation animation, uint rate = 16, uint length = 250,
            Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            var names = running.GetOrCreateValue(self);
            names.Add(name);
            await animation.Run(length);
            names.Remove(name);
            finished?.Invoke(1, false);
        }

        public static bool AnimationIsRunning(this IAnimatable self, string handle) =>
            running.TryGetValue(self, out var names) && names.Contains(handle);
    }

    public static class ViewExtensions
    {
        public static async Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null)
        {
            double from = view.Scale;
            await Tween.Run(length, t => view.Scale = from + (scale - from) * (easing?.Ease(t) ?? t));
            // Always true here, while MAUI's ScaleTo returns true only when the animation was
            // canceled.
            return true;
        }
    }
}
