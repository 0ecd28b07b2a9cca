/*
 * Runs a card-pick game. Six multiplier values are shuffled and tapping a card (a Grid) reveals
 * multipliers[0]. CountWin credits Bet × that value to Win and Total in steps of 10, while the
 * other cards are revealed with the following shuffled values. The spin command then charges the
 * bet, resets the cards and reshuffles. The order is tap, reveal, spin, then tap again, kept by
 * pressed, index and isBusy. The view must fill Cards with Grids whose first child is the card
 * background Image.
 */
using AlohaKit.Animations;
using CommunityToolkit.Mvvm.ComponentModel;
using KingdomOfAztec.Services.Interfaces;
using System.Windows.Input;


namespace KingdomOfAztec.ViewModels;

public partial class ThirdGamePageViewModel : ViewModelBase
{
    private readonly string[] values = ["1", "2", "3", "4", "5", "0"];
    private bool isBusy;
    /// <summary>
    /// Current shuffled order; the tapped card always takes element 0 and the others take 1 onward.
    /// </summary>
    private string[] multipliers;
    private int index = 0;
    private Grid pressed;
    [ObservableProperty]
    private long _total;
    [ObservableProperty]
    private long _win;
    [ObservableProperty]
    private long _bet;
    [ObservableProperty]
    private bool _areControlsDisabled = true;


    public List<Grid> Cards;
    /// <summary>
    /// Builds a new Image on every read, so each card gets its own background instance.
    /// </summary>
    private Image cardImage => new Image()
    {
        Aspect = Aspect.AspectFit,
        Source = "game3_cardbackground.png"
    };
    public ICommand IncreaseBetCommand => new Command(OnIncreaseBetCommand);
    public ICommand DecreaseBetCommand => new Command(OnDecreaseBetCommand);
    public ICommand SpinCommand => new Command(OnSpinCommand);

    public ICommand CardTappedCommand => new Command<object>(OnCardTappedCommand);

    public ThirdGamePageViewModel(IAppSettings settings) :base(settings)
    {
        // Total starts 100 below the stored score, with Bet starting at 100.
        Total = settings.Score - 100;
        Bet = 100;
        Win = 0;
        Cards = new();
        GenerateMultipliers();
    }

    private async void OnSpinCommand()
    {
        // Spinning needs enough Total to cover the bet and a card already picked; it charges the
        // bet and flips everything back.
        if (Total - Bet < 0)
            return;

        if (pressed == null)
            return;

        AreControlsDisabled = true;
        Vibrate();
        Total -= Bet;
        await FlipAllBack();
    }

    private void GenerateMultipliers()
    {
        Random rnd = new();
        // Shuffles by giving each value a random sort key.
        multipliers = values.OrderBy(x => rnd.Next()).ToArray();
    }

    private async void OnCardTappedCommand(object cardValue)
    {
        // Ignores further taps until FlipAllBack clears pressed.
        if (pressed != null)
            return;
        try
        {
            Vibrate();
            // A non-Grid argument throws, and the catch below only writes the exception to the
            // console.
            Grid card = cardValue as Grid ?? throw new Exception();
            pressed = card;
            AnimateCard(card);
            // index is 0 here after a reset, so the light and the text image both reflect
            // multipliers[0], the value CountWin pays.
            var imageName = multipliers[index] == "0"?"game3_loselight.png" : "game3_winlight.png";
            index += 1;
            Image lightImage = new()
            {
                Opacity = 0,
                Source = ImageSource.FromFile(imageName),
                Aspect = Aspect.AspectFit
            };
            card.Children.Add(lightImage);
            lightImage.Animate(GetLightImageStoryBoard());

            var textImage = new Image()
            {
                Opacity = 0,
                Scale = 0.5,
                Margin = new(45),
                Source = ImageSource.FromFile("game3_x" + multipliers[0] + ".png"),
                Aspect = Aspect.AspectFit
            };
            card.Add(textImage);
            await textImage.Animate(GetTextImageStoryBoard());
            // CountWin is async void, so counting runs alongside the reveal of the remaining
            // cards.
            CountWin();
            await FlipRemainingCards();
            AreControlsDisabled = false;
        }
        catch(Exception e)
        {
            Console.Write(e);
        }
    }

    /// <summary>
    /// Flips the grid and fades its first child (the background) to invisible; neither animation is
    /// awaited.
    /// </summary>
    private async void AnimateCard(Grid cardRef)
    {
        FlipAnimation flipAnimation = new()
        {
            Duration = "300",
            Direction = FlipAnimation.FlipDirection.Right,
            Easing = EasingType.CubicInOut
        };
        cardRef.Animate(flipAnimation);
        var image = cardRef.Children.First() as Image;
        FadeToAnimation fadeToAnimation = new()
        {
            Duration = "300",
            Opacity = 0,
            Easing = EasingType.CubicInOut
        };
        image.Animate(fadeToAnimation);
    }
 
    private StoryBoard GetLightImageStoryBoard()
    {
        StoryBoard storyBoard = new StoryBoard();
        storyBoard.Animations.Add(new FadeToAnimation()
        {
            Duration = "150",
            Opacity = 1,
            Easing = EasingType.CubicInOut
        }
        );
        storyBoard.Animations.Add(new ScaleToAnimation()
        {
            Duration = "150",
            Scale = 1.3,
            Easing = EasingType.CubicInOut
        }
        );
        return storyBoard;
    }
    private StoryBoard GetTextImageStoryBoard()
    {
        StoryBoard storyBoard = new StoryBoard();
        storyBoard.Animations.Add(new FadeToAnimation()
        {
            Duration = "150",
            Opacity = 1,
            Easing = EasingType.CubicInOut
        }
        );
        storyBoard.Animations.Add(new ScaleToAnimation()
        {
            Duration = "350",
            Scale = 0.8,
            Easing = EasingType.CubicInOut
        }
        );
        return storyBoard;
    }
    /// <summary>
    /// Replaces each card's children with a fresh background grown from scale 0 to 1, one card
    /// after another at 450 ms each, then reshuffles and clears index and pressed for the next
    /// pick.
    /// </summary>
    private async Task FlipAllBack()
    {
        foreach (var card in Cards)
        {
            card.Children.Clear();
            var image = cardImage;
 
            image.Scale = 0;
            card.Children.Add(image);
            await image.ScaleTo(1, 450, Easing.CubicInOut);
        }
        GenerateMultipliers();
        index = 0;
        pressed = null;
    }
    private async Task FlipRemainingCards()
    {
      
        foreach (var card in Cards)
        {
            // The picked card is skipped, and index advances only for revealed cards, so each gets
            // the next shuffled value.
            if(!card.Equals(pressed))
            {
                AnimateCard(card);
                var imageName = multipliers[index] == "0" ? "game3_loselight.png" : "game3_winlight.png";
                Image lightImage = new()
                {
                    Opacity = 0,
                    Source = ImageSource.FromFile(imageName),
                    Aspect = Aspect.AspectFit
                };
                card.Children.Add(lightImage);
                lightImage.Animate(GetLightImageStoryBoard());

                var textImage = new Image()
                {
                    Opacity = 0,
                    Scale = 0.5,
                    Margin = new(45),
                    Source = ImageSource.FromFile("game3_x" + multipliers[index] + ".png"),
                    Aspect = Aspect.AspectFit
                };
                card.Add(textImage);
                await textImage.Animate(GetTextImageStoryBoard());
                index += 1;
            }
        }
    }
    private async void CountWin()
    {
        isBusy = true;
        // E.g. Bet 150 with "3" gives 450: 45 steps each add 10 to Win and Total, with the delay
        // dropping from 50 ms by 1 to a floor of 10 ms.
        long endValue = Bet * int.Parse(multipliers[0]);
        int delay = 50;
        
        if(endValue > 0)
        {
            for (var i = 0; i < endValue / 10; i++)
            {
                Win += 10;
                Total += 10;
                await Task.Delay(delay);
                if (delay > 10) delay--;
            }
        }
        else
        {
            // A zero multiplier credits nothing and only pauses 5 ms per 10 of the bet.
            for (var i = 0; i < Bet / 10; i++)
            {
                await Task.Delay(5);
                delay -= 5;
            }
        }
        // Persists the counted Total as the score; isBusy blocks bet changes until then.
        AppSettings.Score = Total;
        isBusy = false;
    }
    private async void OnIncreaseBetCommand()
    {
        if (isBusy)
            return;

        // The new bet may not exceed Total; the raise is animated as ten steps of 10, with delays
        // of 50, 45 … 5 ms.
        if (Bet + 100 > Total)
            return;

        isBusy = true;
        Vibrate();
        int delay = 50;
        for (var i = 0; i < 10; i++)
        {
            Bet += 10;
            await Task.Delay(delay);
            delay -= 5;
        }
        isBusy = false;
    }

    private async void OnDecreaseBetCommand()
    {
        if (isBusy)
            return;

        // Bet moves in steps of 100 from 100, so this check keeps it at 100 or above.
        if (Bet == 100)
            return;

        isBusy = true;
        Vibrate();
        int delay = 50;
        for (var i = 0; i < 10; i++)
        {
            Bet -= 10;
            await Task.Delay(delay);
            delay -= 5;
        }
        isBusy = false;
    }
}
