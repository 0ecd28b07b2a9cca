/*
 * Runs a seven-day daily reward cycle. The constructor derives the current day from the stored
 * "day" and "prevGainTime" preferences, and uses 8 when less than a day has passed since the last
 * claim. A claim needs ClaimingView to be set by the page. It animates that grid, adds the day's
 * points to the score, advances the day with a wrap from 7 to 1, and stores the new day and the
 * claim time.
 */
using System.Windows.Input;
using AlohaKit.Animations;
using KingdomOfAztec.CustomRenders;
using KingdomOfAztec.Services.Interfaces;

namespace KingdomOfAztec.ViewModels;

public class RewardPageViewModel : ViewModelBase
{
    #region Properties

    public Grid? ClaimingView { get; set; }

    private int _currentRewardDay;
    /// <summary>
    /// Latches after the first claim, so each instance grants at most one reward.
    /// </summary>
    private bool _isClaimed;
    
    public int CurrentRewardDay
    {
        get => _currentRewardDay;
        set => SetProperty(ref _currentRewardDay, value);
    }
    

    #endregion

    #region Commands

    public ICommand ClaimRewardCommand => new Command(OnClaimReward);


    #endregion
    
    
    public RewardPageViewModel(IAppSettings settings) : base(settings)
    {
        SetCurrentDay();
    }


    private async void OnClaimReward()
    {
        if (ClaimingView is null || _isClaimed) return;
        _isClaimed = true;
        
        await AnimateDayView();
        
        Vibrate();

        // Day n uses entry n-1: day 1 gives 500 points, day 7 gives 10000.
        AppSettings.Score += new[] { 500, 1000, 2000, 3000, 4000, 5000, 10000 }[CurrentRewardDay - 1];
        if (CurrentRewardDay == 7)
        {
            CurrentRewardDay = 1;
        }
        else
        {
            CurrentRewardDay += 1;
        }
        
        // The stored day is already the next one, so the next visit after a day has passed offers
        // it.
        Preferences.Default.Set("day", CurrentRewardDay);
        Preferences.Default.Set("prevGainTime", DateTime.Now);
    }
    


    private void SetCurrentDay()
    {
        if (Preferences.Default.ContainsKey("day"))
        {
            // A stored day with no claim time occurs after the first visit, since only "day" is
            // written below; it restarts at day 1.
            DateTime prevGainTime = Preferences.Default.Get("prevGainTime", DateTime.MinValue);

            if (prevGainTime == DateTime.MinValue)
            {
                CurrentRewardDay = 1;
                return;
            }
            
            // Claimed Monday 10:00 and reopened Tuesday 11:00 is 25 hours, so the stored day is
            // offered; reopened Tuesday 09:00, it is 8. There is no upper bound, so a gap of
            // several days still continues the streak.
            if (DateTime.Now - prevGainTime > TimeSpan.FromDays(1))
            {
                CurrentRewardDay = Preferences.Default.Get("day", 8);
            }
            else
            {
                CurrentRewardDay = 8;
            }
        }
        else
        {
            CurrentRewardDay = 1;
            Preferences.Default.Set("day", 1);
        }
    }


    private async Task AnimateDayView()
    {
        if (ClaimingView is null) return;

        ClaimingView.Animate(new FadeToAnimation { Opacity = 0.5, Duration = "200", Easing = EasingType.CubicOut });
        ClaimingView.Animate(new ScaleToAnimation { Scale = 0.8, Duration = "200", Easing = EasingType.CubicOut });
        
        // Exact type match excludes subclasses. The query is lazy, so it is enumerated again by
        // the foreach and by Last().
        var labels = ClaimingView.Children.Where(x => x.GetType() == typeof(GradientLabel));
        
        
        foreach (GradientLabel label in labels)
        {
            label.FirstColor  = Color.FromHex("#006974");
            label.SecondColor = Color.FromHex("#03ECF3");
        }

        
        // Still the day being claimed, since it advances only after this animation returns.
        if (CurrentRewardDay == 7)
        {
            if (labels.Last() is GradientLabel label)
            {
                label.Animate(new FadeToAnimation { Opacity = 0, Duration = "200", Easing = EasingType.CubicOut });
            }
        }
        

        // Added to the grid with no row or column set, so it lands in the first cell over the
        // existing content.
        Image check = new Image
        {
            Source = "check.png",
            Opacity = 0,
            Margin = 30,
            Aspect = Aspect.AspectFit
        };
        
        ClaimingView.Add(check);

        // Only the check fade and the final scale are awaited; the other animations run alongside
        // them.
        await check.Animate(new FadeToAnimation { Opacity = 1, Duration = "200", Easing = EasingType.CubicOut });
        ClaimingView.Animate(new FadeToAnimation { Opacity = 1, Duration = "200", Easing = EasingType.CubicOut });
        await ClaimingView.Animate(new ScaleToAnimation { Scale = 1, Duration = "100", Easing = EasingType.CubicOut });

    }
    
   
    
}
