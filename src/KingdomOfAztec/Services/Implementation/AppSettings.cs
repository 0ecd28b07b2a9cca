/*
 * In-memory game settings: volume and vibration levels, the score and the second-game bet.
 */
using KingdomOfAztec.Services.Interfaces;

namespace KingdomOfAztec.Services.Implementation
{
    public class AppSettings : IAppSettings
    {
        /// <summary>
        /// Static, so every AppSettings instance shares these values. Each run starts at 40, 40,
        /// 8000 and 100.
        /// </summary>
        private static int _volumePower = 40;
        private static int _vibrationPower = 40;
        private static long _score = 8000;
        private static long _secondGameBet = 100;

        public int VolumePower
        {
            get => _volumePower;
            set => _volumePower = value;
        }

        public int VibrationPower
        {
            get => _vibrationPower;
            set => _vibrationPower = value;
        }

        public long Score
        {
            get => _score;
            set => _score = value;
        }

        public long SecondGameBet
        {
            get => _secondGameBet;
            set => _secondGameBet = value;
        }
    }
}
