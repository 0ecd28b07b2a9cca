/*
 * Hands its four named card elements, first to fourth, to the view model's Cards collection when
 * the page appears.
 */
using KingdomOfAztec.ViewModels;
using Microsoft.Maui.Controls;

namespace KingdomOfAztec.Views;

public partial class ThirdGamePage : ContentPage
{
	public ThirdGamePage(ThirdGamePageViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The cast fails when BindingContext has been replaced by a different type.
        if (BindingContext is not ThirdGamePageViewModel vm)
            throw new Exception("Third game viewmodel is null.");

        vm.Cards.Add(firstCard);
		vm.Cards.Add(secondCard);
		vm.Cards.Add(thirdCard);
		vm.Cards.Add(fourthCard);
    }
}
