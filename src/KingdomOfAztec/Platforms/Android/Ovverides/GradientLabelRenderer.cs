/*
 * Android renderer that paints a GradientLabel's text with a top-to-bottom linear gradient. The
 * shader is rebuilt when the element is attached and again after every property change, so new
 * colours or text are picked up.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using KingdomOfAztec.CustomRenders;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using System.ComponentModel;
using Color = Android.Graphics.Color;

namespace KingdomOfAztec.Platforms.Android.Ovverides;

public class GradientLabelRenderer : LabelRenderer
{
    public GradientLabelRenderer(Context context) : base(context) { }

    protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
    {
        base.OnElementChanged(e);
        SetColors();
    }

    protected override void OnElementPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);
        SetColors();
    }

    private void SetColors()
    {
        // Any exception is swallowed, so the text keeps its previous paint; this covers an element
        // that is not a GradientLabel or a null native control.
        try
        {
            Color firstColor = ((GradientLabel)Element!).FirstColor.ToAndroid();
            Color secondColor = ((GradientLabel)Element!).SecondColor.ToAndroid();
            // The gradient spans from y=0 to the native view's measured height, with Clamp
            // extending the end colours beyond that range.
            Shader textShader = new LinearGradient(
              0,
              0,
              0,
              Control.MeasuredHeight,
              firstColor,
              secondColor,
              Shader.TileMode.Clamp!
            );

            Control.Paint.SetShader(textShader);
            Control.Invalidate();
        }
        catch (Exception)
        {

        }
    }
}
