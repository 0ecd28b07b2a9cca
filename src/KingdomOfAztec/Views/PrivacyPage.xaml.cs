/*
 * Builds the privacy page from its XAML and binds it to the injected view model.
 */
using KingdomOfAztec.ViewModels;

namespace KingdomOfAztec.Views;

public partial class PrivacyPage : ContentPage
{
    public PrivacyPage(PrivacyPageViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }

}
