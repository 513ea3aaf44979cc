/*
 * Extension overloads for the five log levels that take a plain string and an optional exception,
 * defaulting to null. Each passes the message as an interpolated string, together with the
 * exception, to the logger's own call for the same level.
 */
using System;

namespace QuavoZa.Communication.Logging
{
    public static class QuavoZaLoggerExtensions
    {
        public static void Debug(this IQuavoZaLogger logger, string message, Exception exception = null)
        {
            logger.Debug($"{message}", exception);
        }
        public static void Info(this IQuavoZaLogger logger, string message, Exception exception = null)
        {
            logger.Info($"{message}", exception);
        }

        public static void Warn(this IQuavoZaLogger logger, string message, Exception exception = null)
        {
            logger.Warn($"{message}", exception);
        }
        public static void Error(this IQuavoZaLogger logger, string message, Exception exception = null)
        {
            logger.Error($"{message}", exception);
        }
        public static void Fatal(this IQuavoZaLogger logger, string message, Exception exception = null)
        {
            logger.Fatal($"{message}", exception);
        }
    }
}
