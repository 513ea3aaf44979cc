/*
 * Works out where the wide service lives and derives key material for system-authenticated links.
 * The base URL comes from a machine-wide registry value that is read once and cached under a lock,
 * with a public default as fallback. GetServicePageUri then appends the service page name to that
 * base or to a given root. System keys are recognized by a fixed prefix on their identifier, and
 * the matching encryption key is derived from the authentication key. IsDefaultWideAvailable
 * fetches the default page and compares its whole body.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Net;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public static class WideServiceHelper
    {
        public const string WIDE_SERVICE_PAGE = "bumblebeeservice.aspx";
        private const string PUBLIC_WIDE_URL = "https://wide.example/wide/";
        public const string SYSTEM_ID_ENCRYPTION_KEY_PREFIX = "SYSTEMKEY#";

        /// <summary>
        /// A root without a trailing slash gains one before the page name; the EndsWith checks are
        /// case-sensitive, so a differently cased page name gets appended a second time.
        /// </summary>
        public static Uri GetServicePageUri(string rootUrl)
        {
            // no url given: return default url
            if (string.IsNullOrWhiteSpace(rootUrl))
                return new Uri(DEFAULT_WIDE_URL + WIDE_SERVICE_PAGE);

            // if the url ends with the service page: use it as is
            if (rootUrl.EndsWith(WIDE_SERVICE_PAGE))
                return new Uri(rootUrl);

            // otherwise: append a "/" and the service page
            if (!rootUrl.EndsWith("/"))
                rootUrl += "/";
            return new Uri(rootUrl + WIDE_SERVICE_PAGE);
        }

        public static string DEFAULT_WIDE_URL
        {
            get
            {
                // The lock makes the first reader fill the cache while any concurrent readers
                // wait, instead of each one reading the registry.
                lock(lockWideUrl)
                {
                    if(wideUrl == null)
                    {
                        object wideUrlKey = null;
                        try
                        {
                            // The view is chosen by operating system bitness, so a 32-bit process
                            // on a 64-bit machine still reads the 64-bit hive.
                            using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
                            {
                                using (var regKey = root.OpenSubKey("SOFTWARE\\QuavoZa"))
                                if (regKey != null)
                                    wideUrlKey = regKey.GetValue("wideUrl");
                            }
                        }
                        catch { }

                        // Reaching here with wideUrlKey null covers a missing key, a missing value
                        // and any registry error swallowed above.
                        if(wideUrlKey != null)
                            wideUrl = wideUrlKey.ToString();

                        // A blank value or one starting with "//" is replaced by the public
                        // default, so the cache is never left null and the registry is not read
                        // again.
                        if (string.IsNullOrWhiteSpace(wideUrl) || wideUrl.StartsWith("//"))
                            wideUrl = PUBLIC_WIDE_URL;
                    }
                }
                return wideUrl;
            }
        }

        private static string wideUrl = null;
        private static object lockWideUrl = new object();

        public static bool IsSystemAuthenticationKey(string keyId, out string systemId)
        {
            // For example, "SYSTEMKEY#abc" yields systemId "abc" and true; a null keyId throws
            // NullReferenceException.
            if (keyId.StartsWith(SYSTEM_ID_ENCRYPTION_KEY_PREFIX))
            {
                systemId = keyId.Substring(SYSTEM_ID_ENCRYPTION_KEY_PREFIX.Length);
                return true;
            }
            systemId = null;
            return false;
        }

        public static Guid GetEncryptioneyFromAuthentication(string authenticationKey)
        {
            return Encryption.KeyFromPhrase(authenticationKey + "some salt");
        }

        /// <summary>
        /// The prefixed identifier produced here is what IsSystemAuthenticationKey strips back to
        /// systemId, and the key comes from the authentication key plus a fixed suffix.
        /// </summary>
        public static void GetSystemAuthenticationEncryption(string systemId, string authenticationKey, out string keyId, out Guid encryptionKey)
        {
            keyId = SYSTEM_ID_ENCRYPTION_KEY_PREFIX + systemId;
            encryptionKey = GetEncryptioneyFromAuthentication(authenticationKey);
        }

        public static bool IsDefaultWideAvailable()
        {
            try
            {
                using (var client = new WebClient())
                {
                    // DEFAULT_WIDE_URL is used as the root, so the page name is appended to the
                    // registry or public base.
                    var res = client.DownloadString(GetServicePageUri(DEFAULT_WIDE_URL));
                    // Only an exact match of the whole page, line breaks and indentation included,
                    // counts as available; any network error or differing body ends in false.
                    return res.Equals(
@"<!DOCTYPE html>
<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>QuavoZa Binary Link Service</title>
</head>
<body>
    <font face=""Segoe UI"">
        This page is used by the QuavoZa Binary Link Service, it cannot be called from a browser.
    </font>
</body>
</html>
");
                }
            }
            catch { }
            return false;
        }

    }
}
