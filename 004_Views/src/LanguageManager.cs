/*
 * Maps between the stored language setting and .NET cultures. Reads and writes go through
 * AppSettings, and SetLanguage writes, and so saves, only when the value changes. FromCulture and
 * ToCulture cover German, French, Dutch and English; any other culture maps to English, while
 * Default or an unknown value maps back to the current thread's UI culture.
 */
using System.Globalization;
using Views;

public static class LanguageManager
{
  #region Public Static Methods

  /// <summary>
  /// Gets the language setting.
  /// </summary>
  /// <returns>Language corresponding to the selected language</returns>
  public static Language GetLanguage()
  {
    return AppSettings.GetLanguage();
  }

  /// <summary>
  /// Stores the language setting when it differs from the current one.
  /// </summary>
  public static void SetLanguage(Language value)
  {
    if (value != GetLanguage())
    {
      AppSettings.SetLanguage(value);
    }
  }

  /// <summary>
  /// Gets the right language based on a CultureInfo object.
  /// </summary>
  /// <param name="info">Input CultureInfo object.</param>
  /// <returns>Typed counterpart.</returns>
  public static Language FromCulture(CultureInfo info)
  {
    // Matching uses the lower-cased two-letter code, so "de-AT" and "de-DE" both give Deutsch, and
    // "es" falls through to English.
    switch (info.TwoLetterISOLanguageName.ToLower())
    {
      case "de":
        return Language.Deutsch;
      case "fr":
        return Language.Francais;
      case "nl":
        return Language.Nederlands;
      case "en":
      default:
        return Language.English;
    }
  }

  /// <summary>
  /// Gets the culture info object that corresponds to the appropriate language enumeration value.
  /// </summary>
  /// <param name="language">Language enumeration value.</param>
  /// <returns>Typed counterpart.</returns>
  public static CultureInfo ToCulture(Language language)
  {
    switch (language)
    {
      case Language.Deutsch:
        return new CultureInfo("de");
      case Language.Francais:
        return new CultureInfo("fr");
      case Language.Nederlands:
        return new CultureInfo("nl");
      case Language.English:
        return new CultureInfo("en");
      case Language.Default:
      default:
        // Returns the thread's existing culture object, not a new one.
        return System.Threading.Thread.CurrentThread.CurrentUICulture;
    }
  }


  #endregion

}
