/*
 * Fetches banner data and keeps the most recent result.
 */
using KingdomOfAztec.Models;

namespace KingdomOfAztec.Services.Interfaces
{
    public interface IBannerCaller
    {
        Task<BannerModel> CallForBannerData();
        BannerModel LastCalledBannerData { get; set; }
    }
}
