/*
 * Shows a seven-day reward calendar built from seven grids. When the page appears, it puts a check
 * image on each day before the current reward day. For days 1 to 7 it also hands that day's grid
 * to the view model and recolors the grid's labels; day 8 instead uses the stored "day" preference
 * and clears the claiming view.
 */
using KingdomOfAztec.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
namespace KingdomOfAztec.Views;

public partial class RewardPage : ContentPage
{
    /// <summary>
    /// Index is day minus one. The constructor fills the list, so OnAppearing can index it.
    /// </summary>
    List<Grid> views = null;
    public RewardPage(RewardPageViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        SetViews();
    }

    async void SetRewardAsUnClaimed(int dayValue)
    {
        var vm = BindingContext as RewardPageViewModel;
        // For day 3, grids 0 and 1 get checks and grid 2 becomes the claiming view.
        for (int i = 0;i < dayValue-1;i++)
        {
            Image check = new Image
            {
                Source = "check.png",
                Opacity = 1,
                Margin = new Thickness(30),
                Aspect = Aspect.AspectFit,
            };


            views[i].Add(check);

        }

        var currentRewardGridView = views[dayValue - 1];
        vm.ClaimingView = currentRewardGridView;

        // Matches exact GradientLabel type only, so subclasses keep their colors.
        foreach(var view in currentRewardGridView.Children.Where(x=>x.GetType() == typeof(CustomRenders.GradientLabel)))
        {
            var v = view as CustomRenders.GradientLabel;
            v!.FirstColor = Color.FromHex("#FF9901");
            v!.SecondColor = Color.FromHex("#EBFF00");
        }

    }
    async void SetRewardAsClaimed()
    {
        var vm = BindingContext as RewardPageViewModel;
        // Defaults to 0, which adds no checks.
        var day = Preferences.Default.Get<int>("day",0);
        for (int i = 0; i < day-1; i++)
        {
            Image check = new Image
            {
                Source = "check.png",
                Opacity = 1,
                Margin = new Thickness(30),
                Aspect = Aspect.AspectFit,
            };


            views[i].Add(check);

        }
        vm.ClaimingView=null;
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        var dayValue = (BindingContext as RewardPageViewModel).CurrentRewardDay;
        // Only 8 takes the claimed path.
        if (dayValue != 8)
            SetRewardAsUnClaimed(dayValue);
        else
            SetRewardAsClaimed();
    }
    void SetViews()
    {
        views = new();
        views.Add(first);
        views.Add(second);
        views.Add(third);
        views.Add(fourth);
        views.Add(fifth);
        views.Add(sixth);
        views.Add(seventh);
    }
}
