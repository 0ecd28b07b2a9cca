/*
 * Shows a bonus popup whose tap runs the view model's spin, then closes with its multiplier as the
 * result.
 */
using CommunityToolkit.Maui.Views;
using KingdomOfAztec.ViewModels.Popups;

namespace KingdomOfAztec.Views.Popups;

public partial class BonusGamePopup : Popup
{
    public BonusGamePopup(BonusGamePopupViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;

        // Only valid after InitializeComponent, which creates wheelImage from the XAML.
        vm.WheelImage = wheelImage;
    }

    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        BonusGamePopupViewModel vm = BindingContext as BonusGamePopupViewModel;

        await vm.OnSpinCommand();

        // Runs after the awaited spin finishes.
        Close(vm.Multiplier);
    }
}
