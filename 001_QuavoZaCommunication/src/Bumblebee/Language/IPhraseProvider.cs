/*
 * Looks up phrases by Guid for one fixed language, in try-get style.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.Language
{
    public interface IPhraseProvider
    {
        LanguageEnum Language { get; }

        Boolean TryGetPhrase(Guid stringId, out String phrase);
    }
}
