// Stand-in for the Wide server's service table: which relay answers which service id, each built
// on the library's OpenServiceRelay / SecureServiceRelay around the stand-in's services.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using QuavoZa.Communication.Bumblebee.Language;
using QuavoZa.Communication.Bumblebee.Language.Repository;
using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Communication.Translator;

namespace QuavoZa.WideServer
{
    public static class WideRelays
    {
        public static IRelayService[] Create(string dataFile, string languageFolder)
        {
            // Each language of the data file gets a repository of its phrases, each under the id
            // that the library gives the launcher's text; the launcher falls back to its own texts
            // for the rest.
            Directory.CreateDirectory(languageFolder);
            var data = WideData.Load(dataFile);
            foreach (var language in data.Languages)
            {
                data.Phrases.TryGetValue(language, out var phrases);
                var repository = new LanguageRepository(1, language, phrases?.Select(x => new Phrase(TranslationHelper.GetID(x.Key), x.Value)).ToArray());
                File.WriteAllBytes(Path.Combine(languageFolder, language + ".QuavoZaLanguage"), repository.ToBinary());
            }
            var keys = new WideKeyProvider(dataFile);
            var tokens = new WideTokenContextManager(false);
            return new IRelayService[]
            {
                new SecureServiceRelay<IWideAuthenticationService>(WideAuthenticationServiceClient.SECURE_SERVICE_ID, new WideAuthenticationService(dataFile), keys, new WideTokenContextManager(true)),
                new SecureServiceRelay<IWideUserService>(WideUserServiceClient.SECURE_SERVICE_ID, new WideUserService(dataFile), keys, tokens),
                new SecureServiceRelay<IWideFileService>(WideFileServiceClient.SECURE_SERVICE_ID, new WideFileService(dataFile), keys, tokens),
                new OpenServiceRelay<IOpenWideUserService>(OpenWideUserServiceClient.OPEN_SERVICE_ID, new OpenWideUserService(dataFile)),
                new OpenServiceRelay<IOpenWideSystemStatusService>(OpenWideSystemStatusServiceClient.OPEN_SERVICE_ID, new WideSystemStatusService(dataFile)),
                new OpenServiceRelay<ILauncherFileService>(LauncherFileServiceClient.OPEN_SERVICE_ID, new WideLauncherFileService(dataFile)),
                new OpenServiceRelay<IWideLanguageService>(WideLanguageServiceClient.OPEN_SERVICE_ID, new LanguageFromFolderService(languageFolder)),
                new OpenServiceRelay<ILauncherMetaDataProvider>(LauncherMetaDataProviderClient.OPEN_SERVICE_ID, new DefaultLauncherMetaDataProvider())
            };
        }

        /// <summary>
        /// The relay of the request's service id answers; an exception inside the service becomes
        /// a ServiceException answer with its message.
        /// </summary>
        public static IBinaryLinkResponse Respond(IRelayService[] relays, byte[] request)
        {
            var serviceId = RelayHelper.GetServiceId(request);
            var relay = relays.FirstOrDefault(x => x.ServiceId == serviceId);
            if (relay == null)
            {
                return new BinaryLinkResponse { ResponseType = BinaryLinkResponseType.ServiceUnavailable, ErrorMessage = "No service {" + serviceId + "}" };
            }
            try
            {
                return relay.Respond(request);
            }
            catch (Exception ex)
            {
                var inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                return new BinaryLinkResponse { ResponseType = BinaryLinkResponseType.ServiceException, ErrorMessage = inner.Message };
            }
        }
    }
}
