using AlohaKit.Animations;
using KingdomOfAztec.Services.Interfaces;
using Microsoft.Maui.Controls;

namespace KingdomOfAztec.ViewModels.Popups;

public class BonusGamePopupViewModel : ViewModelBase
{
    private bool isBusy;
    public Microsoft.Maui.Controls.Image WheelImage { get; set; }
    public int Multiplier { get; set; }
    private double acutalDegVal = 342f;
    public BonusGamePopupViewModel(IAppSettings settings) : base(settings) { }

    public async Task OnSpinCommand()
    {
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
        if(destinationAngle % 45 < 10)
            destinationAngle += 15;
        else if (destinationAngle % 45 > 35)
            destinationAngle -= 10;
        acutalDegVal = (destinationAngle % 360 + acutalDegVal) % 360;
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
        int multiplier = 0;
        if (acutalDegVal > 0 && acutalDegVal <= 36)
            multiplier = 1;

        if (acutalDegVal > 36 && acutalDegVal <= 72)
            multiplier = 2;

        if (acutalDegVal > 72 && acutalDegVal <= 108)
            multiplier = 3;

        if (acutalDegVal > 108 && acutalDegVal <= 144)
            multiplier = 0;

        if (acutalDegVal > 144 && acutalDegVal <= 180)
            multiplier = 1;

        if (acutalDegVal > 180 && acutalDegVal <= 216)
            multiplier = 2;

        if (acutalDegVal > 216 && acutalDegVal <= 252)
            multiplier = 3;

        if (acutalDegVal > 252 && acutalDegVal <= 288)
            multiplier = 4;

        if (acutalDegVal > 288 && acutalDegVal <= 324)
            multiplier = 5;

        if (acutalDegVal > 324 && acutalDegVal <= 360)
            multiplier = 0;

        return multiplier;
    }
}
