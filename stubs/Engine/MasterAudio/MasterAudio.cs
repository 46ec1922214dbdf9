// Stand-in for the DarkTonic.MasterAudio audio plug-in: there is no sound device, so it plays nothing.
namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static void PlaySoundAndForget(string sType)
        {
        }
    }
}
