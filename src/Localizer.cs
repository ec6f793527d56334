/*
 * Keeps a registry of language implementations keyed by LanguageId, tracks the current one and
 * resolves text IDs through it. Static tables map language names and locale codes such as "pt_BR"
 * to LanguageId. An implementation must be registered with AddLanguageImplementation before
 * SetLanguage can select it; Text then forwards to the singleton's current implementation.
 */
using System;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using UnityEngine;

/// <summary>
/// Localizer handling the current language
/// </summary>
public abstract class Localizer : SingletonInitializationBehaviour<Localizer>
{
  #region Language data member

  /// <summary>
  /// Each language owns one bit, so values combine into sets. None has no bits and Everything sets
  /// every bit, unassigned ones included. Polish sits at bit 15 after Ukrainian's 14, and bit
  /// positions must stay unique.
  /// </summary>
  [Flags]
  public enum LanguageId
  {
    None = 0,
    Everything = ~0,
    ChineseSimplified  = 1 << 0,
    ChineseTraditional = 1 << 1,
    Czech              = 1 << 2,
    Dutch              = 1 << 3,
    English            = 1 << 4,
    French             = 1 << 5,
    German             = 1 << 6,
    Italian            = 1 << 7,
    Japanese           = 1 << 8,
    Korean             = 1 << 9,
    Polish             = 1 << 15,
    Portuguese         = 1 << 10,
    Russian            = 1 << 11,
    Spanish            = 1 << 12,
    Turkish            = 1 << 13,
    Ukrainian          = 1 << 14,
  }

  /// <summary>
  /// Keys are lower case because ParseLanguageIdByName lowercases its input with the invariant
  /// culture. Several spellings map to the same language.
  /// </summary>
  private static readonly Dictionary<string, LanguageId> languageLookup = new Dictionary<string, LanguageId>()
  {
    { "chinese", LanguageId.ChineseSimplified },
    { "chinesesimplified", LanguageId.ChineseSimplified },
    { "chinese_simplified", LanguageId.ChineseSimplified },
    { "chinese_traditional", LanguageId.ChineseTraditional },
    { "chinesetraditional", LanguageId.ChineseTraditional },
    { "czeck", LanguageId.Czech },
    { "czech", LanguageId.Czech },
    { "dutch", LanguageId.Dutch },
    { "english", LanguageId.English },
    { "french", LanguageId.French },
    { "german", LanguageId.German },
    { "italian", LanguageId.Italian },
    { "japanese", LanguageId.Japanese },
    { "korean", LanguageId.Korean },
    { "polish", LanguageId.Polish },
    { "portuguese", LanguageId.Portuguese },
    { "russian", LanguageId.Russian },
    { "spanish", LanguageId.Spanish },
    { "turkish", LanguageId.Turkish },
    { "ukrainian", LanguageId.Ukrainian }
  };

  /// <summary>
  /// Keys are a two-letter language code, optionally followed by "_" and a lowercase dialect, in
  /// the form ParseLanguageIdByLocale builds.
  /// </summary>
  private static readonly Dictionary<String, LanguageId> languageKeyLookup = new Dictionary<String, LanguageId>()
  {
    { "zh", LanguageId.ChineseSimplified },
    { "zh_hant", LanguageId.ChineseTraditional },
    { "zh_tw", LanguageId.ChineseTraditional },

    { "cs", LanguageId.Czech },
    { "nl", LanguageId.Dutch },
    { "en", LanguageId.English },
    { "fr", LanguageId.French },
    { "de", LanguageId.German },
    { "it", LanguageId.Italian },
    { "ja", LanguageId.Japanese },
    { "ko", LanguageId.Korean },
    { "pl", LanguageId.Polish },
    { "pt", LanguageId.Portuguese },
    { "ru", LanguageId.Russian },
    { "es", LanguageId.Spanish },
    { "tr", LanguageId.Turkish },
    { "uk", LanguageId.Ukrainian }
  };

  public static bool ParseLanguageIdByName(string languageString, out LanguageId languageId)
  {
    return languageLookup.TryGetValue(languageString.ToLowerInvariant(), out languageId);   
  } 
  
  /// <summary>
  /// Returns the first two characters, e.g. "pt_BR" gives "pt". Strings of two characters or fewer
  /// are returned unchanged.
  /// </summary>
  public static string GetLanguageWithoutDialect(string lang)
  {
    if (lang.Length > 2) 
    {
      return lang.Substring(0, 2);
    }

    return lang;
  }

  /// <summary>
  /// Skips the first three characters, assuming a two-letter code plus one separator: "zh-TW" gives
  /// "TW". Strings of three characters or fewer give empty text.
  /// </summary>
  public static string GetDialect(string lang)
  {
    if (lang.Length > 3) 
    {
      return lang.Substring(3);
    }

    return "";
  }

  /// <summary>
  /// Tries the full locale first, then the language alone. Example: "pt_BR" splits into "pt" and
  /// "br"; "pt_br" is not a key, so a warning is logged and "pt" yields Portuguese. Because "_" is
  /// inserted whatever the original separator was, "zh-TW" still finds "zh_tw".
  /// </summary>
  public static bool ParseLanguageIdByLocale(string locale, out LanguageId languageId)
  {
    string cutLocale = GetLanguageWithoutDialect(locale).ToLowerInvariant();
    string dialect = GetDialect(locale).ToLowerInvariant();

    // skip search by dialect if there is none
    if (!string.IsNullOrWhiteSpace(dialect))
    {
      // look for loc itself e.g. "pt_br"
      if (languageKeyLookup.TryGetValue(cutLocale + "_" + dialect, out languageId))
      {
        return true;
      }

      // if nothgin was found, try the dialect-less locale. && log a warning
      Debug.LogWarning("[Localizer] Dialect code " + dialect + " not fount for language with code " + cutLocale + ". Trying language without dialect");
    }

    if (languageKeyLookup.TryGetValue(cutLocale, out languageId))
      return true;

    // On failure TryGetValue has left languageId at its default, None.
    return false;
  }

  #endregion

  #region Members

  public string prefix_Desktop = "LC_DESKTOP_";
  public string prefix_noStore = "LC_NOSTORE_";
  public string identifierPrefix = "LC_";

  /// <summary>
  /// Holds at most one implementation per LanguageId and is filled only by
  /// AddLanguageImplementation.
  /// </summary>
  private Dictionary<LanguageId, LanguageImplementation> _languages = new Dictionary<LanguageId, LanguageImplementation>();

  public LanguageImplementation CurrentLanguageImplementation { get; private set; }

  public LanguageId CurrentLanguage { get; private set; }

  #endregion

  #region Mutator

  public virtual bool SetLanguage(LanguageId languageID)
  {
    // A failed call keeps the current language, so texts stay in it.
    var implementation = GetLanguageImplementation(languageID);
    if (implementation == null)
    {
      Debug.LogError("Language with ID '" + languageID + "' does not exist");
      return false;
    }

    // The implementation and ID change together, and SetChanged runs only after a successful
    // lookup.
    CurrentLanguageImplementation = implementation;
    CurrentLanguage = languageID;
    SetChanged();
    return true;
  }

  #endregion

  #region Accessors

  public virtual LanguageImplementation GetLanguageImplementation(LanguageId languageID)
  {
    LanguageImplementation implementation;
    if (!_languages.TryGetValue(languageID, out implementation)) return null;
    return implementation;
  }

  #endregion

  #region Methods

  /// <summary>
  /// A duplicate LanguageID is logged and ignored, so the first implementation registered for an ID
  /// is kept.
  /// </summary>
  public void AddLanguageImplementation(LanguageImplementation language)
  {
    try
    {
      _languages.Add(language.LanguageID, language);
    }
    catch (ArgumentException)
    {
      Debug.LogError("Language with ID '" + language.LanguageID + "' exists already");
    }
  }

  /// <summary>
  /// Static entry point. It returns empty text when no singleton instance exists; otherwise it
  /// delegates to the instance's _LocalizeText.
  /// </summary>
  public static string Text(string textID)
  {
    if (!DoesSingletonInstanceExist(false)) return "";
    return instance._LocalizeText(textID);
  }

  /// <summary>
  /// With no current language, logs a warning and returns "ERR: No language set" instead of
  /// throwing.
  /// </summary>
  protected virtual string _LocalizeText(string textID)
  {
    string toReturn;

    if(CurrentLanguageImplementation != null)
    {
      toReturn = CurrentLanguageImplementation.GetText(textID); 
    }
    else
    {
      Debug.LogWarning("No localizer language set");
      toReturn = errorPrefix + ": No language set";
    }

    return toReturn;
  }

  /// <summary>
  /// Tests the prefix only, e.g. with the default "LC_", "LC_MENU" is an identifier and "Menu" is
  /// not.
  /// </summary>
  public bool IsIdentifier(string text)
  {
    return text.StartsWith(identifierPrefix);
  }

  #endregion

  #region Defines

  public const string errorPrefix = "ERR";

  #endregion
}
