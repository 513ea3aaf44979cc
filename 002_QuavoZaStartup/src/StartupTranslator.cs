/*
 * Provides process-wide translation for startup text through a lazily created single instance.
 * Unless it is set earlier, the language comes from the current UI culture on first read. The
 * static GetText helpers fetch a translator for that language on every call. The language and the
 * inner provider are guarded by one lock. The inner provider is either the one passed to
 * SetProvider or, on first use without one, a provider built from the embedded phrase resources.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee.Language;
using QuavoZa.Communication.Translator;

namespace QuavoZa.Startup
{
    public class StartupTranslator : ITranslatorProvider
    {
        /// <summary>
        /// Lazy creates the single instance on the first getInstance call.
        /// </summary>
        private static Lazy<StartupTranslator> instance = new Lazy<StartupTranslator>(() => new StartupTranslator());

        private StartupTranslator() { }

        private static object lockObject = new object();

        /// <summary>
        /// Null means no language has been chosen yet; the getter then fills it from the culture.
        /// </summary>
        static LanguageEnum? language = null;
        static ITranslatorProvider innerTranslatorProvider = null;

        private static StartupTranslator getInstance()
        {
            return instance.Value;
        }
        
        private static ITranslator getTranslator()
        {
            return getInstance().GetTranslator(StartupTranslator.Language);
        }

        public static LanguageEnum Language
        {
            get
            {
                // The LCID is mapped once and cached, so later culture changes have no effect
                // until the value is set.
                lock (lockObject)
                {
                    if (language == null)
                        language = LanguageConverter.GetLanguage(CultureInfo.CurrentUICulture.LCID);
                    return language.Value;
                }
            }
            set
            {
                lock (lockObject)
                {
                    if (language == null || language.Value != value)
                        language = value;
                }
            }
        }

        /// <summary>
        /// Replaces the provider for later translator requests. Calling this before any translation
        /// means the embedded default is never built.
        /// </summary>
        public static void SetProvider(ITranslatorProvider provider)
        {
            lock (lockObject)
            {
                innerTranslatorProvider = provider;
            }
        }

        /// <summary>
        /// Returnerer en translator, som virker til sprog valgt i Language
        /// </summary>
        public static ITranslator Translator
        {
            get { return getInstance().GetTranslator(StartupTranslator.Language); }
        }



        /// <summary>
        /// Get the translated value to a text, with replaced arguments.
        /// </summary>
        /// <param name="selectText">Value to be translated</param>
        /// <param name="arguments">Values to be inserted in a transalted value, starts from 0</param>
        /// <returns>Translated value</returns>
        public static string GetText(string selectText, params object[] arguments)
        {
            // The text is translated first and the arguments are then placed into the result, so
            // the placeholders must exist in the translated phrase.
            return TranslationHelper.ReplaceArguments(GetText(selectText), arguments);
        }

        /// <summary>
        /// Returns translated text as defined in interface ITranslatorProvider
        /// </summary>
        /// <param name="selectText">Value to be translated</param>
        public static string GetText(string selectText)
        {
            return StartupTranslator.getTranslator().GetText(selectText);
        }
        #region ITranslatorProvider Members

        /// <summary>
        /// The lock also covers the provider call, so translator requests run one at a time.
        /// </summary>
        public ITranslator GetTranslator(LanguageEnum selectLanguage)
        {
            lock (lockObject)
            {
                if (innerTranslatorProvider == null)
                    innerTranslatorProvider = new TranslatorProvider(LanguageResourceHelper.GetEmbeddedPhraseProviders());
                return innerTranslatorProvider.GetTranslator(selectLanguage);
            }
        }

        #endregion
    }
}
