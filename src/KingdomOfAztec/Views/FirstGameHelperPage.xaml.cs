/*
 * Builds the page from XAML and binds it to the injected view model.
 */
using KingdomOfAztec.ViewModels;

namespace KingdomOfAztec.Views;

public partial class FirstGameHelperPage : ContentPage
{
    public FirstGameHelperPage(FirstGameHelperPageViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
