// Stand-in for MAUI's app host (Microsoft.Maui, Microsoft.Maui.Hosting, Microsoft.Maui.Controls.Hosting and
// Compatibility.Hosting): the builder over Microsoft.Extensions.DependencyInjection, MauiApplication and
// MauiAppCompatActivity, which start the app as Android does. Own code.
using Android.App;
using Android.OS;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public interface IPlatformApplication
    {
        static IPlatformApplication Current { get; set; }
        IServiceProvider Services { get; }
    }

    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) { }

        public IServiceProvider Services { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            IPlatformApplication.Current = this;
            Services = CreateMauiApp().Services;
            Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : Activity
    {
        internal void Create() => OnCreate(null);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ApplicationModel.ActivityStateManager.Current = this;
            var app = Controls.Application.Current;
            app.Running = true;
            app.MainPage.SendAppearing();
        }
    }
}

namespace Microsoft.Maui.Hosting
{
    public interface IMauiHandlersCollection : IDictionary<Type, Type> { }

    public interface IFontCollection
    {
        IFontCollection AddFont(string filename, string alias = null);
    }

    public sealed class MauiApp
    {
        internal MauiApp(IServiceProvider services) { Services = services; }
        public IServiceProvider Services { get; }
        public static MauiAppBuilder CreateBuilder() => new();
    }

    public sealed class MauiAppBuilder
    {
        sealed class Handlers : Dictionary<Type, Type>, IMauiHandlersCollection { }
        sealed class Fonts : IFontCollection
        {
            /// <summary>
            /// The file and alias are dropped here, so no font is registered; MAUI makes the font
            /// usable by its alias.
            /// </summary>
            public IFontCollection AddFont(string filename, string alias = null) => this;
        }

        internal readonly IMauiHandlersCollection HandlerCollection = new Handlers();
        internal readonly IFontCollection FontCollection = new Fonts();

        public IServiceCollection Services { get; } = new ServiceCollection();

        public MauiApp Build() => new(Services.BuildServiceProvider());
    }

    public static class MauiAppBuilderExtensions
    {
        public static MauiAppBuilder ConfigureMauiHandlers(this MauiAppBuilder builder, Action<IMauiHandlersCollection> configureDelegate)
        {
            configureDelegate(builder.HandlerCollection);
            Controls.Compatibility.Hosting.MauiHandlersCollectionExtensions.Registered = builder.HandlerCollection;
            return builder;
        }

        public static MauiAppBuilder ConfigureFonts(this MauiAppBuilder builder, Action<IFontCollection> configureDelegate)
        {
            configureDelegate(builder.FontCollection);
            return builder;
        }
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiApp<TApp>(this MauiAppBuilder builder) where TApp : class, IApplication
        {
            builder.Services.AddSingleton<IApplication, TApp>();
            return builder;
        }
    }
}

namespace Microsoft.Maui.Controls.Compatibility.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// Nothing is added here; MAUI's UseMauiCompatibility registers the compatibility support
        /// on the builder.
        /// </summary>
        public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder) => builder;
    }

    public static class MauiHandlersCollectionExtensions
    {
        internal static IMauiHandlersCollection Registered;

        public static IMauiHandlersCollection AddCompatibilityRenderer(this IMauiHandlersCollection handlersCollection, Type controlType, Type rendererType)
        {
            handlersCollection[controlType] = rendererType;
            return handlersCollection;
        }

        // Gives each element of a shown page that has a registered renderer its renderer, as the platform does.
        internal static void AttachRenderers(Element page)
        {
            if (Registered == null) return;
            foreach (var element in page.Descendants())
            {
                if (element.Renderer == null && Registered.TryGetValue(element.GetType(), out var rendererType))
                {
                    var renderer = (Platform.Android.IRenderer)Activator.CreateInstance(rendererType, ApplicationModel.ActivityStateManager.Current);
                    element.Renderer = renderer;
                    renderer.SetElement(element);
                }
            }
        }
    }
}
