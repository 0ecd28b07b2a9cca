/*
 * Exposes the background audio player and the call that starts it.
 */
using Plugin.Maui.Audio;

namespace KingdomOfAztec.Services.Interfaces
{
    public interface IAudioController
    {
        IAudioPlayer Player { get; set; }
        void Init();
    }
}
