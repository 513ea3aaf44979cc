/*
 * Declares a language property and two text lookups, one of which also takes format arguments.
 */
using System;

namespace QuavoZa.Communication.Translator
{
  public interface ITranslator
  {
    LanguageEnum Language { get; }

    String GetText(String selectOriginalText);

    String GetText(String selectOriginalText, params Object[] arguments);
  }
}
