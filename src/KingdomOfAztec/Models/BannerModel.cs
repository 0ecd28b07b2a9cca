/*
 * Banner data read from JSON, where "navLink" maps to Action and "thmbParam" to Source;
 * BannerSource is filled in after download.
 */
using System.Text.Json.Serialization;

namespace KingdomOfAztec.Models
{
    public class BannerModel
    {
        [JsonPropertyName("navLink")]
        public string Action { get; set; }
        [JsonPropertyName("thmbParam")]
        public string Source { get; set; }
        [JsonIgnore]
        public ImageSource BannerSource { get; set; }
    }
}
