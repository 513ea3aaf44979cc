using System;

namespace QuavoZa.Communication.Bumblebee.Wide
{
	/// <summary>
	/// Gives setup info and setup file bytes for a given int version.
	/// </summary>
	public interface ILauncherFileService
	{
		LauncherSetupInfo GetLauncherSetupInfo();

        /// <summary>
        /// Returns the file data for current or older version
        /// If a.MSI file is requested a zip'ed file will be returned (.MSI file inside)
        /// </summary>
		byte[] GetSetupFileData(int version);
    }

	public interface ILauncherMetaDataProvider
	{
		/// <summary>
		/// The result comes wrapped in TryResult instead of being returned bare.
		/// </summary>
		TryResult<LauncherMetaData> GetInitialLauncherData(LanguageEnum language, Int32 cultureId, String computerName, String windowsUser, String windowsDomain);
	}
}
