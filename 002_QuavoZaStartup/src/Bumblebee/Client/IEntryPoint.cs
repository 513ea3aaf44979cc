/*
 * Declares the contract that a dynamically loaded entry point fulfils and the bundle of services
 * it receives. EntryPointResolver calls BeginInit, polls IsBusyInitiating and then reads
 * InitSuccess, so an implementation must support that order. The remaining members are used after
 * initialisation.
 */
using System;
using System.Collections.Generic;
using QuavoZa.Startup.Bumblebee.Testing;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Startup.Bumblebee.Disk;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using QuavoZa.Communication.Translator;

namespace QuavoZa.Startup.Bumblebee.Client
{
	public interface IEntryPoint
	{
		void BeginInit(IOwnerProcess ownerProcess, IEntryPointParameters parameters);
		bool IsBusyInitiating();
		/// <summary>
		/// Returns false and places the reasons in failMessages, which the resolver joins into an
		/// exception.
		/// </summary>
		bool InitSuccess(out IEnumerable<string> failMessages);
		bool ClientExists(string clientId);
		IEnumerable<IClientInfo> GetStartupClients();
		void Start(string clientId, System.Action startCompleteCallback);
		IIntegrationHost LoadServiceHost(string hostId);
		void ActivateRobot(IRobotScheme scheme);
	}

	public interface IEntryPointParameters
	{
		IBinaryLink WideLink { get; }
		/// <summary>
		/// The resolver builds this from the wide URL through WideServiceHelper.GetServicePageUri.
		/// </summary>
		Uri WideUri { get; }

		ILaunchingValues LaunchingValues { get; }
		UserAccess UserAccess { get; }

		IFolderService FolderService { get; }
		IWideFileService FileService { get; }
		IWideUserService UserService { get; }
		IOpenWideUserService OpenUserService { get; }
		IEncryptionKeyProvider WideLinkEncryption { get; }
        IAuthenticationTokenProvider WideAuthenticationTokenProvider { get; }
		ITranslatorProvider TranslatorProvider { get; }
		UserInfo UserInformation { get; }
		IOpenWideSystemStatusService OpenWideSystemStatusService { get; }
		ClientFileDistribution ClientFileDistribution { get; }
    }
}
