/*
 * Starts from the stored second-game bet and moves it up or down by 100 per press. Each press runs
 * as ten steps of 10, with delays shrinking from 50 to 5 ms, 275 ms in all. The isBusy flag
 * ignores presses while a change runs, and the new bet is written to settings when the change
 * ends.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using KingdomOfAztec.Services.Interfaces;
using System.Windows.Input;

namespace KingdomOfAztec.ViewModels.Popups
{
    public partial class ChangeBetPopupViewModel : ViewModelBase
    {
        public ChangeBetPopupViewModel(IAppSettings settings) : base(settings)
        {
            Bet = settings.SecondGameBet;
        }

        private bool isBusy = false;

        [ObservableProperty]
        private long _bet;

        public ICommand IncreaseBetCommand => new Command(OnIncreaseBetCommand);

        public ICommand DecreaseBetCommand => new Command(OnDecreaseBetCommand);

        private async void OnIncreaseBetCommand()
        {
            if (isBusy) return;

            // Rejects the press when the full 100 increase would push the bet above the current
            // score.
            if (Bet + 100 > AppSettings.Score) return;

            isBusy = true;

            for (int delay = 50, i = 0; i < 10; delay -= 5, i++)
            {
                Bet += 10;

                await Task.Delay(delay);
            }

            isBusy = false;

            AppSettings.SecondGameBet = Bet;
        }

        private async void OnDecreaseBetCommand()
        {
            if (isBusy) return;

            // A press at a bet of exactly 100 does nothing.
            if (Bet == 100) return;

            isBusy = true;

            for (int delay = 50, i = 0; i < 10; delay -= 5, i++)
            {
                Bet -= 10;

                await Task.Delay(delay);
            }

            isBusy = false;

            AppSettings.SecondGameBet = Bet;
        }
    }
}
