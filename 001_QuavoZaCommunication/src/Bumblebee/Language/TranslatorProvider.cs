/*
 * Turns phrase providers into per-language translators that resolve source text to translated
 * text. Providers are grouped by language in the order given, and a lookup asks them one after
 * another, so an earlier provider wins when several know the same phrase. When no provider of a
 * language has the phrase, the lookup repeats with the language TranslationHelper names as its
 * replacement. The chain ends with the source text, stripped of all tags except arguments.
 */
using QuavoZa.Communication.Translator;
using System.Collections.Generic;

namespace QuavoZa.Communication.Bumblebee.Language
{
    public class TranslatorProvider : ITranslatorProvider
    {
        private object lockObject = new object();
        private Dictionary<LanguageEnum, Translator> translatorByLanguage = new Dictionary<LanguageEnum, Translator>();

        private Dictionary<LanguageEnum, List<IPhraseProvider>> phraseProviderByLanguage = new Dictionary<LanguageEnum, List<IPhraseProvider>>();

        /// <summary>
        /// Keeps the input order within each language list, and that order decides precedence in
        /// GetText.
        /// </summary>
        public TranslatorProvider(IEnumerable<IPhraseProvider> phraseProviders)
        {
            foreach (var provider in phraseProviders)
            {
                List<IPhraseProvider> phraseProviderList;
                if (!phraseProviderByLanguage.TryGetValue(provider.Language, out phraseProviderList))
                {
                    phraseProviderList = new List<IPhraseProvider>();
                    phraseProviderByLanguage[provider.Language] = phraseProviderList;
                }
                phraseProviderList.Add(provider);
            }
        }

        /// <summary>
        /// Returns a Translator bound to this provider and the given language; all translators
        /// share the provider's grouped lists.
        /// </summary>
        public ITranslator GetTranslator(LanguageEnum language)
        {
            lock (lockObject)
            {
                Translator translator;
                if (!translatorByLanguage.TryGetValue(language, out translator))
                {
                    translator = new Translator(this, language);
                }
                return translator;
            }
        }

        internal string GetText(LanguageEnum lang, string originalText, object[] arguments)
        {
            // Text that TranslationHelper does not mark as translatable comes back unchanged, with
            // no argument substitution.
            if (!TranslationHelper.IsTranslatable(originalText))
            {
                return originalText;
            }

            var guid = TranslationHelper.GetID(originalText);
            List<IPhraseProvider> providers;
            if (phraseProviderByLanguage.TryGetValue(lang, out providers))
            {
                foreach (var provider in providers)
                {
                    string phrase;
                    if (provider.TryGetPhrase(guid, out phrase))
                    {
                        // The first provider that knows the GUID wins, and later providers are not
                        // asked.
                        return TranslationHelper.ReplaceArguments(phrase, arguments);
                    }
                }
            }

            LanguageEnum replacementLanguage = TranslationHelper.GetReplacementLanguage(lang);
            // A language that is its own replacement ends the chain. Otherwise the call recurses,
            // so a miss in one language retries the whole lookup in its replacement, and so on
            // down the chain.
            if (replacementLanguage == lang)
            {
                var originalTextCleanedUp = TranslationHelper.ClearAllTagsButArguments(originalText);
                return TranslationHelper.ReplaceArguments(originalTextCleanedUp, arguments);
            }

            return GetText(replacementLanguage, originalText, arguments);
        }

        internal class Translator : ITranslator
        {
            private TranslatorProvider _parent;

            public Translator(TranslatorProvider parent, LanguageEnum lang)
            {
                _parent = parent;
                Language = lang;
            }

            public string GetText(string originalText)
            {
                // Passes an empty argument array, so ReplaceArguments always receives a non-null
                // array.
                return _parent.GetText(Language, originalText, new object[] { });
            }

            public string GetText(string originalText, params object[] arguments)
            {
                return _parent.GetText(Language, originalText, arguments);
            }

            public LanguageEnum Language
            {
                get;
                private set;
            }
        }
    }
}
