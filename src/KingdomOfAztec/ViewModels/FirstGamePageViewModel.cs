/*
 * Runs a five-reel, three-row slot machine. OnSpinClickedCommand checks the balance, takes the bet
 * and starts each SlotView animation. CountWin then reads the visible 3x5 grid from the reel lists
 * and stop indices, and FindLongestSequence finds the longest chain of matching symbols. CountWin
 * highlights winning Images through winArrayPos and pays out through WinSummator in steps of 10.
 * The reels are then reshuffled for the next round and the score is saved. The view is expected to
 * fill Columns and Slots and call MapImages before any spin is scored.
 */
using AlohaKit.Animations;
using CommunityToolkit.Mvvm.ComponentModel;
using KingdomOfAztec.Models;
using KingdomOfAztec.Services.Interfaces;
using KingdomOfAztec.Views.Custom.SlotView;
using Microsoft.Maui.Controls;
using KingdomOfAztec;
using System.Windows.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace KingdomOfAztec.ViewModels;

public partial class FirstGamePageViewModel : ViewModelBase
{
	/// <summary>
	/// Takes 100 from the stored score before Total is set. Each reel gets 24 shuffled symbols and
	/// a random stop index from 0 to 19.
	/// </summary>
	public FirstGamePageViewModel(IAppSettings settings) : base(settings)
	{
        settings.Score -= 100;
        Total = settings.Score;
        Bet = 100;
        Win = 0;
        FirstSlotImages = new List<string>();
		SecondSlotImages = new List<string>();
		ThirdSlotImages = new List<string>();
        FourthSlotImages = new List<string>();
		FivthSlotImages = new List<string>();
        animated = new List<Image>();
        InitImages(FirstSlotImages);
        InitImages(SecondSlotImages);
        InitImages(ThirdSlotImages);
        InitImages(FourthSlotImages);
        InitImages(FivthSlotImages);
        InitIndex();
        Columns = new List<Grid>();
		Slots = new List<SlotView>();
    }
    /// <summary>
    /// On-screen images indexed [row, reel]. MapImages fills it and CountWin animates its cells.
    /// </summary>
    private Image[,] winArrayPos = new Image[3, 5];
    /// <summary>
    /// Stops a second bet-step loop from starting while one is still running.
    /// </summary>
    private bool isBusy = false;
    /// <summary>
    /// Length of the last chain found by FindLongestSequence. GetTempSum and WinSummator read it,
    /// so it must be set before they run.
    /// </summary>
    private int lengthOfPath = 0;
    /// <summary>
    /// Images that were scaled up in CountWin and still need the hide animation.
    /// </summary>
    private List<Image> animated;
    /// <summary>
    /// Expression-bodied, so every read builds a new animation that shrinks the highlight to scale
    /// 0.
    /// </summary>
    private ScaleToAnimation hideWinBackground => new()
    {
        Duration = "350",
        Scale = 0,
        Easing = EasingType.CubicInOut,
    };

    private ScaleToAnimation showWinBackground => new()
    {
        Delay = 50,
        Duration = "350",
        Scale = 2,
        Easing = EasingType.CubicInOut,
    };
    [ObservableProperty]
    private long total;
    [ObservableProperty]
    private long win;
    [ObservableProperty]
    private long bet;
    [ObservableProperty]
    private bool areControlsDisabled;
    [ObservableProperty]
    private List<string> firstSlotImages;
    [ObservableProperty]
    private List<string> secondSlotImages;
    [ObservableProperty]
    private List<string> thirdSlotImages;
    [ObservableProperty]
    private List<string> fourthSlotImages;
    [ObservableProperty]
    private List<string> fivthSlotImages;
    [ObservableProperty]
    private int firstIndex;
    [ObservableProperty]
    private int secondIndex;
    [ObservableProperty]
    private int thirdIndex;
    [ObservableProperty]
    private int fourthIndex;
    [ObservableProperty]
    private int fifthIndex;
    [ObservableProperty]
    private bool isVolumeMuted;

    public List<Grid> Columns { get; set; }
	public List<SlotView> Slots { get; set; }
	public bool WasInited { get; set; }
    public bool HasNavigated { get; set; }
    public bool WasRemoved { get; set; }
    /// <summary>
    /// Each getter builds a new Command on every read.
    /// </summary>
    public ICommand IncreaseBetCommand => new Command(OnIncreaseBetCommand);
    public ICommand DecreaseBetCommand => new Command(OnDecreaseBetCommand);
    public ICommand MuteVolumeCommand => new Command(OnMuteVolumeCommand);
    public ICommand InfoClickedCommand => new Command(OnInfoClickedCommand);
    public ICommand SpinClickedCommand => new Command(OnSpinClickedCommand);
    

    /// <summary>
    /// Returns early when the bet exceeds the balance, for example Total 150 with Bet 200.
    /// Otherwise controls stay disabled until the payout and reshuffle finish.
    /// </summary>
    async void OnSpinClickedCommand()
    {
        if(Total - Bet < 0) 
        { 
            return; 
        }
        Random rnd = new Random();
        AreControlsDisabled = true;
        Vibrate();
        Total -= Bet;
        // Awaits each reel's start in order, with a random 50–149 ms gap between reels, so the
        // reels start staggered.
        foreach (SlotView slot in Slots)
        {

            await slot.StartAnimation();
            await Task.Delay(rnd.Next(50,150));
        }  
        await Task.Delay(4500);
        // Scores the reel lists and indices chosen before this spin (in the constructor or at the
        // end of the last spin). New ones are drawn only afterward.
        await CountWin();
        InitImages(FirstSlotImages);
        InitImages(SecondSlotImages);
        InitImages(ThirdSlotImages);
        InitImages(FourthSlotImages);
        InitImages(FivthSlotImages);
        InitIndex();
        // The score is written back only while WasRemoved is false.
        if(!WasRemoved)
            AppSettings.Score = Total;
        AreControlsDisabled = false;
        GC.Collect();
    }
    /// <summary>
    /// Takes the first three Image children of each grid, in child order, as rows 0–2 of that reel.
    /// This expects at least three Images per grid.
    /// </summary>
    public void MapImages()
    {
        int count = 0;
        foreach (Grid grid in Columns)
        {
            IView[] arr = grid.Children.Where(x => x.GetType() == typeof(Image)).ToArray();
            winArrayPos[0, count] = arr[0] as Image;
            winArrayPos[1, count] = arr[1] as Image;
            winArrayPos[2, count] = arr[2] as Image;
            count++;
        }
    }
    /// <summary>
    /// Once HasNavigated is set, later taps return without navigating. It is public and is not
    /// cleared in this class.
    /// </summary>
    async void OnInfoClickedCommand()
    {
        if (AreControlsDisabled)
            return;
        Vibrate();
        if (HasNavigated)
            return;
        HasNavigated = true;
        await Shell.Current.GoToAsync("/FirstGameHelperPage");
    }
    void OnMuteVolumeCommand()
    {
        Vibrate();
        IsVolumeMuted = !IsVolumeMuted;
    }
    /// <summary>
    /// Next(20) yields 0–19, which keeps Index + 1 inside the 24-entry reel lists.
    /// </summary>
    public void InitIndex()
    {
        Random random = new Random();
        FirstIndex = random.Next(20);
        SecondIndex = random.Next(20);
        ThirdIndex = random.Next(20);
        FourthIndex = random.Next(20);
        FifthIndex = random.Next(20);
    }

    /// <summary>
    /// Every reel holds the same eight symbols three times, shuffled by sorting on random keys. The
    /// list object is reused rather than replaced, so no property-change notification is raised for
    /// it.
    /// </summary>
    void InitImages(List<string> slot)
    {
        slot.Clear();
        slot.Add("a");
        slot.Add("b");
        slot.Add("j");
        slot.Add("k");
        slot.Add("ten");
        slot.Add("wild");
        slot.Add("q");
        slot.Add("ws");

        slot.Add("a");
        slot.Add("b");
        slot.Add("j");
        slot.Add("k");
        slot.Add("ten");
        slot.Add("wild");
        slot.Add("q");
        slot.Add("ws");

        slot.Add("a");
        slot.Add("b");
        slot.Add("j");
        slot.Add("k");
        slot.Add("ten");
        slot.Add("wild");
        slot.Add("q");
        slot.Add("ws");

        Random rnd = new Random();
        List<string> shuffled = slot.OrderBy(x => rnd.Next()).ToList();
        slot.Clear();
        slot.AddRange(shuffled);
    }

    /// <summary>
    /// Row 0 is the entry after the stop index, row 1 is the stop entry and row 2 is the one
    /// before. Index 0 wraps to the last entry, so FirstIndex 0 gives entries 1, 0 and 23.
    /// </summary>
    string[,] GetMappedValues()
    {
        try
        {
            string[,] result = new string[3, 5];
            result[0, 0] = FirstSlotImages[FirstIndex + 1];
            result[1, 0] = FirstSlotImages[FirstIndex];
            result[2, 0] = FirstIndex != 0 ? FirstSlotImages[FirstIndex - 1] : FirstSlotImages[FirstSlotImages.Count - 1];

            result[0, 1] = SecondSlotImages[SecondIndex + 1];
            result[1, 1] = SecondSlotImages[SecondIndex];
            result[2, 1] = SecondIndex != 0 ? SecondSlotImages[SecondIndex - 1] : SecondSlotImages[SecondSlotImages.Count - 1];

            result[0, 2] = ThirdSlotImages[ThirdIndex + 1];
            result[1, 2] = ThirdSlotImages[ThirdIndex];
            result[2, 2] = ThirdIndex != 0 ? ThirdSlotImages[ThirdIndex - 1] : ThirdSlotImages[ThirdSlotImages.Count - 1];

            result[0, 3] = FourthSlotImages[FourthIndex + 1];
            result[1, 3] = FourthSlotImages[FourthIndex];
            result[2, 3] = FourthIndex != 0 ? FourthSlotImages[FourthIndex - 1] : FourthSlotImages[FourthSlotImages.Count - 1];

            result[0, 4] = FivthSlotImages[FifthIndex + 1];
            result[1, 4] = FivthSlotImages[FifthIndex];
            result[2, 4] = FifthIndex != 0 ? FivthSlotImages[FifthIndex - 1] : FivthSlotImages[FivthSlotImages.Count - 1];
            return result;

        }
        catch (Exception) { return null; }
    }
    /// <summary>
    /// Pays Bet times a per-symbol base plus 0.5 per cell in the chain, truncated to int. For
    /// example, Bet 200, a chain of 4 and "ten" gives 200 * (4 + 2) = 1200.
    /// </summary>
    int GetTempSum(string value)
    {
        double multiplier = lengthOfPath*0.5;
        int sum = 0;
        switch (value)
        {
            case "a":
                sum += (int)(Bet*(1+multiplier));
                break;
            case "b":
                sum += (int)(Bet * (2 + multiplier));
                break;
            case "q":
                sum += (int)(Bet * (1.75 + multiplier));
                break;
            case "k":
                sum += (int)(Bet * (1.25 + multiplier));
                break;
            case "wild":
                sum += (int)(Bet * (6 + multiplier));
                break;
            case "ws":
                sum += (int)(Bet * (3 + multiplier));
                break;
            case "ten":
                sum += (int)(Bet * (4 + multiplier));
                break;
            case "j":
                sum += (int)(Bet * (5 + multiplier));
                break;
            default:
                throw new Exception("Uknown symbol");
        }
        return sum;
    }
    /// <summary>
    /// Adds a flat 80 per visible wild. Payouts are added to Win and Total in steps of 10, so any
    /// remainder below 10 is dropped by the integer division.
    /// </summary>
    private async Task WinSummator(List<Node> values, int wildCounter)
    {
        int sum = wildCounter * 80;
        // A wild chain with all five wilds on screen runs Bet * 5 / 10 steps, adding Bet * 5 in
        // total.
        if (values.First().Value == "wild" && wildCounter == 5)
        {
            for (int i=0;i < Bet*5/10; i++)
            {
                Win += 10;
                Total += 10;
                await Task.Delay(10);
            }
            return;
        }
        // With no wilds and a chain shorter than 3, this only waits and pays nothing.
        if (sum == 0 && lengthOfPath < 3)
        {
            for (int i = 0; i < Bet / 10; i++)
            {
                await Task.Delay(1);
            }
            return;
        }
        // Pays the wild bonus alone; two wilds give 160, so 16 steps.
        if (sum != 0 && lengthOfPath < 3)
        {
            for (int i = 0; i < sum / 10; i++)
            {
                Win += 10;
                Total += 10;
                await Task.Delay(10);
            }
            return;
        }
        if (sum == 0 && lengthOfPath > 2)
        {
            sum = GetTempSum(values.First().Value);
            for (int i = 0; i < sum / 10; i++)
            {
                Win += 10;
                Total += 10;
                await Task.Delay(10);
            }
            return;
        }

        // For example, Bet 100, a chain of three "a" and one wild gives 100 * 2.5 + 80 = 330, so
        // 33 steps.
        if (sum != 0 && lengthOfPath > 2)
        {
            sum = GetTempSum(values.First().Value) + sum;
            for (int i = 0; i < sum / 10; i++)
            {
                Win += 10;
                Total += 10;
                await Task.Delay(10);
            }
            return;
        }
    }
    /// <summary>
    /// FindLongestSequence always returns at least one cell, because every DFS length is at least 1
    /// and beats the starting maximum of 0. That keeps First() from failing.
    /// </summary>
    public async Task CountWin()
    {
        int wildCounter = 0;
        string[,] array = GetMappedValues();
        List<Task> animations = new();
        List<Node> values = FindLongestSequence(array);
        // Highlights a chain of 3 or more unless its symbol is wild. Wild cells are highlighted by
        // the loop below instead.
        if (values.First().Value != "wild" && lengthOfPath > 2 )
        {
            foreach (var value in values)
            {
                animations.Add(winArrayPos[value.Row, value.Col].Animate(showWinBackground));
                animated.Add(winArrayPos[value.Row, value.Col]);
            }
        }
        for (int outer = 0;outer < 3; outer++)
        {
            for (int inner = 0;inner < 5;inner++)
            {
                if (array[outer, inner] == "wild")
                {
                    wildCounter++;
                    animations.Add(winArrayPos[outer, inner].Animate(showWinBackground));
                    animated.Add(winArrayPos[outer, inner]);
                }
            }
        }

        // All highlights finish before counting starts. They stay up for 1.5 s and then every
        // image in animated shrinks back.
        await Task.WhenAll(animations);
        await WinSummator(values,wildCounter);
        await Task.Delay(1500);
        animations.Clear();
        if(animated.Count != 0)
        {
            foreach (var item in animated)
            {
                animations.Add(item.Animate(hideWinBackground));
            }
            animated.Clear();
            await Task.WhenAll(animations);
        }
        await Task.Delay(500);
        GC.Collect();
    }
    /// <summary>
    /// Allowed only while Bet + 100 stays within Total. Bet rises by 100 in ten steps of 10, with
    /// waits from 50 ms down to 5 ms (275 ms in all).
    /// </summary>
    async void OnIncreaseBetCommand()
    {
        if (AreControlsDisabled)
            return;
        if (isBusy)
            return;
        if (Bet + 100 > Total)
            return;
        isBusy = true;
        Vibrate();
       
        for(int i=0, delay = 50;i<10; i++, delay -= 5)
        {
            
            Bet += 10;
            
            await Task.Delay(delay);
            
        }
        isBusy = false;
    }
    /// <summary>
    /// Bet never drops below 100. Within this class it moves only in 100s, so it stays a multiple
    /// of 100.
    /// </summary>
    async void OnDecreaseBetCommand()
    {
        if (AreControlsDisabled)
            return;
        if (isBusy)
            return;
        if (Bet == 100)
            return;
        isBusy = true;
        Vibrate();
        for (int i=0, delay = 50; i < 10; i++, delay -= 5)
        {
            Bet -= 10;
            
            await Task.Delay(delay);
            
        }
        isBusy = false;
    }
    /// <summary>
    /// Links cells holding equal symbols into a graph, then finds the longest simple path through
    /// it.
    /// </summary>
    List<Node> FindLongestSequence(string[,] array) 
    {
        Node[,] nodes = new Node[3, 5];

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                nodes[i, j] = new Node(array[i, j],i,j);
            }
        }

        // dx is the row offset and dy the column offset: right, down-right, down-left and
        // up-right. Links are added both ways, so neighbours are horizontal and diagonal but never
        // vertical. Anti-diagonal pairs are linked twice, and DFS skips the repeat through its
        // Visited check.
        int[] dx = { 0, 1, 1, -1 };
        int[] dy = { 1, 1, -1, 1 };

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                for (int d = 0; d < 4; d++)
                {
                    int ni = i + dx[d];
                    int nj = j + dy[d];
                    if (ni >= 0 && ni < 3 && nj >= 0 && nj < 5)
                    {
                        if (nodes[i, j].Value == nodes[ni, nj].Value)
                        {
                            nodes[i, j].Neighbors.Add(nodes[ni, nj]);
                            nodes[ni, nj].Neighbors.Add(nodes[i, j]);
                        }
                    }
                }
            }
        }

        int maxLength = 0;
        var longestPath = new List<Node>();

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                var currentPath = new List<Node>();
                int length = DFS(nodes[i, j],1, currentPath);
                // The strict comparison keeps the first longest path found, scanning rows and then
                // columns.
                if (length > maxLength)
                {
                    maxLength = length;
                    longestPath = new List<Node>(currentPath);
                }
            }
        }
        // Stored as a side effect for WinSummator and GetTempSum.
        lengthOfPath = maxLength;
        return longestPath;
    }

    /// <summary>
    /// Exhaustive search returning the length of the longest simple path starting at node. Visited
    /// is set on entry and cleared on exit, so other branches can reuse the node. Each branch works
    /// on its own copy of the path, and the best copy replaces currentPath.
    /// </summary>
    int DFS(Node node, int currentLength, List<Node> currentPath)
    {
        node.Visited = true;
        currentPath.Add(node);
        int maxLength = currentLength;

        foreach (var neighbor in node.Neighbors)
        {
            if (!neighbor.Visited)
            {
                var newPath = new List<Node>(currentPath);
                int length = DFS(neighbor, currentLength + 1, newPath);
                if (length > maxLength)
                {
                    maxLength = length;
                    currentPath.Clear();
                    currentPath.AddRange(newPath);
                }
            }
        }

        node.Visited = false; 
        return maxLength;
    }
}
