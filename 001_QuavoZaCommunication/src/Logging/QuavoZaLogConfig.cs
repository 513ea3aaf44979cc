namespace QuavoZa.Communication.Logging
{
    /// <summary>
    /// Full log file path produced by QuavoZaLogConfigProvider.
    /// Levels:
    /// 0       OFF
    /// 1       SEVERE
    /// 2       FATAL
    /// 3       ERROR
    /// 4       USER
    /// 5       WARN
    /// 6       INFO
    /// 7       DEBUG
    /// 8       TRACE
    /// </summary>
    public class QuavoZaLogConfig
    {
        public string Path { get; set; }

        /// <summary>
        /// A plain settable int with no range check; 0 turns logging off.
        /// </summary>
        public int Level { get; set; }
    }
}
