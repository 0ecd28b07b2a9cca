// Stand-ins for three packages that aren't served here: AlohaKit.Animations (animations that run in real time
// and leave their end values), epj.ProgressBar.Maui (a ProgressBar that holds its Progress) and
// Plugin.Maui.Audio (a player that prints what it is told). Own code.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;

namespace AlohaKit.Animations
{
    public enum EasingType { SinInOut, CubicOut, CubicInOut, SpringOut }

    public abstract class AnimationBase : BindableObject
    {
        public VisualElement Target { get; set; }
        public string Duration { get; set; } = "1000";
        public EasingType Easing { get; set; }
        public int Delay { get; set; }

        internal double Length => double.Parse(Duration);

        public async Task Begin()
        {
            if (Delay > 0) await Task.Delay(Delay);
            await BeginAnimation();
        }

        protected abstract Task BeginAnimation();

        // Moves a property of Target from its present value to end over the animation's duration.
        internal Task Run(Func<double> get, Action<double> set, double end)
        {
            double start = get();
            return Tween.Run(Length, t => set(start + (end - start) * t));
        }
    }

    public class FadeToAnimation : AnimationBase
    {
        public double Opacity { get; set; }
        protected override Task BeginAnimation() => Run(() => Target.Opacity, v => Target.Opacity = v, Opacity);
    }

    public class ScaleToAnimation : AnimationBase
    {
        public double Scale { get; set; }
        protected override Task BeginAnimation() => Run(() => Target.Scale, v => Target.Scale = v, Scale);
    }

    public class RelRotateToAnimation : AnimationBase
    {
        public double Rotation { get; set; }
        protected override Task BeginAnimation() => Run(() => Target.Rotation, v => Target.Rotation = v, Target.Rotation + Rotation);
    }

    public class FlipAnimation : AnimationBase
    {
        public enum FlipDirection { Left, Right }
        public FlipDirection Direction { get; set; }
        /// <summary>
        /// Only waits out its Duration and leaves Target as it is, where the AlohaKit animation
        /// turns the element over.
        /// </summary>
        protected override Task BeginAnimation() => Tween.Run(Length, _ => { });
    }

    public class StoryBoard : AnimationBase
    {
        public List<AnimationBase> Animations { get; } = new();

        protected override async Task BeginAnimation()
        {
            foreach (var animation in Animations)
            {
                animation.Target ??= Target;
                await animation.Begin();
            }
        }
    }

    public static class AnimationExtensions
    {
        public static async Task Animate(this VisualElement visualElement, AnimationBase animation, Action onFinishedCallback = null)
        {
            animation.Target = visualElement;
            await animation.Begin();
            onFinishedCallback?.Invoke();
        }
    }

    public class BeginAnimation : TriggerAction<VisualElement>
    {
        public AnimationBase Animation { get; set; }

        protected override async void Invoke(VisualElement sender)
        {
            Animation.Target ??= sender;
            await Animation.Begin();
        }
    }

    public class AnimateColor : TriggerAction<VisualElement>
    {
        public BindableProperty TargetProperty { get; set; }
        public Color To { get; set; }
        public string Duration { get; set; } = "1000";
        public int Delay { get; set; }

        protected override async void Invoke(VisualElement sender)
        {
            if (Delay > 0) await Task.Delay(Delay);
            var from = (Color)sender.GetValue(TargetProperty) ?? To;
            await Tween.Run(double.Parse(Duration), t => sender.SetValue(TargetProperty, new Color(
                from.Red + (To.Red - from.Red) * (float)t, from.Green + (To.Green - from.Green) * (float)t,
                from.Blue + (To.Blue - from.Blue) * (float)t, from.Alpha + (To.Alpha - from.Alpha) * (float)t)));
        }
    }
}

namespace epj.ProgressBar.Maui
{
    public class ProgressBar : View
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(float), typeof(ProgressBar));
        public float Progress { get => (float)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
    }

    public static class Registration
    {
        /// <summary>
        /// Returns the builder unchanged, where the package's method registers the bar's handler.
        /// </summary>
        public static MauiAppBuilder UseProgressBar(this MauiAppBuilder builder) => builder;
    }
}

namespace Plugin.Maui.Audio
{
    public interface IAudioPlayer
    {
        bool Loop { get; set; }
        double Volume { get; set; }
        void Play();
        void Pause();
    }

    public interface IAudioManager
    {
        IAudioPlayer CreatePlayer(Stream audioStream);
    }

    public sealed class AudioManager : IAudioManager
    {
        sealed class Player : IAudioPlayer
        {
            bool loop;
            double volume = 1;
            public bool Loop { get => loop; set { loop = value; Console.WriteLine($"audio: loop {value}"); } }
            public double Volume { get => volume; set { volume = value; Console.WriteLine($"audio: volume {value}"); } }
            public void Play() => Console.WriteLine("audio: play");
            public void Pause() => Console.WriteLine("audio: pause");
        }

        public static IAudioManager Current { get; } = new AudioManager();

        /// <summary>
        /// The stream is ignored and no sound is made, where Plugin.Maui.Audio gives a player that
        /// plays the audio the stream holds.
        /// </summary>
        public IAudioPlayer CreatePlayer(Stream audioStream) => new Player();
    }
}
