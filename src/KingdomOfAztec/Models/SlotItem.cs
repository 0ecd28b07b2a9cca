/*
 * Holds three image strings that make up one slot item.
 */
namespace KingdomOfAztec.Models
{
    public class SlotItem
    {
        public string FirstImage { get; set; }
        public string SecondImage { get; set; }
        public string ThirdImage { get; set; }
    }
}
