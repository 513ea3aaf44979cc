/*
 * Supplies launcher metadata whose feed URL comes from the LauncherLoginPageUrl app setting, or a
 * built-in fallback when it is missing. All arguments are ignored and success is always reported.
 */
using System.Web.Configuration;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class DefaultLauncherMetaDataProvider : ILauncherMetaDataProvider
    {
        public TryResult<LauncherMetaData> GetInitialLauncherData(LanguageEnum language, int cultureId, string computerName, string windowsUser, string windowsDomain)
        {
            return new TryResult<LauncherMetaData>(new LauncherMetaData()
            {
                FeedUrl = WebConfigurationManager.AppSettings["LauncherLoginPageUrl"] ?? "https://launcher.example/sv/launcher/"
            }, true);
        }
    }
}
