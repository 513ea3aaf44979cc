/*
 * Leveled logger with five levels from Debug to Fatal. Each level has an enabled flag and three
 * overloads that take a FormattableString alone, with an exception, or with a format provider. A
 * FormattableString keeps the format and its arguments apart until it is formatted, so an
 * implementation can skip building the text when a level is off and can apply the given provider.
 */
using System;

namespace QuavoZa.Communication.Logging
{
	public interface IQuavoZaLogger
	{
		bool IsDebugEnabled { get; }

		bool IsInfoEnabled { get; }

		bool IsWarnEnabled { get; }

		bool IsErrorEnabled { get; }

		bool IsFatalEnabled { get; }

		QuavoZaLogConfig GetConfig();

		void Debug(FormattableString message);
		void Debug(FormattableString message, Exception exception);
		void Debug(FormattableString message, IFormatProvider provider);

		void Info(FormattableString message);
		void Info(FormattableString message, Exception exception);
		void Info(FormattableString message, IFormatProvider provider);

		void Warn(FormattableString message);
		void Warn(FormattableString message, Exception exception);
		void Warn(FormattableString message, IFormatProvider provider);

		void Error(FormattableString message);
		void Error(FormattableString message, Exception exception);
		void Error(FormattableString message, IFormatProvider provider);

		void Fatal(FormattableString message);
		void Fatal(FormattableString message, Exception exception);
		void Fatal(FormattableString message, IFormatProvider provider);
	}
}
