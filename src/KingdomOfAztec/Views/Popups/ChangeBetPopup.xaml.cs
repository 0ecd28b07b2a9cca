/*
 * Builds the popup's XAML layout, then binds it to the supplied view model.
 */
using KingdomOfAztec.ViewModels.Popups;
using CommunityToolkit.Maui.Views;

namespace KingdomOfAztec.Views.Popups;

public partial class ChangeBetPopup : Popup
{
	public ChangeBetPopup(ChangeBetPopupViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
