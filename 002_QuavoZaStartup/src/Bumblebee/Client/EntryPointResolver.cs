/*
 * Finds an entrypoint.json definition through the folder service, reads an assembly name and a
 * type name from it, loads that assembly and creates the named type as the entry point. It then
 * passes the injected services to BeginInit, waits while IsBusyInitiating is true and checks
 * InitSuccess. Callers therefore get back only an entry point that finished initialising without
 * failures. Each missing or failing step raises an Exception.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using QuavoZa.Startup.Bumblebee.Disk;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using QuavoZa.Communication.Translator;
using QuavoZa.Communication.Bumblebee;
using System.IO;

namespace QuavoZa.Startup.Bumblebee.Client
{
	public static class EntryPointResolver
	{
		public const string ENTRYPOINT_DEFINITON_FILE = "entrypoint.json";
		public static IEntryPoint GetEntryPoint(IStartupParameters parameters,
			UserInfo userInfo, UserAccess userSystem, IOwnerProcess ownerProcess, IFolderService folderService,
			IWideFileService fileService, IOpenWideUserService openUserService, IWideUserService userService,
			IBinaryLink wideSocket, IEncryptionKeyProvider wideEncryption, IAuthenticationTokenProvider wideAuthenticationTokenProvider, ITranslatorProvider translatorProvider, IOpenWideSystemStatusService openWideSystemStatusService, ClientFileDistribution clientFileDistribution)
		{
			// The search uses the user's system key and text, and only the first definition found
			// is read.
			var folders = BinaryFileService.Search(folderService, userSystem.System.Key, userSystem.System.Text, ENTRYPOINT_DEFINITON_FILE);

			IEntryPoint entryPoint;
			if (folders.Any())
			{
				ownerProcess.InitProgressFeedback.FeedbackProgress("\"entrypoint.json\" found");

				EntryPointDefinition entryPointObj = JsonConvert.DeserializeObject<EntryPointDefinition>(File.ReadAllText(folders.First()));

				// The named assembly is found the same way, and if it is absent, startup stops
				// with an exception.
				var files = BinaryFileService.Search(folderService, userSystem.System.Key, userSystem.System.Text, entryPointObj.EntryPointAssemblyName);
				if (!files.Any())
					throw new Exception("Entry point file {" + entryPointObj.EntryPointAssemblyName + "} could not be found");

				ownerProcess.InitProgressFeedback.FeedbackProgress("Entry point assembly found (" + entryPointObj.EntryPointAssemblyName + ")");


				Assembly assembly = Assembly.LoadFrom(files.First());

				// Passing true makes GetType throw when the type name cannot be found.
				Type type = assembly.GetType(entryPointObj.EntryPointTypeName, true);

				ownerProcess.InitProgressFeedback.FeedbackProgress("Instantiate entry point...");
				// The type needs a public parameterless constructor, and the cast fails unless the
				// type implements IEntryPoint.
				entryPoint = (IEntryPoint)type.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
			}
			else
			{
				throw new Exception("Cannot find any entrypoint (entrypoint.json)");
			}

			entryPoint.BeginInit(ownerProcess, new EntryPointParameters(userSystem, folderService, fileService, userService, openUserService, parameters, userInfo, wideSocket, WideServiceHelper.GetServicePageUri(parameters.WideUrl), wideEncryption, wideAuthenticationTokenProvider, translatorProvider, openWideSystemStatusService, clientFileDistribution));
			// Blocks this thread, polling about once per millisecond, until initialisation ends.
			while (entryPoint.IsBusyInitiating())
				Thread.Sleep(1);

			// The failure messages are joined, one per line, into a single exception message.
			if (!entryPoint.InitSuccess(out var failMessages))
			{
				throw new Exception(string.Join(Environment.NewLine, failMessages.ToArray()));
			}
			return entryPoint;
		}
	}
}
