/*
 * Builds and reads "quavoza:" hyperlinks that point at items, and dispatches them. ItemLinks turns
 * an item ID and system key into a link through buildQuavoZaUri. It reads a link back through
 * GetQuavozaHyperlinkType, which checks the case-sensitive prefix and then calls splitQuavoZaUri.
 * HandleQuavoZaUri classifies a link, checks that it targets the current system, and passes the
 * item ID to a callback from the caller. Structural problems raise BadUriException, while bad
 * values raise exceptions from parsing.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace QuavoZa.Startup
{
    public static class URI
    {
        /// <summary>
        /// Its constructor is internal, so code outside this assembly can only catch it.
        /// </summary>
        public class BadUriException : Exception
        {
            internal BadUriException(string msg) : base(msg) { }
        }

        public enum QuavoZaHyperLinkType
        {
            notQuavoZaHyperLink,
            OpenItem
        };

        public const string QUAVOZA_HYPERLINK_PREFIX = "quavoza:";
        /// <summary>
        /// Key that stands for the current system in a link.
        /// </summary>
        public const string CURRENT_SYSTEM_KEY = "ME";
        /// <summary>
        /// Links carry "v2", and a link with any other version is rejected while parsing.
        /// </summary>
        public const int QUAVOZA_HYPERLINK_VERSION = 2;

        /// <summary>
        /// Builds "quavoza:/v2/&lt;systemKey&gt;/&lt;type&gt;/&lt;args&gt;", with the arguments
        /// URL-encoded and joined by '?'. Item 42 in the current system gives
        /// "quavoza:/v2/ME/OpenItem/42". The system key is not encoded, so a '/' in it breaks
        /// parsing.
        /// </summary>
        private static string buildQuavoZaUri(QuavoZaHyperLinkType type, string systemKey, string[] arguments)
        {
            List<string> encodedArgument = new List<string>();
            // A null argument array leaves the last part empty, giving "quavoza:/v2/ME/OpenItem/".
            if (arguments != null)
            {
                foreach (string argument in arguments)
                {
                    encodedArgument.Add(HttpUtility.UrlEncode(argument));
                }
            }

            return QUAVOZA_HYPERLINK_PREFIX
                + "/v" + QUAVOZA_HYPERLINK_VERSION.ToString()
                + "/" + systemKey
                + "/" + type.ToString()
                + "/" + String.Join("?", encodedArgument.ToArray());
        }

        /// <summary>
        /// Reverses buildQuavoZaUri. Needs at least 5 '/'-separated parts and an exact "quavoza:"
        /// and "v2"; anything after the fifth part is ignored. An unknown type name throws from
        /// Enum.Parse, not BadUriException.
        /// </summary>
        private static void splitQuavoZaUri(string selectUri, out QuavoZaHyperLinkType type, out string systemKey, out string[] arguments)
        {
            string[] uriSplit = selectUri.Split("/".ToCharArray());
            if (uriSplit.Length < 5)
                throw new BadUriException("The uri {" + selectUri + "} contains to few sections");
            if (!uriSplit[0].Equals(QUAVOZA_HYPERLINK_PREFIX))
                throw new BadUriException("The uri {" + selectUri + "} does not start with {quavoza:}");
            if (!uriSplit[1].Equals("v" + QUAVOZA_HYPERLINK_VERSION.ToString()))
                throw new BadUriException("The uri {" + selectUri + "} is of wrong version {" + uriSplit[1] + "} while {v" + QUAVOZA_HYPERLINK_VERSION.ToString() + "} was expected.");
            systemKey = uriSplit[2];
            type = (QuavoZaHyperLinkType)Enum.Parse(typeof(QuavoZaHyperLinkType), uriSplit[3]);
            // UrlEncode turns a '?' inside an argument into "%3f", so only the separators split
            // here.
            string[] argumentSplit = uriSplit[4].Split("?".ToCharArray());
            arguments = new string[argumentSplit.Length];
            for (int r = 0; r < argumentSplit.Length; r++)
                arguments[r] = HttpUtility.UrlDecode(argumentSplit[r]);
        }

        /// <summary>
        /// There is no callback here, so an item link throws "No running application", and a
        /// non-link throws too.
        /// </summary>
        public static void HandleQuavoZaUri(string selectTargetUri)
        {
            HandleQuavoZaUri(selectTargetUri, null, null);
        }

        /// <summary>
        /// A non-link throws, an item link for a matching system is opened through the callback
        /// with its parsed ID, and any other type does nothing.
        /// </summary>
        public static void HandleQuavoZaUri(string selectTargetUri, string systemKey, Action<long> openItemFromSystemid)
        {
            var type = GetQuavozaHyperlinkType(selectTargetUri);
            switch (type)
            {
                case QuavoZaHyperLinkType.notQuavoZaHyperLink:
                    throw new Exception("This is not a QuavoZa URI {" + selectTargetUri + "}");
                case QuavoZaHyperLinkType.OpenItem:
                    if (openItemFromSystemid == null)
                        throw new Exception("No running application.");
                    string uriSystemKey;
                    long openItemId = ItemLinks.GetIdFromHyperlink(selectTargetUri, out uriSystemKey);
                    // The link's key must be "ME" or equal systemKey ignoring case; links to other
                    // systems are refused.
                    if (!ItemLinks.IsMatchingSystem(selectTargetUri, systemKey, true))
                        throw new NotImplementedException("No support of accessing other systems.");

                    openItemFromSystemid(openItemId);
                    break;
                default:
                    break;
            }


        }

        /// <summary>
        /// For a non-link both out values are null.
        /// </summary>
        public static QuavoZaHyperLinkType GetQuavozaHyperlinkType(string selectTargetUri, out string systemKey, out string[] arguments)
        {
            // The prefix test is case-sensitive, so "QuavoZa:" counts as not a link and does not
            // throw.
            if (selectTargetUri.StartsWith(QUAVOZA_HYPERLINK_PREFIX))
            {
                QuavoZaHyperLinkType type;
                splitQuavoZaUri(selectTargetUri, out type, out systemKey, out arguments);
                return type;
            }
            else
            {
                systemKey = null;
                arguments = null;
                return QuavoZaHyperLinkType.notQuavoZaHyperLink;
            }
        }

        public static QuavoZaHyperLinkType GetQuavozaHyperlinkType(string selectTargetUri)
        {
            string systemKey;
            string[] arguments;
            return GetQuavozaHyperlinkType(selectTargetUri, out systemKey, out arguments);
        }


        public static class ItemLinks
        {
            public static string GetHyperlinkFromItemId(long selectItemSystemID)
            {
                return GetHyperlinkFromItemId(selectItemSystemID, CURRENT_SYSTEM_KEY);
            }

            public static string GetHyperlinkFromItemId(long selectItemSystemID, string selectSystemKey)
            {
                return buildQuavoZaUri(QuavoZaHyperLinkType.OpenItem, selectSystemKey,
                    new string[] { selectItemSystemID.ToString() });
            }

            /// <summary>
            /// Returns the first argument as a long: "quavoza:/v2/ME/OpenItem/42" gives 42 with
            /// systemKey "ME". A non-item link throws ArgumentException, and a non-numeric ID
            /// throws FormatException from long.Parse.
            /// </summary>
            public static long GetIdFromHyperlink(string selectTargetUri, out string systemKey)
            {
                string[] arguments;
                if (GetQuavozaHyperlinkType(selectTargetUri, out systemKey, out arguments) == QuavoZaHyperLinkType.OpenItem)
                    return long.Parse(arguments[0]);
                throw new ArgumentException("Uri is not a quavoza item hyperlink {" + selectTargetUri + "}");
            }

            /// <summary>
            /// Runs the ID parse only for its systemKey output, so it also requires a valid item
            /// link.
            /// </summary>
            public static string GetSystemFromHyperlink(string uri)
            {
                string systemKey;
                GetIdFromHyperlink(uri, out systemKey);
                return systemKey;
            }

            /// <summary>
            /// True when currentSystem is set and the link uses "ME" (case-sensitive), or when the
            /// link's key equals systemKey ignoring case, so key "ABC" matches systemKey "abc".
            /// </summary>
            public static bool IsMatchingSystem(string uri, string systemKey, bool currentSystem)
            {
                string uriSystemkey = GetSystemFromHyperlink(uri);
                return (currentSystem && uriSystemkey.Equals(URI.CURRENT_SYSTEM_KEY) || systemKey.Equals(uriSystemkey, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
