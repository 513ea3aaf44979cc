/*
 * Feeds a LanguageRepository's language and phrases into the base phrase provider.
 */
namespace QuavoZa.Communication.Bumblebee.Language.Repository
{
    public class PhraseProviderFromRepository : PhraseProviderBase
    {
        public PhraseProviderFromRepository(LanguageRepository repository) 
            : base(repository.Language, repository.Phrases)
        { }
    }
}
