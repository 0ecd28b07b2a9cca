// Stand-in for the few Android and AndroidX types that src/KingdomOfAztec/Platforms/Android calls, and for
// MAUI's Android compatibility renderer base. Own code: the device's effects are printed, one line each.
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Platform;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef }
}

namespace Android.Content
{
    public class Context { }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Landscape = 0, Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800, Density = 0x1000 }
}

namespace Android.OS
{
    public sealed class Bundle { }
}

namespace Android.Media
{
    // Present because MainActivity imports the namespace.
    public sealed class AudioManager { }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Writes to the console and always returns 0, where Android's Log.Error writes to the
        /// system log and returns the number of bytes written.
        /// </summary>
        public static int Error(string tag, string msg)
        {
            Console.WriteLine($"log E {tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { LayoutNoLimits = 0x200 }
    public enum LayoutInDisplayCutoutMode { ShortEdges = 1 }
    public enum WindowInsetsControllerBehavior { ShowTransientBarsBySwipe = 2 }

    public class View { }

    public sealed class WindowManagerLayoutParams
    {
        public LayoutInDisplayCutoutMode LayoutInDisplayCutoutMode { get; set; }
    }

    public sealed class Window
    {
        public WindowManagerLayoutParams Attributes { get; } = new();
        public View DecorView { get; } = new();
        /// <summary>
        /// Ignores the flags, which Android would apply to the window.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags) { }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Content.Context
    {
        public Application(IntPtr javaReference, Runtime.JniHandleOwnership transfer) { }
        public virtual void OnCreate() { }
    }

    public class Activity : Content.Context
    {
        Content.PM.ScreenOrientation requestedOrientation;

        public Views.Window Window { get; } = new();

        public Content.PM.ScreenOrientation RequestedOrientation
        {
            get => requestedOrientation;
            set
            {
                requestedOrientation = value;
                Console.WriteLine($"orientation requested: {value}");
            }
        }

        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// Keeps none of its components, unlike Android's Color, which holds them as a packed ARGB
        /// value.
        /// </summary>
        public Color(int r, int g, int b, int a) { }
    }

    public class Shader
    {
        public enum TileMode { Clamp }
    }

    public sealed class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, TileMode tile) { }
    }

    public sealed class Paint
    {
        public Shader SetShader(Shader shader) => shader;
    }
}

namespace Android.Widget
{
    public class TextView : Views.View
    {
        /// <summary>
        /// Settable here and zero until set; on Android it is read-only and comes from the last
        /// measure pass.
        /// </summary>
        public int MeasuredHeight { get; set; }
        public Graphics.Paint Paint { get; } = new();
        public void Invalidate() { }
    }
}

namespace AndroidX.Core.View
{
    public sealed class WindowInsetsControllerCompat
    {
        public int SystemBarsBehavior { get; set; }
        public void Hide(int types) { }
    }

    public static class WindowInsetsCompat
    {
        public static class Type
        {
            public static int SystemBars() => 0x207;
        }
    }

    public static class WindowCompat
    {
        /// <summary>
        /// Does nothing, where AndroidX changes whether the window's content is laid out inside the
        /// system bars.
        /// </summary>
        public static void SetDecorFitsSystemWindows(Android.Views.Window window, bool decorFitsSystemWindows) { }
        public static WindowInsetsControllerCompat GetInsetsController(Android.Views.Window window, Android.Views.View view) => new();
    }
}

namespace Microsoft.Maui.Controls.Platform
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { }
    }
}

namespace Microsoft.Maui.Controls.Compatibility.Platform.Android
{
    internal interface IRenderer
    {
        void SetElement(Element element);
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Microsoft.Maui.Graphics.Color self)
        {
            self.ToRgba(out byte r, out byte g, out byte b, out byte a);
            return new global::Android.Graphics.Color(r, g, b, a);
        }
    }

    // The platform view of a Label: it takes the element, and hears of each change of its properties.
    public class LabelRenderer : global::Android.Widget.TextView, IRenderer
    {
        public LabelRenderer(global::Android.Content.Context context) { }

        public Label Element { get; private set; }
        public global::Android.Widget.TextView Control => this;

        void IRenderer.SetElement(Element element)
        {
            Element = (Label)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<Label>(null, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Label> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }
}
