/*
 * Sets up a slot-game page: the constructor binds the injected view model, and on appearing the
 * page hands its six XAML columns and grids to that view model, first to sixth, before images are
 * mapped.
 */
using KingdomOfAztec.ViewModels;
using KingdomOfAztec.Views.Custom.SlotView;

namespace KingdomOfAztec.Views;

public partial class SecondGamePage : ContentPage
{
    public SecondGamePage(SecondGamePageViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    private void InitColumns(SecondGamePageViewModel vm)
    {
        // Each column's Direction is set twice, and the second value, Down, is the one that stays.
        firstColumn.Direction  = SlotDirection.Left;
        firstColumn.Direction  = SlotDirection.Down;
        secondColumn.Direction = SlotDirection.Left;
        secondColumn.Direction = SlotDirection.Down;
        thirdColumn.Direction  = SlotDirection.Left;
        thirdColumn.Direction  = SlotDirection.Down;
        fourthColumn.Direction = SlotDirection.Left;
        fourthColumn.Direction = SlotDirection.Down;
        fivthColumn.Direction  = SlotDirection.Left;
        fivthColumn.Direction  = SlotDirection.Down;
        sixthColumn.Direction  = SlotDirection.Left;
        sixthColumn.Direction  = SlotDirection.Down;

        // Both lists are filled in the same order, so index n in Slots and SlotCells comes from
        // the same position.
        vm.Slots.Add(firstColumn);
        vm.Slots.Add(secondColumn);
        vm.Slots.Add(thirdColumn);
        vm.Slots.Add(fourthColumn);
        vm.Slots.Add(fivthColumn);
        vm.Slots.Add(sixthColumn);

        vm.SlotCells.Add(firstGrid);
        vm.SlotCells.Add(secondGrid);
        vm.SlotCells.Add(thirdGrid);
        vm.SlotCells.Add(fourthGrid);
        vm.SlotCells.Add(fivthGrid);
        vm.SlotCells.Add(sixthGrid);

        // MapImages runs only after both lists are filled.
        vm.MapImages();
    }

    protected override void OnAppearing()
    {
        // The as cast gives null if BindingContext holds another type.
        var vm = BindingContext as SecondGamePageViewModel;

        InitColumns(vm);

        base.OnAppearing();
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
    }
}
