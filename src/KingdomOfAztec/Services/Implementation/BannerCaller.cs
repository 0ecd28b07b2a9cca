/*
 * Fetches banner JSON from the URL in the KINGDOM_BANNER_URL environment variable, or from a
 * fallback. It then downloads the image named by Source and wraps those bytes as BannerSource. A
 * successful result is also stored in LastCalledBannerData. On any failure the method returns null
 * and leaves the stored value unchanged.
 */
using KingdomOfAztec.Models;
using KingdomOfAztec.Services.Interfaces;
using System.Net.Http.Headers;
using System.Text.Json;

namespace KingdomOfAztec.Services.Implementation
{
    public class BannerCaller : IBannerCaller
    {
        private BannerModel _lastCalledBannerData;
        private string _workingLink = Environment.GetEnvironmentVariable("KINGDOM_BANNER_URL") ?? "https://banners.example/offPath";
        public BannerModel LastCalledBannerData { get => _lastCalledBannerData; set => _lastCalledBannerData = value; }

        public async Task<BannerModel> CallForBannerData()
        {
            try
            {
                BannerModel? adData;
                using (HttpClient client = new())
                {
                    // The 10-second timeout covers both the JSON request and the image download.
                    client.Timeout = TimeSpan.FromSeconds(10);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
                    var callResult = await client.GetAsync(_workingLink);

                    var callResultContent = await callResult.Content.ReadAsStringAsync();

                    adData = JsonSerializer.Deserialize<BannerModel>(callResultContent);

                    // The whole image is read into memory so the stream factory can build a fresh
                    // MemoryStream on each load, even after the client is disposed.
                    var bannerData = await client.GetByteArrayAsync(adData.Source);

                    adData.BannerSource = ImageSource.FromStream(() => new MemoryStream(bannerData));
                }

                LastCalledBannerData = adData;

                return adData;
            }
            catch (Exception)
            {
                return default;
            }
        }
    }
}
