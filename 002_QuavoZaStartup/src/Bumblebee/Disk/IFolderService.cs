using QuavoZa.Communication;
using System.Collections.Generic;

namespace QuavoZa.Startup.Bumblebee.Disk
{
	/// <summary>
	/// Resolves the local folders used by the launcher and the clients.
	/// </summary>
	public interface IFolderService
	{
		/// <summary>
		/// Gets virtual controller to the root of the application data folder for all QuavoZa clients on this machine.
		/// </summary>
		string GetQuavoZaRoot();

		/// <summary>
		/// Gets the folder used to temporarily store setup files with modified server and maybe server certificate.
		/// </summary>
		string GetLauncherSetupFolder();

		/// <summary>
		/// Gets the folder used to cache files between launches.
		/// </summary>
		string GetCommonFileCacheFolder();

		/// <summary>
		/// Gets the folder that is related to a specific language.
		/// </summary>
		string GetLanguageCacheFolder();

		/// <summary>
		/// Gets a virtual controller of a specific MaintSystem folder.
		/// </summary>
		/// <param name="systemId">Id of the System</param>
		/// <param name="friendlyName">Friendly name of the system (will be used on folder creation).</param>
		SystemFolders GetSystemFolders(string systemId, string friendlyName);

		/// <summary>
		/// Gets a virtual controller of a specific QuavoZa User folder.
		/// </summary>
		string GetUserFolder();

		/// <summary>
		/// Clear a folder that should contain all System related files (Not user specific)
		/// </summary>
		/// <param name="systemId">Id of the System</param>
		/// <param name="progressFeedback">Interface to report progress text.</param>
		void ClearSystemFolder(string systemId, IProgressFeedback progressFeedback);
		/// <summary>
		/// Clear a folder that should contain all System cached related files (Not user specific).
		/// </summary>
		/// <remarks>Typically binary files.</remarks>
		/// <param name="systemId">Id of the System</param>
		/// <param name="progressFeedback">Interface to report progress text.</param>
		void ClearSystemCacheFolder(string systemId, IProgressFeedback progressFeedback);

		/// <summary>
		/// Gets full file names to transform files to be copied to the setuptool-folder.
		/// </summary>
		IEnumerable<string> GetQuavoZaLauncherSetupTransformFiles();

	}
}
