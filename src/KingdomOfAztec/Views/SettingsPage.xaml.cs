/*
 * Binds the injected view model and sets its CanVibrate to true on each appearance, throwing if
 * the context is another type.
 */
using KingdomOfAztec.ViewModels;

namespace KingdomOfAztec.Views;

public partial class SettingsPage : ContentPage
{
    public SettingsPage(SettingsPageViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        (BindingContext as SettingsPageViewModel ?? throw new Exception()).CanVibrate = true;
    }
}
