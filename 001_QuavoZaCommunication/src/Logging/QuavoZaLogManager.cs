/*
 * Static entry point for loggers that forwards every GetLogger overload to the replaceable
 * LoggerProvider. By default that provider hands out one shared logger whatever the arguments.
 * Assigning another provider redirects all later calls, but loggers obtained earlier are not
 * replaced.
 */
using System;
using System.Reflection;

namespace QuavoZa.Communication.Logging
{
    public static class QuavoZaLogManager
    {
        public static IQuavoZaLoggerProvider LoggerProvider { get; set; } = new QuavoZaDefaultLoggerProvider();

        public static IQuavoZaLogger GetLogger(string repository, string name)
        {
            return LoggerProvider.GetLogger(repository, name);
        }

        public static IQuavoZaLogger GetLogger(Assembly repositoryAssembly, string name)
        {
            return LoggerProvider.GetLogger(repositoryAssembly, name);
        }

        public static IQuavoZaLogger GetLogger(Type type)
        {
            return LoggerProvider.GetLogger(type);
        }

        public static IQuavoZaLogger GetLogger(string repository, Type type)
        {
            return LoggerProvider.GetLogger(repository, type);
        }

        public static IQuavoZaLogger GetLogger(Assembly repositoryAssembly, Type type)
        {
            return LoggerProvider.GetLogger(repositoryAssembly, type);
        }
    }
}
