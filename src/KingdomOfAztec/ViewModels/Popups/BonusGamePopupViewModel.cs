/*
 * Spins a wheel image by a random relative rotation and turns the wheel's tracked resting angle
 * into a payout multiplier. OnSpinCommand waits for the animation from GenerateSpinAnimation,
 * which also advances actualDegVal. It then has ChangeBalance map that angle onto ten 36-degree
 * sectors. WheelImage must be assigned before a spin is started.
 */
using AlohaKit.Animations;
using KingdomOfAztec.Services.Interfaces;
using Microsoft.Maui.Controls;

namespace KingdomOfAztec.ViewModels.Popups;

public class BonusGamePopupViewModel : ViewModelBase
{
    private bool isBusy;
    public Microsoft.Maui.Controls.Image WheelImage { get; set; }
    public int Multiplier { get; set; }
    /// <summary>
    /// Angle the wheel rests at, kept in [0, 360) and advanced by each spin's rotation.
    /// </summary>
    private double actualDegVal = 342f;
    public BonusGamePopupViewModel(IAppSettings settings) : base(settings) { }

    public async Task OnSpinCommand()
    {
        // Stops a second spin from starting while one is still animating.
        if(isBusy)
            return;

        isBusy = true;
        await WheelImage.Animate(GenerateSpinAnimation());
        Multiplier = ChangeBalance();
        isBusy = false;
    }

    private AnimationBase GenerateSpinAnimation()
    {
        Random random = new();
        int destinationAngle = random.Next(1080,5400);
        // Moves the stop point away from multiples of 45: a remainder below 10 adds 15, above 35
        // subtracts 10; e.g. 1802 (remainder 2) becomes 1817.
        if(destinationAngle % 45 < 10)
            destinationAngle += 15;
        else if (destinationAngle % 45 > 35)
            destinationAngle -= 10;
        // Only the part beyond whole turns counts: 1817 % 360 = 17, and (17 + 342) % 360 = 359.
        actualDegVal = (destinationAngle % 360 + actualDegVal) % 360;
        // Duration is a random 3500–7999 ms and is passed to the animation as a string.
        int duration = random.Next(3500, 8000);
        return new RelRotateToAnimation()
        {
            Rotation = destinationAngle,
            Duration = $"{duration}",
            Easing = EasingType.SinInOut
        };
    }

    private int ChangeBalance()
    {
        // Sectors in order give 1, 2, 3, 0, 1, 2, 3, 4, 5, 0; an angle of exactly 0 matches no
        // range and keeps 0, and 359 falls in the last sector, giving 0.
        int multiplier = 0;
        if (actualDegVal > 0 && actualDegVal <= 36)
            multiplier = 1;

        if (actualDegVal > 36 && actualDegVal <= 72)
            multiplier = 2;

        if (actualDegVal > 72 && actualDegVal <= 108)
            multiplier = 3;

        if (actualDegVal > 108 && actualDegVal <= 144)
            multiplier = 0;

        if (actualDegVal > 144 && actualDegVal <= 180)
            multiplier = 1;

        if (actualDegVal > 180 && actualDegVal <= 216)
            multiplier = 2;

        if (actualDegVal > 216 && actualDegVal <= 252)
            multiplier = 3;

        if (actualDegVal > 252 && actualDegVal <= 288)
            multiplier = 4;

        if (actualDegVal > 288 && actualDegVal <= 324)
            multiplier = 5;

        if (actualDegVal > 324 && actualDegVal <= 360)
            multiplier = 0;

        return multiplier;
    }
}
