/*
 * Plays the bundled "ambient.mp3" in a loop at half volume as background audio.
 */
using KingdomOfAztec.Services.Interfaces;
using Plugin.Maui.Audio;

namespace KingdomOfAztec.Services.Implementation
{
    public class AudioController : IAudioController
    {
        private IAudioPlayer _player;

        public IAudioPlayer Player { get => _player; set => _player = value; }

        /// <summary>
        /// This method is async void, so callers cannot await it. Player stays null until the file
        /// has been opened.
        /// </summary>
        public async void Init()
        {
            var track = AudioManager.Current.CreatePlayer(await FileSystem.OpenAppPackageFileAsync("ambient.mp3"));

            Player = track;

            Player.Loop = true;

            Player.Volume = 0.5;

            Player.Play();
        }
    }
}
