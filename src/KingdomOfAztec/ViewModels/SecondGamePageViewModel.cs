/*
 * View model for a six-reel, four-row slot game. Each reel is a random 20-symbol strip whose
 * visible window is chosen by a per-reel index. A spin deducts the bet, starts every SlotView and
 * waits a fixed time, then CountWin scores the window. Scoring reads the mapped 4x6 symbols and
 * looks for the longest connected run of equal symbols; a run of three or more pays out, either by
 * counting up in turbo mode or through a bonus popup. The images grid must be filled by MapImages
 * before any win highlighting runs, and Total is written back to AppSettings.Score only at the end
 * of each win animation.
 */
using AlohaKit.Animations;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using KingdomOfAztec.Models;
using KingdomOfAztec.Services.Implementation;
using KingdomOfAztec.Services.Interfaces;
using KingdomOfAztec.ViewModels.Popups;
using KingdomOfAztec.Views.Custom.SlotView;
using KingdomOfAztec.Views.Popups;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace KingdomOfAztec.ViewModels
{
	public partial class SecondGamePageViewModel : ViewModelBase
	{
        /// <summary>
        /// Used only by ShowBonusGame to show the bonus popup and read its numeric result.
        /// </summary>
        private IPopupService _popupService;
        /// <summary>
        /// Symbol pool that InitImages draws each reel position from, uniformly at random.
        /// </summary>
        private List<string> slotValues;
        public List<SlotView> Slots { get; set; }
        public List<Grid> SlotCells { get; set; }

        /// <summary>
        /// Fades a highlighted cell in to full opacity over 150 ms; hideWinBackground below
        /// reverses it.
        /// </summary>
        private FadeToAnimation showWinBackground = new() { Duration = "150", Easing = EasingType.CubicInOut, Opacity = 1 };
        private FadeToAnimation hideWinBackground = new() { Duration = "150", Easing = EasingType.CubicInOut, Opacity = 0 };
        /// <summary>
        /// Cell images indexed [row, column], with 4 rows and 6 reels; filled by MapImages and used
        /// by CountWin to highlight winners.
        /// </summary>
        private Image[,] images = new Image[4, 6];
        /// <summary>
        /// Length of every reel strip; InitIndexes and GetMappedValues rely on a strip having at
        /// least two entries.
        /// </summary>
        const int valuesCount = 20;
        /// <summary>
        /// Node count of the longest same-symbol path, set by FindLongestSequence and read
        /// afterwards by CountWin and WinSummator.
        /// </summary>
        private int lengthOfPath;
        /// <summary>
        /// Set by CountWin and read by RunWinAnimation to decide between paying out and a short
        /// pause.
        /// </summary>
        private bool isWin;
        private int tempWin = 100;
        private int animationDuration = 150;

        // controls
        [ObservableProperty]
        private bool _isTurboOn;
        [ObservableProperty]
        private bool _isPopupVisible;
        [ObservableProperty]
        private bool _areControlsEnabled = true;
        [ObservableProperty]
        private long _total;
        [ObservableProperty]
        private long _win;

        // images
        [ObservableProperty]
        [NotNull]
        private List<string>? _firstColumnImageSources;
        [ObservableProperty]
        [NotNull]
        private List<string>? _secondColumnImageSources;
        [ObservableProperty]
        [NotNull]
        private List<string>? _thirdColumnImageSources;
        [ObservableProperty]
        [NotNull]
        private List<string>? _fourthColumnImageSources;
        [ObservableProperty]
        [NotNull]
        private List<string>? _fivthColumnImageSources;
        [ObservableProperty]
        [NotNull]
        private List<string>? _sixthColumnImageSources;

        // image indexes
        [ObservableProperty]
        private int _firstIndex;
        [ObservableProperty]
        private int _secondIndex;
        [ObservableProperty]
        private int _thirdIndex;
        [ObservableProperty]
        private int _fourthIndex;
        [ObservableProperty]
        private int _fifthIndex;
        [ObservableProperty]
        private int _sixthIndex;

        /// <summary>
        /// Per-spin animation length in milliseconds: 500 normally, 150 with turbo on.
        /// </summary>
        [ObservableProperty]
        private int _spinDuration;

        public ICommand BetClickedCommand => new Command(OnBetClickedCommand);
        public ICommand SpinClickedCommand => new Command(OnSpinClickedCommand);
        public ICommand TurboModeUpdatedCommand => new Command(OnTurboModeUpdatedCommand);

        /// <summary>
        /// Resets the bet to 100 on every construction and starts Total from the stored score.
        /// </summary>
        public SecondGamePageViewModel(IAppSettings settings, IPopupService popupService) : base(settings)
        {
            slotValues = new() { "g2_gold", "g2_green", "g2_blue", "g2_gb", "g2_gg", "g2_purple", "g2_red", "g2_yellow", "g2_pyramid" };
            AppSettings.SecondGameBet = 100;
            _popupService = popupService;
            Win = 0;
            Total = settings.Score;
            SpinDuration = 500;

            Slots = new();
            SlotCells = new();
            FirstColumnImageSources = new();
            SecondColumnImageSources = new();
            ThirdColumnImageSources = new();
            FourthColumnImageSources = new();
            FivthColumnImageSources = new();
            SixthColumnImageSources = new();

            // Strips must exist before InitIndexes, because the index range is taken from each
            // strip's Count.
            GenerateImages();
            InitIndexes();
        }

        private async void OnSpinClicked()
        {
        }

        /// <summary>
        /// Refills all six strips; the order of the calls does not matter because each strip is
        /// filled on its own.
        /// </summary>
        private void GenerateImages()
        {
            InitImages(FirstColumnImageSources);
            InitImages(SecondColumnImageSources);
            InitImages(ThirdColumnImageSources);
            InitImages(FourthColumnImageSources);
            InitImages(SixthColumnImageSources);
            InitImages(FivthColumnImageSources);
        }

        /// <summary>
        /// Builds the visible 4x6 window from each reel's strip and index, wrapping past the start
        /// of the strip. Row 0 is index+1, row 1 is index, row 2 is index-1 and row 3 is index-2.
        /// For example, index 0 on a 20-entry strip gives entries 1, 0, 19, 18, and index 1 gives
        /// 2, 1, 0, 19.
        /// </summary>
        private string[,] GetMappedValues()
        {
            string[,] result = new string[4, 6];

            ArrayList columns = new ArrayList();
            columns.Add(FirstColumnImageSources);
            columns.Add(SecondColumnImageSources);
            columns.Add(ThirdColumnImageSources);
            columns.Add(FourthColumnImageSources);
            columns.Add(FivthColumnImageSources);
            columns.Add(SixthColumnImageSources);

            // Boxed into the list in reel order so that the loop below can pair each reel's strip
            // with its index by position.
            ArrayList indexes = new ArrayList { FirstIndex,
                                                SecondIndex,
                                                ThirdIndex,
                                                FourthIndex,
                                                FifthIndex,
                                                SixthIndex };

            int arrayCounter = 0;

            foreach (List<string> column in columns)
            {
                int currentIndex = (int)indexes[arrayCounter];
                // No wrap is needed upward because InitIndexes keeps every index at most Count-2.
                result[0, arrayCounter] = column[currentIndex + 1];
                result[1, arrayCounter] = column[currentIndex];
                result[2, arrayCounter] = currentIndex == 0 ? column[column.Count - 1] : column[currentIndex - 1];
                // Indexes 0 and 1 need wrapping for row 3: index 0 maps to Count-2 and index 1
                // maps to Count-1.
                if (currentIndex < 2)
                {
                    result[3, arrayCounter] = currentIndex == 0 ? column[column.Count - 2] : column[column.Count - 1];
                }
                else
                {
                    result[3, arrayCounter] = column[currentIndex - 2];
                }
                arrayCounter++;
            }

            return result;
        }

        /// <summary>
        /// Random.Next(Count-1) returns 0..Count-2, which is 0..18 for a 20-entry strip, so index+1
        /// in GetMappedValues always stays inside the strip.
        /// </summary>
        private void InitIndexes()
        {
            Random random = new Random();
            FirstIndex = random.Next(FirstColumnImageSources.Count - 1);
            SecondIndex = random.Next(SecondColumnImageSources.Count - 1);
            ThirdIndex = random.Next(ThirdColumnImageSources.Count - 1);
            FourthIndex = random.Next(FourthColumnImageSources.Count - 1);
            FifthIndex = random.Next(FivthColumnImageSources.Count - 1);
            SixthIndex = random.Next(SixthColumnImageSources.Count - 1);
        }

        /// <summary>
        /// Clears the given list and fills it in place with valuesCount random symbols, so the same
        /// list instances stay bound to the properties.
        /// </summary>
        private void InitImages(List<string> values)
        {
            values.Clear();
            Random random = new Random();
            for (int i = 0; i < valuesCount; i++)
            {
                values.Add(slotValues[random.Next(0, slotValues.Count)]);
            }
        }

        /// <summary>
        /// Flips turbo mode and sets the spin length; turbo also shortens the pause after a win and
        /// skips the bonus popup.
        /// </summary>
        private void OnTurboModeUpdatedCommand()
        {
            IsTurboOn = !IsTurboOn;
            SpinDuration = IsTurboOn ? 150 : 500;
        }

        private async void OnSpinClickedCommand()
        {
            // Ignores taps while a spin is running, because controls are disabled until the end of
            // the sequence.
            if (!AreControlsEnabled)
            {
                return;
            }

            // Refuses the spin when the balance cannot cover the bet; a balance exactly equal to
            // the bet is allowed.
            if (Total - AppSettings.SecondGameBet < 0)
            {
                return;
            }

            // The bet is taken before spinning; the new Total is persisted only when
            // RunWinAnimation writes Score.
            Total -= AppSettings.SecondGameBet;
            AreControlsEnabled = false;

            // Starting the slots
            foreach (SlotView slot in Slots)
            {
                // Starts the reels one after another with a 50 ms stagger between them.
                await slot.StartAnimation();
                await Task.Delay(50);
            }

            // Window that is spinning
            await Task.Delay(5700);
            await CountWin();
            await Task.Delay(300);
            // Picks the indexes for the next spin only after scoring, so CountWin reads the window
            // that was just shown.
            InitIndexes();
            AreControlsEnabled = true;
        }

        /// <summary>
        /// Pays the bet times a base multiplier for the run's symbol plus 0.25 for each node in the
        /// run. Gold also adds 60 for each counted wild. With a bet of 100 and a run of 4, blue
        /// pays 100*(1+1)=200, and gold with 2 wilds pays 100*(8+1)+120=1020. The caller invokes it
        /// only when the run has three or more nodes, so values.First() always has an element.
        /// </summary>
        private int WinSummator(int wildCounter, List<Node> values)
        {
            double tempPlus = lengthOfPath * 0.25;

            int currentWinValue = 0;

            switch (values.First().Value)
            {
                case "g2_green":
                    currentWinValue = (int)(AppSettings.SecondGameBet * (0.75 + tempPlus));
                    break;
                case "g2_blue":
                    currentWinValue = (int)(AppSettings.SecondGameBet * (1 + tempPlus));
                    break;
                case "g2_gb":
                    currentWinValue = (int)(AppSettings.SecondGameBet * (2 + tempPlus));
                    break;
                case "g2_gg":
                    currentWinValue = (int)(AppSettings.SecondGameBet * (2.5 + tempPlus));
                    break;
                case "g2_purple":
                    currentWinValue = (int)(AppSettings.SecondGameBet * (3.5 + tempPlus));
                    break;
                case "g2_red":
                    currentWinValue = (int)(AppSettings.SecondGameBet * (4 + tempPlus));
                    break;
                case "g2_yellow":
                    currentWinValue = (int)(AppSettings.SecondGameBet * (5 + tempPlus));
                    break;
                case "g2_pyramid":
                    currentWinValue = (int)(AppSettings.SecondGameBet * (6 + tempPlus));
                    break;
                case "g2_gold":
                    currentWinValue = (int)(AppSettings.SecondGameBet * (8 + tempPlus)) + (60 * wildCounter);
                    break;
                default:
                    throw new Exception("Uknown symbol");
            }

            return currentWinValue;
        }

        /// <summary>
        /// Scores the current window, highlights the cells that count, fades them out again, and
        /// then hands the payout to RunWinAnimation. Wins start at a run length of 3.
        /// </summary>
        private async Task CountWin()
        {
            int winValue = 0;
            string[,] mappedWindow = GetMappedValues();
            List<Image> animated = new();
            List<Task> animations = new();
            List<Node> values = FindLongestSequence(mappedWindow);
            int wildSymbolCountInSequence = 0;

            if (lengthOfPath > 2)
            {
                // Finding gold (wild) symbols
                for (int row = 0; row < 4; row++)
                {
                    for (int col = 0; col < 6; col++)
                    {
                        if (mappedWindow[row, col] == "g2_gold")
                        {
                            wildSymbolCountInSequence++;
                            images[row, col].Aspect = Aspect.AspectFit;
                            animations.Add(images[row, col].Animate(showWinBackground));
                            animated.Add(images[row, col]);
                        }
                    }
                }

                // Finding winning sequence for all
                foreach (Node value in values)
                {
                    // Each cell of the run gets its source replaced by the border image and is
                    // faded in.
                    images[value.Row, value.Col].Source = ImageSource.FromFile("game2_slot_border");
                    images[value.Row, value.Col].Aspect = Aspect.AspectFit;
                    animations.Add(images[value.Row, value.Col].Animate(showWinBackground));
                    animated.Add(images[value.Row, value.Col]);
                }

                // Find win value
                winValue = WinSummator(wildSymbolCountInSequence, values);

                isWin = true;
            }
            else
            {
                isWin = false;
            }

            await Task.WhenAll(animations);
            // Keeps the highlights on screen for 1 s in turbo mode and 2 s otherwise before hiding
            // them.
            await Task.Delay(IsTurboOn ? 1000 : 2000);

            //HideWindow
            animations.Clear();
            if (animated.Count != 0)
            {
                foreach (Image img in animated)
                {
                    animations.Add(img.Animate(hideWinBackground));
                }

                await Task.WhenAll(animations);
            }

            // Win animation logic
            await RunWinAnimation(winValue);
        }

        /// <summary>
        /// Pays out a win and then saves Total as the stored score. Without turbo it goes through
        /// the bonus popup; with turbo it adds the amount in steps of 10. Because the loop runs
        /// value/10 times, a value of 175 adds 170.
        /// </summary>
        private async Task RunWinAnimation(int value)
        {
            if (isWin)
            {
                if (!IsTurboOn)
                {
                    await ShowBonusGame(value);
                }
                else
                {
                    for (int i = 0; i < value / 10; i++)
                    {
                        await Task.Delay(5);
                        Total += 10;
                        Win += 10;
                    }
                }
            }
            else
            {
                await Task.Delay(200);
            }

            AppSettings.Score = Total;
        }

        /// <summary>
        /// Takes the first four Image children of each grid in child order as rows 0 to 3, with the
        /// grid's position in SlotCells as the column. It needs at least four images per grid and
        /// no more than six grids.
        /// </summary>
        public void MapImages()
        {
            int counter = 0;

            foreach (Grid grid in SlotCells)
            {
                IView[] views = grid.Children.Where(x => x.GetType() == typeof(Image)).ToArray();

                images[0, counter] = views[0] as Image;
                images[1, counter] = views[1] as Image;
                images[2, counter] = views[2] as Image;
                images[3, counter] = views[3] as Image;

                counter++;
            }
        }

        /// <summary>
        /// Shows the bet popup without waiting for it; the popup itself is expected to handle any
        /// change to the bet.
        /// </summary>
        private async void OnBetClickedCommand()
        {
            ChangeBetPopup popup = ServicesHelper.GetService<ChangeBetPopup>();
            Application.Current.MainPage.ShowPopup(popup);
        }

        /// <summary>
        /// Links each cell to equal-valued cells in six directions, then runs a DFS from every cell
        /// to find the longest simple path of one symbol. Ties keep the first path found in
        /// row-major order because the comparison is strict. The length is stored in lengthOfPath
        /// and the path is returned.
        /// </summary>
        private List<Node> FindLongestSequence(string[,] array)
        {
            int rows = 4;
            int columns = 6;
            Node[,] nodes = new Node[rows, columns];

            // Create nodes for each cell in the array
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    nodes[i, j] = new Node(array[i, j], i, j);
                }
            }

            // Define directions for moving to neighboring cells, diagonals included
            int[] dx = { 0, 1, 1, -1, 1, -1 };
            // The six offsets are right, down, down-right, up-right, down-left and up. Since links
            // are added both ways, a neighbour list can hold the same node twice.
            int[] dy = { 1, 0, 1, 1, -1, 0 };

            // Build the graph by connecting neighboring cells
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    for (int k = 0; k < 6; k++)
                    {
                        int newX = i + dx[k];
                        int newY = j + dy[k];

                        if (newX >= 0 && newX < rows && newY >= 0 && newY < columns && nodes[i, j].Value == nodes[newX, newY].Value)
                        {
                            nodes[i, j].Neighbors.Add(nodes[newX, newY]);
                            nodes[newX, newY].Neighbors.Add(nodes[i, j]);
                        }
                    }
                }
            }

            // Find the longest path
            int longestPathLength = 0;
            List<Node> longestPath = new List<Node>();

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    List<Node> currentPath = new List<Node>();
                    int currentLength = DFS(nodes[i, j], 1, currentPath);

                    if (currentLength > longestPathLength)
                    {
                        longestPathLength = currentLength;
                        longestPath = new List<Node>(currentPath);
                    }
                }
            }

            lengthOfPath = longestPathLength;

            return longestPath;
        }

        /// <summary>
        /// Backtracking search that returns the node count of the longest unvisited path starting
        /// at node and leaves that path in currentPath. Visited is cleared on return so other
        /// branches and start cells can pass through the node again.
        /// </summary>
        private int DFS(Node node, int currentLength, List<Node> currentPath)
        {
            node.Visited = true;
            currentPath.Add(node);

            int maxLength = currentLength;

            foreach (Node neighbor in node.Neighbors)
            {
                if (!neighbor.Visited)
                {
                    // Each branch works on a copy, so currentPath stays as the shared prefix for
                    // the sibling branches that follow.
                    List<Node> updatedPath = new List<Node>(currentPath);
                    int length = DFS(neighbor, currentLength + 1, updatedPath);

                    if (length > maxLength)
                    {
                        maxLength = length;
                        currentPath.Clear();
                        currentPath.AddRange(updatedPath);
                    }
                }
            }

            node.Visited = false;
            return maxLength;
        }

        /// <summary>
        /// Shows the bonus popup and applies its numeric result. A result of 0 lowers Win by the
        /// bet in steps of 10, leaving Total unchanged. Any other result adds value times the
        /// result to both Win and Total; for example, value 200 with result 2 adds 400 in 40 steps.
        /// Each step's delay starts at 50 ms and drops by 1 down to 10. Any exception, including
        /// from the int cast of the result, is caught and ignored, so the spin sequence continues.
        /// </summary>
        private async Task ShowBonusGame(int value)
        {
            try
            {
                IsPopupVisible = true;
                object result = await _popupService.ShowPopupAsync<BonusGamePopupViewModel>();
                IsPopupVisible = false;
                int delay = 50;
                if ((int)result == 0)
                {
                    for (int i = 0; i < AppSettings.SecondGameBet / 10; i++)
                    {
                        Win -= 10;
                        await Task.Delay(delay);
                        if (delay > 10)
                        {
                            delay--;
                        }
                    }
                } // lose
                else
                {
                    for (int i = 0; i < value * (int)result / 10; i++)
                    {
                        Win += 10;
                        Total += 10;
                        await Task.Delay(delay);
                        if (delay > 10)
                        {
                            delay--;
                        }
                    }
                } // win
            }
            catch (Exception)
            {
            }
        }
	}
}
