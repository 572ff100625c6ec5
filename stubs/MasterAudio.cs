// Stand-in for DarkTonic.MasterAudio (the sound plug-in): there is no sound device, so nothing plays;
// the mute flags are kept.
namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
        public static bool MixerMuted;
        public static bool PlaylistsMuted;

        public static void PlaySoundAndForget(string sType) { }
        public static void TriggerPlaylistClip(string clipName) { }
        public static void FadePlaylistToVolume(float targetVolume, float fadeTime) { }
        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime) { }
    }
}
