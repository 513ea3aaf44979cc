/*
 * Reads language repository files from a folder once and indexes each repository with its raw
 * bytes by language. It serves the versions and raw bytes per language, and builds one translator
 * provider over all loaded repositories for GetTranslator.
 */
using QuavoZa.Communication.Bumblebee.Language.Repository;
using QuavoZa.Communication.Translator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    /// <summary>
    /// Loads every *.QuavoZaLanguage file in the folder at construction; later changes to the
    /// folder are not picked up.
    /// </summary>
    public class LanguageFromFolderService : IWideLanguageService, ITranslatorProvider
    {
        public LanguageFromFolderService(string folder)
        {
            foreach (var file in Directory.GetFiles(folder, "*.QuavoZaLanguage"))
            {
                var bin = File.ReadAllBytes(file);
                var repo = new LanguageRepository(bin);
                // Indexing by language means a later file with the same language replaces an
                // earlier one, so only one repository per language is kept.
                repositoryByLanguage[repo.Language] = new Tuple<LanguageRepository, byte[]>(repo, bin);
            }

            // Built after the loop, so the translator provider covers every repository loaded
            // above.
            innerTranslatorProvider = new Language.TranslatorProvider(repositoryByLanguage.Select(x => new Language.Repository.PhraseProviderFromRepository(x.Value.Item1)));
        }

        private ITranslatorProvider innerTranslatorProvider;

        private Dictionary<LanguageEnum, Tuple<LanguageRepository, byte[]>> repositoryByLanguage = new Dictionary<LanguageEnum, Tuple<LanguageRepository, byte[]>>();

        public IEnumerable<KeyValuePair<long, LanguageEnum>> GetSupportedLanguagesByVersion()
        {
            return repositoryByLanguage.Select(x => new KeyValuePair<long, LanguageEnum>(x.Value.Item1.Version, x.Key));
        }

        public byte[] GetLatestLanguageResource(LanguageEnum lang)
        {
            // Throws KeyNotFoundException for a language that no loaded file provided.
            return repositoryByLanguage[lang].Item2;
        }

        public ITranslator GetTranslator(LanguageEnum selectLanguage)
        {
            return innerTranslatorProvider.GetTranslator(selectLanguage);
        }
    }
}
