namespace QuavoZa.Communication.Logging
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Text;

	/// <summary>
	/// Provides logging through the IQuavoZaLogger interface.
	///
	/// The log file path is taken from the configuration provided by the config provider.
	///
	/// This logger has five individual log levels that may be enabled or disabled by setting IsDebugEnabled, IsInfoEnabled, IsWarnEnabled, IsErrorEnabled, IsFatalEnabled.
	/// </summary>
	public class QuavoZaDefaultLogger : IQuavoZaLogger
	{
		/// <summary>
		/// Lazy initializes a TextWriter, either the one supplied or one that writes to the config-provided log file location.
		/// </summary>
		private readonly Lazy<TextWriter> writer;

		/// <summary>
		/// Lazy initializes a QuavoZaLogConfig provided by the configProvider.
		/// </summary>
		private readonly Lazy<QuavoZaLogConfig> config;

		/// <summary>
		/// Enables or disables info-level diagnostics.
		/// </summary>
		public bool IsInfoEnabled { get; set; } = true;

		/// <summary>
		/// Enables or disables debug-level diagnostics.
		/// </summary>
		public bool IsDebugEnabled { get; set; } = true;

		/// <summary>
		/// Enables or disables warn-level diagnostics.
		/// </summary>
		public bool IsWarnEnabled { get; set; } = true;

		/// <summary>
		/// Enables or disables error-level diagnostics.
		/// </summary>
		public bool IsErrorEnabled { get; set; } = true;

		/// <summary>
		/// Enables or disables fatal-level diagnostics.
		/// </summary>
		public bool IsFatalEnabled { get; set; } = true;

		/// <summary>
		/// Gets the configuration.
		/// </summary>
		/// <returns>The configuration.</returns>
		public QuavoZaLogConfig GetConfig()
		{
			// Only the config-provider constructor sets config; after the writer constructors this
			// returns null.
			return this.config?.Value;
		}

		public QuavoZaDefaultLogger(StringBuilder builder)
			: this(new StringWriter(builder))
		{
		}

		public QuavoZaDefaultLogger(TextWriter writer)
		{
			this.writer = new Lazy<TextWriter>(() => writer);
		}

		public QuavoZaDefaultLogger(QuavoZaLogConfigProvider configProvider)
		{
			// A null provider falls back to a default provider.
			configProvider = configProvider ?? new QuavoZaLogConfigProvider();
			this.config = new Lazy<QuavoZaLogConfig>(() => configProvider.GetConfig());
			// The file opens on the first enabled log call, not at construction. If opening fails,
			// Log swallows the error, but Lazy caches it, so every later call fails the same way
			// and this instance writes nothing.
			this.writer = new Lazy<TextWriter>(() =>
			{
				var filePath = this.config.Value.Path;

				// Append creates the file if it is missing and writes at its end. ReadWrite
				// sharing lets other writers and readers keep the same file open.
				var fileStream = File.Open(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
				return new StreamWriter(fileStream, Encoding.UTF8);
			});
		}

		public QuavoZaDefaultLogger()
			: this(new QuavoZaLogConfigProvider())
		{
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void Log(bool shouldLog, FormattableString message, IFormatProvider formatProvider = null, Exception exception = null)
		{
			// A disabled level or a null message returns before the writer is created, so no file
			// is opened.
			if (!shouldLog || message == null)
			{
				return;
			}

			try
			{
				var tw = this.writer.Value;
				// One message at a time, so the lines of threads that log together stay whole.
				lock (tw)
				{
					// With no provider the current culture formats the holes, so $"{1.5}" becomes
					// "1,5" under a culture with a decimal comma.
					var serializedMessage = message.ToString(formatProvider ?? CultureInfo.CurrentCulture);
					tw.WriteLine(serializedMessage);

					if (exception != null)
					{
						tw.WriteLine($"Exception thrown: {exception.GetType().FullName}, {exception.Message}");


						// StackTrace is null for an exception that was created but never thrown, so
						// only the type and message line appear.
						var st = exception.StackTrace;
						if (!string.IsNullOrEmpty(st))
						{
							tw.WriteLine(st);
						}
					}

					// Flushing each message keeps the file complete even though the writer is never
					// disposed here.
					tw.Flush();
				}
			}
			catch
			{
				//Don't deal with exceptions from trying to log exceptions.
			}
		}

		public void Debug(FormattableString message)
		{
			// All five levels are on by default.
			this.Log(IsDebugEnabled, message, null, null);
		}

		public void Debug(FormattableString message, Exception exception)
		{
			this.Log(IsDebugEnabled, message, null, exception);
		}

		public void Debug(FormattableString message, IFormatProvider provider)
		{
			this.Log(IsDebugEnabled, message, provider, null);
		}

		public void Error(FormattableString message)
		{
			this.Log(IsErrorEnabled, message, null, null);
		}

		public void Error(FormattableString message, Exception exception)
		{
			this.Log(IsErrorEnabled, message, null, exception);
		}

		public void Error(FormattableString message, IFormatProvider provider)
		{
			this.Log(IsErrorEnabled, message, provider, null);
		}

		public void Fatal(FormattableString message)
		{
			this.Log(IsFatalEnabled, message, null, null);
		}

		public void Fatal(FormattableString message, Exception exception)
		{
			this.Log(IsFatalEnabled, message, null, exception);
		}

		public void Fatal(FormattableString message, IFormatProvider provider)
		{
			this.Log(IsFatalEnabled, message, provider, null);
		}

		public void Info(FormattableString message)
		{
			this.Log(IsInfoEnabled, message, null, null);
		}

		public void Info(FormattableString message, Exception exception)
		{
			this.Log(IsInfoEnabled, message, null, exception);
		}

		public void Info(FormattableString message, IFormatProvider provider)
		{
			this.Log(IsInfoEnabled, message, provider, null);
		}

		public void Warn(FormattableString message)
		{
			this.Log(IsWarnEnabled, message, null, null);
		}

		public void Warn(FormattableString message, Exception exception)
		{
			this.Log(IsWarnEnabled, message, null, exception);
		}

		public void Warn(FormattableString message, IFormatProvider provider)
		{
			this.Log(IsWarnEnabled, message, provider, null);
		}
	}
}
