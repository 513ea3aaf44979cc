using System;
using System.Collections.Generic;

namespace QuavoZa.Communication.Bumblebee.Wide
{
	/// <summary>
	/// Each pair holds the Int64 version in Key and the language in Value.
	/// </summary>
	public interface IWideLanguageService
	{
		/// <summary>
		/// Get a list of all supported languages and the language repository version for each
		/// </summary>
		IEnumerable<KeyValuePair<Int64, LanguageEnum>> GetSupportedLanguagesByVersion();
		/// <summary>
		/// Returns raw bytes for the latest resource of one language.
		/// </summary>
		byte[] GetLatestLanguageResource(LanguageEnum lang);
	}
}
