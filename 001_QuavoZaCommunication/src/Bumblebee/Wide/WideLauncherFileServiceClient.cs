using QuavoZa.Communication.Bumblebee.Network;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using Microsoft.Win32;
using System;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    /// <summary>
    /// Gets launcher setup information and setup file bytes from a remote service through an open
    /// relay. It also reads a machine-wide registry setting that decides whether the launcher may
    /// update itself. Calls go through RelayHelper.TryGetSendData with the stored link, endpoint,
    /// client id and a 30-second timeout, and no key or token provider is used.
    /// </summary>
    public class LauncherFileServiceClient : ILauncherFileService
    {
        private IBinaryLink _link;
        private Uri _uri;
        private Guid _clientId;
        private static readonly TimeSpan CALL_TIMEOUT = TimeSpan.FromSeconds(30);
        public LauncherFileServiceClient(IBinaryLink link, Uri uri, Guid clientId)
        {
            this._uri = uri;
            remoteService = new OpenServiceRelay<ILauncherFileService>(OPEN_SERVICE_ID);
            this._link = link;
            this._clientId = clientId;
        }

        private byte[] getSendData(byte[] buffer)
        {
            return RelayHelper.TryGetSendData(_link, _uri, CALL_TIMEOUT, _clientId, buffer, true);
        }

        OpenServiceRelay<ILauncherFileService> remoteService;
        public const int OPEN_SERVICE_ID = 1254;

        public LauncherSetupInfo GetLauncherSetupInfo()
        {
            return remoteService.CallService(x => x.GetLauncherSetupInfo(), x => getSendData(x));
        }

        public byte[] GetSetupFileData(int version)
        {
            // The requested version is forwarded unchanged, and the reply is the raw setup file
            // bytes.
            return remoteService.CallService(x => x.GetSetupFileData(version), x => getSendData(x));
        }

        /// <summary>
        /// Reads HKLM\SOFTWARE\QuavoZa "AutoUpdates". Updates are disabled only when the trimmed
        /// value is "0" or "false" in any case. A missing key or value, or any other text, allows
        /// updates.
        /// </summary>
        public static bool AllowLauncherAutoUpdate
        {
            get
            {
                // OpenSubKey returns null for a missing key, and both ?. and using accept a null
                // reference. So a missing SOFTWARE or QuavoZa key falls through to return true.
                using (RegistryKey software = Registry.LocalMachine.OpenSubKey("SOFTWARE"))
                using (RegistryKey rk = software?.OpenSubKey("QuavoZa"))
                {
                    if (rk != null)
                    {
                        // For example, a value of " FALSE " trims to "FALSE", matches
                        // bool.FalseString ignoring case, and disables updates. The empty default
                        // for a missing value passes both checks.
                        string allow = rk.GetValue("AutoUpdates", "").ToString().Trim();
                        return (!allow.Equals("0") && !allow.Equals(bool.FalseString, StringComparison.OrdinalIgnoreCase));
                    }
                }
                return true;
            }
        }
    }

    /// <summary>
    /// Holds the two version numbers that GetLauncherSetupInfo returns.
    /// </summary>
    public class LauncherSetupInfo
    {
        public int MandatoryVersion { get; set; }
        public int OptionalVersion { get; set; }
    }
}
