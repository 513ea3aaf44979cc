/*
 * Declares one method that returns an ITranslator for a requested LanguageEnum value.
 */
namespace QuavoZa.Communication.Translator
{
  public interface ITranslatorProvider
  {
    ITranslator GetTranslator(LanguageEnum selectLanguage);
  }
}
