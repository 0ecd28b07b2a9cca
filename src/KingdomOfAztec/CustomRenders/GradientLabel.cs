/*
 * A Label that carries two bindable colours for a text gradient. It draws nothing itself;
 * GradientLabelRenderer on Android reads both colours and paints the text from FirstColor at the
 * top to SecondColor at the bottom.
 */
namespace KingdomOfAztec.CustomRenders;

public class GradientLabel : Label
{
    public static readonly BindableProperty FirstColorProperty =
        BindableProperty.Create(
            nameof(FirstColor),
            typeof(Color),
            typeof(GradientLabel));

    public static readonly BindableProperty SecondColorProperty =
        BindableProperty.Create(
            nameof(SecondColor),
            typeof(Color),
            typeof(GradientLabel));

    public Color FirstColor
    {
        get => (Color)GetValue(FirstColorProperty);
        set => SetValue(FirstColorProperty, value);
    }

    public Color SecondColor
    {
        get => (Color)GetValue(SecondColorProperty);
        set => SetValue(SecondColorProperty, value);
    }
}
