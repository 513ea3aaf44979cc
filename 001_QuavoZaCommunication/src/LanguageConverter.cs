using System;
using System.Collections.Generic;
using System.Globalization;
namespace QuavoZa.Communication
{
  /// <summary>
  /// Utility class for language conversion
  /// </summary>
  public static class LanguageConverter
  {
    #region Culture related properties

    /// <summary>
    /// Returns the current culture info instance
    /// </summary>
    public static CultureInfo CurrentCulture
    {
      get
      {
        // Read each time it is called, so the result follows the calling thread's current culture.
        return CultureInfo.CurrentCulture;
      }
    }

    /// <summary>
    /// The LCID of the current culture
    /// </summary>
    public static int CurrentCultureLCID
    {
      get { return CurrentCulture.LCID; }
    }
    #endregion

    #region Language to LCID conversions

    /// <summary>
    /// Returns the definition of language according to the culture id.
    /// </summary>
    /// <param name="selectCultureID">The culture lcid, preferably one of the keys (that is: CultureLCIDEnum values). 
    /// If not, the value is treated as English.</param>
    /// <returns>The definition of language</returns>
    public static LanguageEnum GetLanguage(int selectCultureID)
    {
      // An LCID not defined in CultureLCIDEnum falls through to the English default at the end.
      if (Enum.IsDefined(typeof(CultureLCIDEnum), selectCultureID))
      {
        CultureLCIDEnum selectedCulture = (CultureLCIDEnum)selectCultureID;
        // First tries to find a LanguageEnum value with the same name as the culture value; the
        // switch below covers names that do not match.
        foreach (LanguageEnum language in (LanguageEnum[])Enum.GetValues(typeof(LanguageEnum)))
        {
          if (language.ToString() == selectedCulture.ToString())
          {
            return language;
          }
        }
        switch ((CultureLCIDEnum)selectCultureID)
        {
          case CultureLCIDEnum.Swedish:
            return LanguageEnum.Swedish;

          case CultureLCIDEnum.English:
          case CultureLCIDEnum.EnglishUnitedStates:
          case CultureLCIDEnum.EnglishUnitedKingdom:
          case CultureLCIDEnum.EnglishAustralia:
          case CultureLCIDEnum.EnglishCanada:
          case CultureLCIDEnum.EnglishNewZealand:
          case CultureLCIDEnum.EnglishIreland:
          case CultureLCIDEnum.EnglishSouthAfrica:
          case CultureLCIDEnum.EnglishJamaica:
          case CultureLCIDEnum.EnglishBelize:
          case CultureLCIDEnum.EnglishTrinidad:
            return LanguageEnum.English;

          case CultureLCIDEnum.Czech:
            return LanguageEnum.Czech;

          case CultureLCIDEnum.Danish:
            return LanguageEnum.Danish;

          case CultureLCIDEnum.Dutch:
          case CultureLCIDEnum.DutchBelgium:
            return LanguageEnum.Dutch;

          case CultureLCIDEnum.FrenchStandard:
          case CultureLCIDEnum.FrenchBelgium:
          case CultureLCIDEnum.FrenchCanada:
          case CultureLCIDEnum.FrenchSwitzerland:
          case CultureLCIDEnum.FrenchLuxembourg:
            return LanguageEnum.French;

          case CultureLCIDEnum.GermanStandard:
          case CultureLCIDEnum.GermanSwitzerland:
          case CultureLCIDEnum.GermanAustrian:
          case CultureLCIDEnum.GermanLuxembourg:
          case CultureLCIDEnum.GermanLichtenstein:
            return LanguageEnum.German;

          case CultureLCIDEnum.ItalianStandard:
          case CultureLCIDEnum.ItalianSwitzerland:
            return LanguageEnum.Italian;

          case CultureLCIDEnum.Latvian:
            return LanguageEnum.Latvian;

          case CultureLCIDEnum.NorwegianBokmol:
            return LanguageEnum.Norwegian;

          case CultureLCIDEnum.Polish:
            return LanguageEnum.Polish;

          case CultureLCIDEnum.Russian:
          case CultureLCIDEnum.RussianMoldova:
            return LanguageEnum.Russian;

          case CultureLCIDEnum.SpanishStandard:
          case CultureLCIDEnum.SpanishMexico:
          case CultureLCIDEnum.SpanishGuatemala:
          case CultureLCIDEnum.SpanishCostaRica:
          case CultureLCIDEnum.SpanishPanama:
          case CultureLCIDEnum.SpanishDominicanRepublic:
          case CultureLCIDEnum.SpanishVenezuela:
          case CultureLCIDEnum.SpanishColumbia:
          case CultureLCIDEnum.SpanishPeru:
          case CultureLCIDEnum.SpanishArgentina:
          case CultureLCIDEnum.SpanishEcuador:
          case CultureLCIDEnum.SpanishChile:
          case CultureLCIDEnum.SpanishUruguay:
          case CultureLCIDEnum.SpanishParaguay:
          case CultureLCIDEnum.SpanishBolivia:
          case CultureLCIDEnum.SpanishElSalvador:
          case CultureLCIDEnum.SpanishHonduras:
          case CultureLCIDEnum.SpanishNicaragua:
          case CultureLCIDEnum.SpanishPuertoRico:
            return LanguageEnum.Spanish;

          case CultureLCIDEnum.Chinese:
          case CultureLCIDEnum.ChineseTaiwan:
          case CultureLCIDEnum.ChinesePRC:
          case CultureLCIDEnum.ChineseHongKong:
          case CultureLCIDEnum.ChineseSingapore:
            // Every Chinese variant, including Taiwan and Hong Kong, maps to SimplifiedChinese.
            return LanguageEnum.SimplifiedChinese;
        }
      }
      // Also reached by defined cultures that neither share a name with a language nor appear in
      // the switch.
      return LanguageEnum.English;
    }

    /// <summary>
    /// Returns the LCID according to selectLanguage
    /// </summary>
    /// <param name="selectLanguage">The language to get LCID for</param>
    /// <returns>LCID number. See CultureLCIDEnum</returns>
    public static int GetCultureID(LanguageEnum selectLanguage)
    {
      // default to English in case of error
      CultureLCIDEnum selectedCultureID = CultureLCIDEnum.EnglishUnitedStates;
      // Loop through all cultures defined by CultureLCIDEnum to see if we find an appropriate language to return
      foreach (CultureLCIDEnum language in (CultureLCIDEnum[])Enum.GetValues(typeof(CultureLCIDEnum)))
      {
        if (GetLanguage((int)language) == selectLanguage)
        {
          selectedCultureID = language;
          break;
        }
      }
      // Final check, we never allow to return a culture of "Neutrality"
      if (new CultureInfo((int)selectedCultureID).IsNeutralCulture)
      {
        if (selectedCultureID == CultureLCIDEnum.English)
        {
          selectedCultureID = CultureLCIDEnum.EnglishUnitedStates;
        }
        else
        {
          selectedCultureID = (CultureLCIDEnum)CultureInfo.CreateSpecificCulture(new CultureInfo((int)selectedCultureID).Name).LCID;
        }
      }
      return (int)selectedCultureID;
    }
    #endregion

    /// <summary>
    /// Returns all real languages (that is non-default- and non-database-languages).
    /// </summary>
    /// <returns>All real languages enumerated</returns>
    public static LanguageEnum[] GetRealLanguages()
    {
      // The lock makes sure the list is built only once even when several threads call this
      // together, and all callers then share the same array.
      lock (lockRealLanguages)
      {
        if (realLanguages == null)
        {
          List<LanguageEnum> result = new List<LanguageEnum>();
          foreach (object o in Enum.GetValues(typeof(LanguageEnum)))
          {
            switch ((LanguageEnum)o)
            {
              case LanguageEnum.Default:
              case LanguageEnum.DatabaseLanguage:
                break;
              default:
                result.Add((LanguageEnum)o);
                break;
            }
          }
          // The cached array is returned to every caller, so changing its contents changes what
          // later callers receive.
          realLanguages = result.ToArray();
        }
        return realLanguages;
      }
    }

    private static LanguageEnum[] realLanguages = null;
    private static object lockRealLanguages = new object();

    /// <summary>
    /// Get the gui-friendly name of the language.
    /// </summary>
    /// <param name="language">The language to get for</param>
    /// <returns>The "friendly" name</returns>
    public static string GetMoreFriendlyName(LanguageEnum language)
    {
      string name = language.ToString();
      if (language == LanguageEnum.SimplifiedChinese)
      {
        // Handled separately because the rule below would give "Simplified (Chinese)".
        return "Chinese (Simplified)";
      }
      // Starts at index 1 so the first capital is not counted. Splits before the second capital:
      // "NorwegianBokmal" becomes "Norwegian (Bokmal)"; a name with only one capital is returned
      // unchanged.
      for (int i = 1; i < name.Length; i++)
      {
        if (char.IsUpper(name, i))
        {
          return name.Substring(0, i) + " (" + name.Substring(i) + ")";
        }
      }
      return name;
    }
  }
}
