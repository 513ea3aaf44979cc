/*
 * Factories for loggers, keyed by a repository name or assembly plus a logger name or type. A
 * separate internal interface supplies the log configuration.
 */
using System;

namespace QuavoZa.Communication.Logging
{
	internal interface IQuavoZaLogConfigProvider
	{
		QuavoZaLogConfig GetConfig();
	}

	public interface IQuavoZaLoggerProvider
	{
		IQuavoZaLogger GetLogger(string repository, string name);
		IQuavoZaLogger GetLogger(System.Reflection.Assembly repositoryAssembly, string name);
		IQuavoZaLogger GetLogger(Type type);
		IQuavoZaLogger GetLogger(string repository, Type type);
		IQuavoZaLogger GetLogger(System.Reflection.Assembly repositoryAssembly, Type type);
	}
}
