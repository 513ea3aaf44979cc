/*
 * Builds the log configuration. It reads a Path value from the named configuration section, then
 * completes it into a full file path with a default folder under the common application data
 * folder and a default GUID-named file. Errors in either step are swallowed, and Level is never
 * set, so it stays 0.
 */
using System;
using System.Linq;

namespace QuavoZa.Communication.Logging
{
    /// <summary>
    /// Reads the log path from a NameValueCollection config section, defaulting to
    /// "quavoZaLogger".
    /// </summary>
    public class QuavoZaLogConfigProvider : IQuavoZaLogConfigProvider
    {
        public string SectionName { get; set; }

        public QuavoZaLogConfigProvider(string sectionName)
        {
            SectionName = sectionName;
        }
        public QuavoZaLogConfigProvider() : this("quavoZaLogger") { }

        public QuavoZaLogConfig GetConfig()
        {
            var ret = new QuavoZaLogConfig();
            try
            {
                // A missing section, or one that is not a NameValueCollection, leaves Path null,
                // which the next step treats as an empty path.
                var xx = System.Configuration.ConfigurationManager.GetSection(SectionName) as System.Collections.Specialized.NameValueCollection;
                if (xx != null)
                {
                    ret.Path = xx["Path"];
                }
            }
            catch { }
           
            try
            {
                var folder = "";
                var fileName = "";
                // With no Path, folder and file are both empty and become
                // "{appData}\QuavoZa\Version8\" and "{guid}.log". A value ending in a backslash,
                // such as "D:\logs\", keeps that folder and gets the GUID file name.
                var rawFolder = ret.Path ?? "";
                if (rawFolder.EndsWith("\\"))
                {
                    folder = rawFolder;
                    fileName = "";
                }
                else if (rawFolder.Contains("\\"))
                {
                    // Splits at the first backslash only and keeps it on the folder. Example:
                    // "C:\logs\app.log" gives folder "C:\" and file "logs\app.log", which Combine
                    // rejoins as "C:\logs\app.log".
                    var parts = rawFolder.Split("\\".ToCharArray(), 2);
                    folder = parts[0] + "\\";
                    fileName = parts[1];
                }
                else
                {
                    folder = "";
                    fileName = rawFolder;
                }
                if (string.IsNullOrEmpty(folder))
                {
                    folder = @"{appData}\QuavoZa\Version8\";
                }
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = @"{guid}.log";
                }

                // A new GUID is made on every call, so each GetConfig call that uses the default
                // file name returns a different file. If this step throws, Path keeps the raw
                // configured value.
                ret.Path = System.IO.Path.Combine(folder, fileName).Replace("{appData}", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) ?? "")
                    .Replace("{guid}", $"{Guid.NewGuid()}");
            }
            catch { }
            return ret;
        }
    }
}
