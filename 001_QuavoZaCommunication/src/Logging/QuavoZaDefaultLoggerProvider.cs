/*
 * Logger provider that ignores every repository, name and type argument and returns the one static
 * LoggerInstance, so all callers share a single logger. Assigning LoggerInstance changes what
 * every later GetLogger call returns; loggers already handed out are not replaced.
 */
using System;
using System.Reflection;

namespace QuavoZa.Communication.Logging
{
    public class QuavoZaDefaultLoggerProvider : IQuavoZaLoggerProvider
    {
        public static IQuavoZaLogger LoggerInstance { get; set; } = new QuavoZaDefaultLogger();

        public IQuavoZaLogger GetLogger(string repository, string name)
        {
            return LoggerInstance;
        }

        public IQuavoZaLogger GetLogger(Assembly repositoryAssembly, string name)
        {
            return LoggerInstance;
        }

        public IQuavoZaLogger GetLogger(Type type)
        {
            return LoggerInstance;
        }

        public IQuavoZaLogger GetLogger(string repository, Type type)
        {
            return LoggerInstance;
        }

        public IQuavoZaLogger GetLogger(Assembly repositoryAssembly, Type type)
        {
            return LoggerInstance;
        }
    }
}
