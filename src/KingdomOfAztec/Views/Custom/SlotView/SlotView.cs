/*
 * A reel of VisibleCount stacked images showing a window of ImageSources: row r holds the entry at
 * _top minus r, wrapped round the list. Spin moves _top one entry per timed step and redraws after
 * each step. It adds just enough steps for the reel to end where StopIndex asks. Setting
 * ImageSources or VisibleCount redraws at once, while StopIndex, Duration and Direction count only
 * when a spin starts, and Drag at each step.
 */
namespace KingdomOfAztec.Views.Custom.SlotView;

public class SlotView : VerticalStackLayout
{
    private const int StepTime = 20;
    private const int SlowSteps = 10;

    public static readonly BindableProperty ImageSourcesProperty =
        BindableProperty.Create(
            nameof(ImageSources),
            typeof(List<string>),
            typeof(SlotView),
            propertyChanged: (bindable, oldValue, newValue) => ((SlotView)bindable).ShowWindow());

    public static readonly BindableProperty StopIndexProperty =
        BindableProperty.Create(
            nameof(StopIndex),
            typeof(int),
            typeof(SlotView));

    public static readonly BindableProperty VisibleCountProperty =
        BindableProperty.Create(
            nameof(VisibleCount),
            typeof(int),
            typeof(SlotView),
            propertyChanged: (bindable, oldValue, newValue) => ((SlotView)bindable).ShowWindow());

    public static readonly BindableProperty DurationProperty =
        BindableProperty.Create(
            nameof(Duration),
            typeof(int),
            typeof(SlotView),
            500);

    public static readonly BindableProperty DragProperty =
        BindableProperty.Create(
            nameof(Drag),
            typeof(double),
            typeof(SlotView));

    public static readonly BindableProperty DirectionProperty =
        BindableProperty.Create(
            nameof(Direction),
            typeof(SlotDirection),
            typeof(SlotView),
            SlotDirection.Down);

    // Index in ImageSources of the image in the top row.
    private int _top;

    // Counts the spins started, so that a spin stops when a newer one starts.
    private int _spins;

    public List<string> ImageSources
    {
        get => (List<string>)GetValue(ImageSourcesProperty);
        set => SetValue(ImageSourcesProperty, value);
    }

    public int StopIndex
    {
        get => (int)GetValue(StopIndexProperty);
        set => SetValue(StopIndexProperty, value);
    }

    public int VisibleCount
    {
        get => (int)GetValue(VisibleCountProperty);
        set => SetValue(VisibleCountProperty, value);
    }

    public int Duration
    {
        get => (int)GetValue(DurationProperty);
        set => SetValue(DurationProperty, value);
    }

    public double Drag
    {
        get => (double)GetValue(DragProperty);
        set => SetValue(DragProperty, value);
    }

    public SlotDirection Direction
    {
        get => (SlotDirection)GetValue(DirectionProperty);
        set => SetValue(DirectionProperty, value);
    }

    // Sets the reel running and returns while it runs: at full speed for Duration ms, then slowing by Drag
    // until it rests with ImageSources[StopIndex + 1] in the top row and ImageSources[StopIndex] below it.
    public Task StartAnimation()
    {
        _ = Spin();
        return Task.CompletedTask;
    }

    private async Task Spin()
    {
        int spin = ++_spins;
        int step = Direction is SlotDirection.Down or SlotDirection.Right ? 1 : -1;
        int fastSteps = Duration / StepTime;
        // These are the steps still needed after the fast and slow ones, so that the reel ends
        // with StopIndex + 1 on top, and Wrap keeps the count from 0 to Count - 1. With 24 images,
        // _top 0, StopIndex 5, step 1 and Duration 500, fastSteps is 25, distance is Wrap(6 - 0 -
        // 35) = 19 and steps is 54, and 54 wraps to 6.
        int distance = Wrap((StopIndex + 1 - _top - step * (fastSteps + SlowSteps)) * step);
        int steps = fastSteps + SlowSteps + distance;

        for (int i = 0; i < steps; i++)
        {
            // The exponent is 0 up to step steps - 10, then rises by one each step, to 9 on the
            // last step. With Drag 0.2 the last wait is 20 × 1.2^9 ≈ 103 ms, truncated to int.
            await Task.Delay((int)(StepTime * Math.Pow(1 + Drag, Math.Max(0, i - (steps - SlowSteps)))));
            if (spin != _spins)
                return;
            _top = Wrap(_top + step);
            ShowWindow();
        }
    }

    /// <summary>
    /// Maps any index, negative ones too, into 0 to Count - 1: -29 with 24 images gives 19.
    /// ImageSources must not be empty here.
    /// </summary>
    private int Wrap(int index) => (index % ImageSources.Count + ImageSources.Count) % ImageSources.Count;

    private void ShowWindow()
    {
        if (ImageSources == null || ImageSources.Count == 0)
            return;

        // Adds images until there are VisibleCount; extra children left from a larger count are
        // kept and not redrawn.
        while (Children.Count < VisibleCount)
            Children.Add(new Image { Aspect = Aspect.AspectFit });

        for (int row = 0; row < VisibleCount; row++)
            ((Image)Children[row]).Source = ImageSources[Wrap(_top - row)];
    }
}
