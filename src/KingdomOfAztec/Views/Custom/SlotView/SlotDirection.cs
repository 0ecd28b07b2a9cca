/*
 * Names the four directions used by the slot view.
 */
namespace KingdomOfAztec.Views.Custom.SlotView
{
    public enum SlotDirection
    {
        Up,
        Down,
        Left,
        Right
    }
}
