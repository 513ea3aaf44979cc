using System;

namespace QuavoZa.Communication.Translator
{
 public static class TranslationHelper
 {
  #region Public Static Methods

  public static Guid GetID(string selectText)
  {
   // Null or empty text gives Guid.Empty rather than a computed id.
   if (string.IsNullOrEmpty(selectText)) return Guid.Empty;

   selectText = selectText.Replace("/*", string.Empty).Replace("*/", string.Empty);

   byte[] id = System.Text.Encoding.UTF8.GetBytes(selectText);
   // The seed is the character count, not the byte count, taken mod 256, and it fills all 16
   // slots.
   byte len = Convert.ToByte(selectText.Length%256);
   byte[] ret = new byte[16];
   for(int i = 0; i < 16; i++) ret[i] = len;
   for(int i = 0; i < id.Length; i++)
   {
    // Each byte plus its index is wrapped into 0..255 and XORed into slot i mod 16. For "A":
    // length 1 seeds every slot with 1, v = 65, so slot 0 becomes 1^65 = 64 and the Guid bytes are
    // [64,1,1,…].
    int v = Convert.ToInt32(id[i]) + i;
    while(v > 255) v -= 256;
    ret[i%16] = Convert.ToByte(Convert.ToInt32(ret[i%16])^v);
   }

   return new Guid(ret);
  }

  public static bool IsTranslatable(string text)
  {
   // The index must be greater than 0, so a '¤' in the first position does not count; some text
   // has to come before the marker.
   return (!string.IsNullOrEmpty(text)) && (text.IndexOf('¤') > 0);
  }

  public static string RemoveComments(string text)
  {
   return text.Replace("/*", string.Empty).Replace("*/", string.Empty).Trim();
  }

  public static void SeparateTextFromComment(string selectOriginalText, out string text, out string comment)
  {
   // Only the segment between the first and second '¤' becomes the comment; any later segments are
   // dropped.
   string[] st = selectOriginalText.Split('¤');
   text = st[0];
   if (st.Length > 1) comment = st[1];
   else comment = string.Empty;
  }

  public static string ClearAllTagsButArguments(string selectText)
  {
   string text = selectText.Split('¤')[0];
   // Removes the ":1}" to ":3}" and ":1>}" to ":3>}" suffixes before the plain braces are
   // stripped; for example, "{Hello:1}" becomes "{Hello" and then "Hello".
   for (int i = 1; i < 4; i++)
   {
    text = text.Replace(":" + i.ToString() + ">}", string.Empty);
    text = text.Replace(":" + i.ToString() + "}", string.Empty);
   }
   text = text.Replace("{<", string.Empty).Replace(">}", string.Empty).Replace("{", string.Empty).Replace("}", string.Empty);
   return TranslationHelper.RemoveComments(text);
  }

  public static string ReplaceArguments(string selectTranslatedString, object[] arguments)
  {
   string text = selectTranslatedString;
   int nr = 1;
   // Placeholders count from [ARG1]. A null argument still uses up its number, so its placeholder
   // stays in the text.
   if (arguments != null) foreach (object o in arguments)
   {
    if (o != null) 
     text = text.Replace("[ARG" + nr.ToString() + "]", o.ToString());
    nr++;
   }
   return text;
  }

  public static LanguageEnum GetReplacementLanguage(LanguageEnum selectLanguage)
  {
   // Any value not listed, including base languages such as Swedish or Russian themselves, falls
   // to the default and returns English.
   switch (selectLanguage)
   {
    case LanguageEnum.ArabicBahrain:
    case LanguageEnum.ArabicAlgeria:
    case LanguageEnum.ArabicEgypt:
    case LanguageEnum.ArabicIraq:
    case LanguageEnum.ArabicJordan:
    case LanguageEnum.ArabicKuwait:
    case LanguageEnum.ArabicLebanon:
    case LanguageEnum.ArabicLibya:
    case LanguageEnum.ArabicMorocco:
    case LanguageEnum.ArabicOman:
    case LanguageEnum.ArabicQatar:
    case LanguageEnum.ArabicSaudiaArabia:
    case LanguageEnum.ArabicSyria:
    case LanguageEnum.ArabicTunisia:
    case LanguageEnum.ArabicYemen: 
     return LanguageEnum.ArabicUAE;

    case LanguageEnum.Belarusian: 
     return LanguageEnum.Russian;

    case LanguageEnum.Catalan: 
     return LanguageEnum.Spanish;

    case LanguageEnum.ChineseHongKong:
    case LanguageEnum.ChineseSingapore:
    case LanguageEnum.ChineseTaiwan: 
     return LanguageEnum.SimplifiedChinese;

    case LanguageEnum.DutchBelgium: 
     return LanguageEnum.Dutch;

    case LanguageEnum.EnglishAustralia:
    case LanguageEnum.EnglishBelize:
    case LanguageEnum.EnglishCanada:
    case LanguageEnum.EnglishIreland:
    case LanguageEnum.EnglishJamaica:
    case LanguageEnum.EnglishNewZealand:
    case LanguageEnum.EnglishSouthAfrica:
    case LanguageEnum.EnglishTrinidad:
    case LanguageEnum.EnglishUnitedKingdom:
    case LanguageEnum.EnglishUnitedStates:
     return LanguageEnum.English;

    case LanguageEnum.FrenchBelgium:
    case LanguageEnum.FrenchCanada:
    case LanguageEnum.FrenchLuxembourg:
    case LanguageEnum.FrenchSwitzerland:
     return LanguageEnum.French;

    case LanguageEnum.GermanAustrian:
    case LanguageEnum.GermanLichtenstein:
    case LanguageEnum.GermanLuxembourg:
    case LanguageEnum.GermanSwitzerland:
     return LanguageEnum.German;

    case LanguageEnum.PortugueseBrazil:
     return LanguageEnum.Portuguese;

    case LanguageEnum.RussianMoldova:
     return LanguageEnum.Russian;

    case LanguageEnum.SpanishArgentina:
    case LanguageEnum.SpanishBolivia:
    case LanguageEnum.SpanishChile:
    case LanguageEnum.SpanishColumbia:
    case LanguageEnum.SpanishCostaRica:
    case LanguageEnum.SpanishDominicanRepublic:
    case LanguageEnum.SpanishEcuador:
    case LanguageEnum.SpanishGuatemala:
    case LanguageEnum.SpanishHonduras:
    case LanguageEnum.SpanishMexico:
    case LanguageEnum.SpanishNicaragua:
    case LanguageEnum.SpanishPanama:
    case LanguageEnum.SpanishPeru:
    case LanguageEnum.SpanishPuertoRico:
    case LanguageEnum.SpanishParaguay:
    case LanguageEnum.SpanishElSalvador:
    case LanguageEnum.SpanishUruguay:
    case LanguageEnum.SpanishVenezuela:
     return LanguageEnum.Spanish;

    case LanguageEnum.SwedishFinland: 
     return LanguageEnum.Swedish;

    case LanguageEnum.SwedishCasual: 
     return LanguageEnum.Swedish;

    case LanguageEnum.EnglishCasual:
     return LanguageEnum.English;

    default:
     return LanguageEnum.English;
   }
  }

  #endregion
 }
}
