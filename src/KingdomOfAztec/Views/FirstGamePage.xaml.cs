/*
 * Runs the five-reel game page. On each appearance it resets the slot directions and registers its
 * five columns and slot views with the view model once. It then asks for landscape orientation,
 * and on leaving it flags the view model as removed and asks for portrait. The page reads the view
 * model from BindingContext and shares state with it through the WasInited, WasRemoved and
 * HasNavigated flags.
 */
using KingdomOfAztec.Models;
using KingdomOfAztec.Platforms.Android.NativeServices;
using KingdomOfAztec.Services;
using KingdomOfAztec.Views.Custom.SlotView;
using KingdomOfAztec.ViewModels;
using Microsoft.Maui.Devices;
using System;
using Android.Util;

namespace KingdomOfAztec.Views;

public partial class FirstGamePage : ContentPage
{
    private readonly DeviceOrientationService _orientationService;
    public FirstGamePage(FirstGamePageViewModel vm, DeviceOrientationService deviceOrientationService)
    {
        InitializeComponent();

        BindingContext = vm;

        _orientationService = deviceOrientationService;
    }

    private void UpdateSlots()
    {
        firstSv.Direction = SlotDirection.Left;
        firstSv.Direction = SlotDirection.Down;

        seconSv.Direction = SlotDirection.Left;
        seconSv.Direction = SlotDirection.Down;

        thirdSv.Direction = SlotDirection.Left;
        thirdSv.Direction = SlotDirection.Down;

        fourthSv.Direction = SlotDirection.Left;
        fourthSv.Direction = SlotDirection.Down;

        fivthSv.Direction = SlotDirection.Left;
        fivthSv.Direction = SlotDirection.Down;
    }

    /// <summary>
    /// Adds the columns and slots in first-to-fifth order before MapImages runs. Setting WasInited
    /// afterwards keeps OnAppearing from adding them again when the page reappears.
    /// </summary>
    private void InitSlotValues(FirstGamePageViewModel vm)
    {
        vm.Columns.Add(firstColumn);
        vm.Columns.Add(secondColumn);
        vm.Columns.Add(thirdColumn);
        vm.Columns.Add(fourthColumn);
        vm.Columns.Add(fivthColumna);

        vm.Slots.Add(firstSv);
        vm.Slots.Add(seconSv);
        vm.Slots.Add(thirdSv);
        vm.Slots.Add(fourthSv);
        vm.Slots.Add(fivthSv);

        vm.MapImages();

        vm.WasInited = true;
    }

    /// <summary>
    /// The method is async void, so any exception in these steps, including a missing view model,
    /// is logged under a fixed tag instead of propagating.
    /// </summary>
    protected override async void OnAppearing()
    {
        try
        {
            UpdateSlots();

            // Throwing here jumps to the catch block, which skips initialization, the base call
            // and the orientation change.
            FirstGamePageViewModel? vm = this.BindingContext as FirstGamePageViewModel ?? throw new Exception("ViewModel is null");

            vm.WasRemoved = false;

            if (!vm.WasInited)
            {
                InitSlotValues(vm);
            }

            vm.HasNavigated = false;

            base.OnAppearing();
            await _orientationService.SetDeviceOrientation(DisplayOrientation.Landscape);
        }
        catch (Exception ex)
        {
            Android.Util.Log.Error("CUSTOM_LOG_ZALDEZO", ex.Message);
        }
    }

    protected override async void OnDisappearing()
    {
        (this.BindingContext as FirstGamePageViewModel).WasRemoved = true;

        base.OnDisappearing();
        // Mirrors OnAppearing: portrait is requested after the base call, as landscape is there.
        await _orientationService.SetDeviceOrientation(DisplayOrientation.Portrait);
    }
}
