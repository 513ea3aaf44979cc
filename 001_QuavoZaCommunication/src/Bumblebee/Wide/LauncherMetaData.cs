/*
 * Launcher settings: the feed URL plus optional fixed credentials for a local emulator.
 */
namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class LauncherMetaData
    {
        public string FeedUrl { get; set; }

        public string FixedPasswordForLocalEmulator { get; set; }
        public string FixedUsernameForLocalEmulator { get; set; }
    }
}
