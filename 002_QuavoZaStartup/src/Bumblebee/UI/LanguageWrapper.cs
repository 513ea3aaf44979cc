/*
 * Wraps a language value so that ToString yields LanguageConverter's friendly name instead of the
 * enum name.
 */
namespace QuavoZa.Startup.Bumblebee.UI
{
    using QuavoZa.Communication;

    internal class LanguageWrapper
    {
        internal QuavoZa.Communication.LanguageEnum Language;

        internal LanguageWrapper(QuavoZa.Communication.LanguageEnum lang)
        {
            Language = lang;
        }

        public override string ToString()
        {
            return LanguageConverter.GetMoreFriendlyName(Language);
        }
    }
}
