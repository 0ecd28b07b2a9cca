/*
 * Trigger action that disables its Target rather than the sender. It then fades Target to 80%
 * opacity over 250 ms with cubic easing. Target must be set.
 */
using AlohaKit.Animations;

namespace KingdomOfAztec.Triggers
{
    public class DisableElementAction : TriggerAction<VisualElement>
    {
        public VisualElement Target { get; set; }

        protected async override void Invoke(VisualElement sender)
        {
            Target.IsEnabled = false;
            await Target.Animate(new FadeToAnimation
            {
                Easing = EasingType.CubicInOut,
                Duration = "250",
                Opacity = 0.8
            });
        }
    }
}
