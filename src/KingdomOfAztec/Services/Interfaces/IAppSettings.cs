/*
 * Game settings for sound, vibration, score and the second-game bet.
 */
namespace KingdomOfAztec.Services.Interfaces
{
    public interface IAppSettings
    {
        int VolumePower { get; set; }
        int VibrationPower { get; set; }
        long Score { get; set; }
        long SecondGameBet { get; set; }
    }
}
