/*
 * Page whose XAML bindings resolve against the view model passed to its constructor.
 */
using KingdomOfAztec.ViewModels;

namespace KingdomOfAztec.Views;

public partial class HelperPage : ContentPage
{
	public HelperPage(HelperPageViewModel vm)
	{
		InitializeComponent();
        BindingContext = vm;
	}
}
