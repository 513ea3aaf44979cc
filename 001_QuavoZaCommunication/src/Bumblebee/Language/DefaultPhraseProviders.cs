/*
 * Supplies IPhraseProvider sources that map phrase GUIDs to translated strings, one language per
 * provider. Embedded providers parse language resources compiled into the assembly, which are
 * found by resource name and loaded on the first lookup. LanguageResourceHelper keeps them in one
 * process-wide array and reports each language's embedded version. The live-update providers ask
 * an IWideLanguageService which versions it offers, and download a language only when that version
 * is higher than the embedded one. One variant holds the download in memory and fetches on first
 * lookup; the fail-safe variant downloads in the background into a per-language cache folder on
 * disk. PhraseProviderBase and Phrase wrap a phrase list that has already been parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuavoZa.Communication.Bumblebee.Async;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Communication.Bumblebee.Language.Repository;
using QuavoZa.Communication.Translator;
using System.IO;

namespace QuavoZa.Communication.Bumblebee.Language
{
    /// <summary>
    /// Reads and parses its resource only on the first TryGetPhrase or GetVersion call. The
    /// language is known earlier, from the resource name alone.
    /// </summary>
    public class EmbeddedResourcePhraseProvider : IPhraseProvider
    {
        private string _resourceName;
        /// <summary>
        /// Stays null until ensureLoaded has parsed the resource. A non-null value is the sign that
        /// loading is done, and version is set just before it.
        /// </summary>
        private Dictionary<Guid, string> loadedPhrases = null;
        private long? version = null;
        private object lockObject = new object();

        internal EmbeddedResourcePhraseProvider(string resourceName)
        {
            // The language is the second-to-last dot-separated part of the name, so a resource
            // ending in "Sv.QuavoZaLanguage" maps to Sv. Parsing throws if that part is not a
            // LanguageEnum name.
            Language = LanguageResourceHelper.LangeFromFileName(resourceName);
            _resourceName = resourceName;
        }

        public LanguageEnum Language
        {
            get;
            private set;
        }

        /// <summary>
        /// Forces a load, so the version can be read even before any phrase was asked for.
        /// LanguageResourceHelper.GetEmbeddedLanguageVersion depends on this.
        /// </summary>
        internal long GetVersion()
        {
            ensureLoaded();
            return version.Value;
        }

        private void ensureLoaded()
        {
            lock (lockObject)
            {
                // Checked inside the lock, so two threads that both found it null parse the
                // resource only once.
                if (loadedPhrases == null)
                {
                    var bytes = LanguageResourceHelper.GetEmbeddedResourceData(_resourceName);
                    var languageRepository = new LanguageRepository(bytes);
                    version = languageRepository.Version;
                    // ToDictionary throws on a repeated StringId. In that case loadedPhrases stays
                    // null and the next call parses the resource again.
                    loadedPhrases = languageRepository.Phrases.ToDictionary(x => x.StringId, x => x.Value);
                }
            }
        }


        public bool TryGetPhrase(Guid stringId, out string phrase)
        {
            // Once the first load is done, lookups skip the lock and read the dictionary directly.
            if (loadedPhrases != null)
            {
                return loadedPhrases.TryGetValue(stringId, out phrase);
            }

            ensureLoaded();
            return loadedPhrases.TryGetValue(stringId, out phrase);
            
        }
    }

    public static class LanguageResourceHelper
    {
        public const string FILE_EXT = "QuavoZaLanguage";
        /// <summary>
        /// Matched as a substring anywhere in a manifest resource name, not only as a prefix.
        /// </summary>
        private const string EMBEDDED_LANGUAGE_FILE_PATTERN = "Bumblebee.Language.LanguageResources";
        private static IPhraseProvider[] providers = null;
        private static object lockObject = new object();

        /// <summary>
        /// Builds the name that LangeFromFileName reads back; for example, the language value Sv
        /// gives "Sv.QuavoZaLanguage".
        /// </summary>
        public static string GetFilename( LanguageEnum lang )
        {
            return lang.ToString() + "." + FILE_EXT;
        }

        /// <summary>
        /// Only the part after the last backslash counts, so "C:\Lang\Sv.QuavoZaLanguage" gives the
        /// parts "Sv" and "QuavoZaLanguage" and the result Sv. A name with no dot makes
        /// parts.Length - 2 negative and throws IndexOutOfRangeException.
        /// </summary>
        public static LanguageEnum LangeFromFileName(string path)
        {
            string filenameExt = path.Split('\\').Last();
            string[] parts = filenameExt.Split('.');
            return (LanguageEnum)Enum.Parse(typeof(LanguageEnum), parts[parts.Length - 2]);
        }

        /// <summary>
        /// The first call scans the assembly's resources under the lock, and every later call
        /// returns the same array. Each embedded resource is therefore parsed at most once per
        /// process.
        /// </summary>
        public static IEnumerable<IPhraseProvider> GetEmbeddedPhraseProviders()
        {
            lock (lockObject)
            {
                if (providers == null)
                {
                    // If any matching name fails to parse as a language, the constructor throws
                    // before providers is assigned, and the next call scans again.
                    var p = Assembly.GetExecutingAssembly().GetManifestResourceNames().Where(x => x.Contains(EMBEDDED_LANGUAGE_FILE_PATTERN)).Select(x => new EmbeddedResourcePhraseProvider(x)).ToArray();
                    providers = p;
                }
                return providers;
            }           
        }

        /// <summary>
        /// Returns the version of the first embedded resource for the language, loading it if
        /// needed, or null when there is none; callers treat null as version 0. The cast holds
        /// because every provider in the array is built as an EmbeddedResourcePhraseProvider.
        /// </summary>
        public static long? GetEmbeddedLanguageVersion(LanguageEnum lang)
        {
            var providers = GetEmbeddedPhraseProviders().Where(x => x.Language == lang); 
            if (providers.Any())
            {
                return ((EmbeddedResourcePhraseProvider)providers.First()).GetVersion();
            }
            return null;
        }


        /// <summary>
        /// Reads the whole resource with one Read call into a buffer sized to the stream's length.
        /// </summary>
        public static byte[] GetEmbeddedResourceData(string resourceName)
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                var data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                return data;
            }
        }
    }
   
  

    /// <summary>
    /// Builds providers that fetch a newer language file from the service into memory the first
    /// time a phrase is looked up.
    /// </summary>
    public class LiveUpdatePhrases
    {
        public static IEnumerable<IPhraseProvider> GetLiveUpdatePhraseProviders( IWideLanguageService languageService )
        {
            // The service is queried once, here. Each entry's Key is the service version and its
            // Value the language, giving one provider per offered language; the downloads wait for
            // the first lookup.
            return languageService.GetSupportedLanguagesByVersion().Select(x => new PhraseProvider( languageService, x.Value, x.Key)).ToArray();
        }

        internal class PhraseProvider : IPhraseProvider
        {
            private long _wideVersion;
            /// <summary>
            /// Empty until ensureLoaded fills it, and also used as the lock object for that load.
            /// </summary>
            private Dictionary<Guid, string> phrases = new Dictionary<Guid, string>();
            private IWideLanguageService _languageService;
            private bool loaded = false;

            internal PhraseProvider( IWideLanguageService languageService, LanguageEnum lang, long wideVersion )
            {
                _languageService = languageService;
                _wideVersion = wideVersion;
                Language = lang;
            }

            public LanguageEnum Language
            {
                get;
                private set;
            }

            /// <summary>
            /// The unlocked check returns quickly once loading is done. The second check inside the
            /// lock keeps two threads from downloading the same file.
            /// </summary>
            private void ensureLoaded()
            {
                if (loaded)
                {
                    return;
                }
                lock (phrases)
                {
                    if (!loaded)
                    {
                        //Only fetch if live loaded translation is newer then built-in one.
                        if ((LanguageResourceHelper.GetEmbeddedLanguageVersion(this.Language) ?? 0) < _wideVersion)
                        {
                            // For example, an embedded version 12 and a service version 12 skip
                            // the download and leave phrases empty, so lookups return false and
                            // TranslatorProvider tries the next provider. With no embedded
                            // resource, the embedded version counts as 0.
                            var bytes = _languageService.GetLatestLanguageResource(Language);
                            var languageRepository = new LanguageRepository( bytes );
                            foreach (var item in languageRepository.Phrases)
                            {
                                // Uses indexer assignment, so a repeated StringId keeps the last
                                // value instead of throwing.
                                phrases[item.StringId] = item.Value;
                            }
                        }
                        // Set even when nothing was fetched, so the version comparison is not
                        // repeated. If the download or the parsing throws, loaded stays false and
                        // the next lookup tries again.
                        loaded = true;
                    }
                }
            }

            public bool TryGetPhrase(Guid stringId, out string phrase)
            {
                ensureLoaded();
                return phrases.TryGetValue(stringId, out phrase);
            }
        }
    }

    public static class LiveUpdatePhrasesFailSafe
    {
        /// <summary>
        /// Returns at once with one provider per real language. Each provider answers false until
        /// the background load has cached and parsed a file for its language.
        /// </summary>
        public static IEnumerable<IPhraseProvider> GetLiveUpdatePhraseProviders(IWideLanguageService languageService, string cacheFolder)
        {
            if (string.IsNullOrWhiteSpace(cacheFolder))
            {
                throw new ArgumentException("cacheFolder cannot be null");
            }
            var container = new PhraseContainer()
            {
                LanguageService = languageService,
                CacheFolder = cacheFolder,
            };
            container.BeginLoad();
            // Select is lazy, so every enumeration of the result builds new provider objects, all
            // sharing this one container.
            return LanguageConverter.GetRealLanguages().Select( x => new PhraseProvider( x, container ));
        }

        internal class PhraseContainer
        {
            /// <summary>
            /// Written by the background load and read by lookups on other threads, so every access
            /// locks on the dictionary itself.
            /// </summary>
            Dictionary<LanguageEnum, IPhraseProvider> phaseProviderByLang = new Dictionary<LanguageEnum, IPhraseProvider>();

            internal IWideLanguageService LanguageService
            {
                get;
                set;
            }

            internal string CacheFolder
            {
                get;
                set;
            }
            internal void BeginLoad()
            {
                // The downloads and file writes run in the background too. The error and completion
                // callbacks are empty, so a failure of the service call leaves the container without
                // phrases and nothing is reported.
                MainThreadCallbackBackgroundAction<IEnumerable<KeyValuePair<long, LanguageEnum>>>.Execute(
                    () =>
                    {
                        var languages = LanguageService.GetSupportedLanguagesByVersion();
                        loadSupportedLanguages(languages);
                        return languages;
                    },
                    x =>
                    {
                    },
                    ex =>
                    {
                    }, () =>
                    {
                    });
            }

            private void loadSupportedLanguages(IEnumerable<KeyValuePair<long, LanguageEnum>> kvp)
            {
                // Entries with a version of 0 or below are skipped.
                foreach (var item in kvp.Where(x => x.Key > 0))
                {
                    var version = item.Key;
                    var lang = item.Value;
                    if ((LanguageResourceHelper.GetEmbeddedLanguageVersion(lang) ?? 0) < version)
                    {
                        // Files live at CacheFolder/<language>/<version>.data; for example,
                        // version 15 of Sv is stored as Sv/15.data under the cache folder.
                        var dirPath = Path.Combine(CacheFolder, lang.ToString());
                        Directory.CreateDirectory(dirPath);
                        var filePath = Path.Combine(dirPath, version.ToString() + ".data");
                        // A file already cached for this exact version is reused without being
                        // downloaded again.
                        if (!File.Exists(filePath))
                        {
                            // Files for older versions of this language are deleted before the new
                            // one is fetched, so they do not pile up.
                            tryClearFolder(dirPath);
                            // An exception from this call is not caught inside the loop. It stops
                            // the loading of the remaining languages for this run.
                            var data = LanguageService.GetLatestLanguageResource(lang);
                            // The data is written to a uniquely named temporary file and then
                            // moved, so the final name only appears once the data is fully
                            // written. If either step fails, no file exists under that name and
                            // the read below is skipped.
                            var tmpFilePath = filePath + "~" + Guid.NewGuid().ToString("N");
                            try
                            {                                
                                File.WriteAllBytes(tmpFilePath, data);
                                File.Move(tmpFilePath, filePath);
                            }
                            catch
                            {
                            }
                        }
                        if( File.Exists( filePath ) )
                        {
                            // A corrupt cached file is removed, so the next start downloads it
                            // again, and the remaining languages still load.
                            try
                            {
                                var data = File.ReadAllBytes(filePath);
                                var repo = new LanguageRepository(data);
                                var provider = new PhraseProviderFromRepository(repo);
                                lock (phaseProviderByLang)
                                {
                                    // Replaces any provider already stored for the language.
                                    phaseProviderByLang[lang] = provider;
                                }
                            }
                            catch
                            {
                                tryClearFolder(dirPath);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Deletes the files directly in the folder, but not subfolders, and ignores any error.
            /// </summary>
            private void tryClearFolder(string folder)
            {
                try
                {
                    foreach (var filePath in Directory.GetFiles(folder))
                    {
                        File.Delete(filePath);
                    }
                }
                catch
                {                    
                }
            }


            /// <summary>
            /// Returns false with a null phrase while the language has no loaded provider. This
            /// covers the time before the background load finishes, and also languages whose
            /// service version is not newer than the embedded one.
            /// </summary>
            public bool TryGetPhrase(LanguageEnum lang, Guid stringId, out string phrase)
            {
                lock ( phaseProviderByLang )
                {
                    IPhraseProvider provider;
                    if (phaseProviderByLang.TryGetValue(lang, out provider))
                    {
                        return provider.TryGetPhrase(stringId, out phrase);
                    }
                }
                phrase = null;
                return false;
            }
        }

        /// <summary>
        /// Holds no phrases itself. Every lookup goes through the shared container by language, so
        /// it starts answering once the background load has stored that language.
        /// </summary>
        internal class PhraseProvider : IPhraseProvider
        {
            private PhraseContainer _parent;

            internal PhraseProvider(LanguageEnum lang, PhraseContainer parent)
            {
                _parent = parent;
                Language = lang;
            }

            public LanguageEnum Language
            {
                get;
                private set;
            }

            public bool TryGetPhrase(Guid stringId, out string phrase)
            {
                return _parent.TryGetPhrase(Language, stringId, out phrase);
            }
        }
    }

    /// <summary>
    /// Wraps a phrase list given up front. The dictionary is built in the constructor, so a
    /// repeated StringId throws ArgumentException there.
    /// </summary>
    public class PhraseProviderBase : QuavoZa.Communication.Bumblebee.Language.IPhraseProvider
    {
        private Dictionary<Guid, string> phraseById;

        public PhraseProviderBase(LanguageEnum lang, IEnumerable<Phrase> phrases)
        {
            phraseById = phrases.ToDictionary(x => x.StringId, x => x.Value);
            Language = lang;
        }

        public bool TryGetPhrase(Guid stringId, out string phrase)
        {
            return phraseById.TryGetValue(stringId, out phrase);
        }

        public LanguageEnum Language
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// An immutable pair of a phrase's GUID and its translated text; lookups are keyed on StringId.
    /// </summary>
    public class Phrase
    {
        public Phrase(Guid id, string value)
        {
            StringId = id;
            Value = value;
        }

        public Guid StringId
        {
            get;
            private set;
        }
        public string Value
        {
            get;
            private set;
        }
    }
}
