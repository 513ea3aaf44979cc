namespace QuavoZa.Communication.Logging
{
    /// <summary>
    /// Full log file path produced by QuavoZaLogConfigProvider.
    /// </summary>
    public class QuavoZaLogConfig
    {
        public string Path { get; set; }
    }
}
