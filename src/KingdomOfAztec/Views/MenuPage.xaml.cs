/*
 * Sets the injected menu view model as the page's binding context and clears its HasNavigated flag
 * each time the page appears.
 */
using CommunityToolkit.Maui.Behaviors;
using KingdomOfAztec.ViewModels;

namespace KingdomOfAztec.Views;

public partial class MenuPage
{
    public MenuPage(MenuPageViewModel vm)
    {
        InitializeComponent();
        // OnAppearing casts this context back to MenuPageViewModel and throws if it is anything
        // else.
        BindingContext = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        (BindingContext as MenuPageViewModel ?? throw new Exception()).HasNavigated = false;
    }
}
