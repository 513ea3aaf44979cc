/*
 * Bundles the services and values an entry point needs. These are user access and user
 * information; folder, file and user services; the binary link and URI for the connection, with
 * its encryption key and authentication token providers; a translator provider; a system status
 * service; and the client file distribution. The constructor stores each argument in a property
 * with a private setter, so the set cannot change once built. No argument is checked, so a null
 * argument becomes a null property.
 */
namespace QuavoZa.Startup.Bumblebee.Client {
    using System;
    using QuavoZa.Communication.Bumblebee.Network;
    using QuavoZa.Communication.Bumblebee.ServiceRelay;
    using QuavoZa.Communication.Bumblebee.Wide;
    using QuavoZa.Communication.Translator;
    using QuavoZa.Startup.Bumblebee.Disk;

    public class EntryPointParameters : IEntryPointParameters {
        /// <summary>
        /// Arguments are matched by position, and wideUri comes between wideLink and
        /// wideLinkEncryption in the list. Callers must follow this order rather than the order of
        /// the properties.
        /// </summary>
        public EntryPointParameters(
            UserAccess userAccess,
            IFolderService folderService, 
            IWideFileService fileService, 
            IWideUserService userService,
            IOpenWideUserService openUserService,
            ILaunchingValues launchingValues,
            UserInfo userInformation, 
            IBinaryLink wideLink,
            Uri wideUri,
            IEncryptionKeyProvider wideLinkEncryption, 
            IAuthenticationTokenProvider wideAuthenticationTokenProvider, 
            ITranslatorProvider translatorProvider,
            IOpenWideSystemStatusService openWideSystemStatusService,
            ClientFileDistribution clientFileDistribution) {
            this.UserAccess = userAccess;
            this.FolderService = folderService;
            this.FileService = fileService;
            this.UserService = userService;
            this.OpenUserService = openUserService;
            this.LaunchingValues = launchingValues;
            this.UserInformation = userInformation;
            this.WideLink = wideLink;
            this.WideLinkEncryption = wideLinkEncryption;
            this.WideAuthenticationTokenProvider = wideAuthenticationTokenProvider;
            this.TranslatorProvider = translatorProvider;
            this.OpenWideSystemStatusService = openWideSystemStatusService;
            this.ClientFileDistribution = clientFileDistribution;
            this.WideUri = wideUri;
        }

        public UserAccess UserAccess { get; private set; }

        public IFolderService FolderService { get; private set; }

        public IWideFileService FileService { get; private set; }

        public IWideUserService UserService { get; private set; }

        public IOpenWideUserService OpenUserService { get; private set; }

        public ILaunchingValues LaunchingValues { get; private set; }

        public UserInfo UserInformation { get; private set; }

        public IBinaryLink WideLink { get; private set; }

        public Uri WideUri { get; private set; }

        public IEncryptionKeyProvider WideLinkEncryption { get; private set; }

        public IAuthenticationTokenProvider WideAuthenticationTokenProvider { get; private set; }

        public ITranslatorProvider TranslatorProvider { get; private set; }

        public IOpenWideSystemStatusService OpenWideSystemStatusService { get; private set; }

        public ClientFileDistribution ClientFileDistribution { get; private set; }
    }
}
