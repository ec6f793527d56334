/*
 * Loads the game's translations from a serialized list of language entries, each pairing a
 * language flag and culture name with a tab-delimited text asset and a flag sprite. Which entries
 * are loaded is filtered by a flags mask, except in the editor, where all entries can be shown. On
 * awake it waits for the base localizer to initialise, registers every available entry as a
 * LanguageImplementation, and switches to English if no language is current yet.
 */
using ZALVETIA.Essentials;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class ConfigurableLocalizer : Localizer {

	[Serializable]
	public class LanguageConfig {
		[SerializeField] private LanguageId languageId;
		[SerializeField] private string _languageShort;
		[SerializeField, FormerlySerializedAs("localizedLanguageName")] private string _localizedLanguageName;
		[SerializeField, FormerlySerializedAs("textFile")] private TextAsset _textFile;
		[SerializeField] private Sprite _flag;

		public LanguageId LanguageId => languageId;
		public string LanguageShort => _languageShort;
		public string LocalizedLanguageName => _localizedLanguageName;
		public TextAsset TextFile => _textFile;
		public Sprite Flag => _flag;

		public bool IsAvailable(LanguageId languageFlags) => languageFlags.HasFlag(LanguageId);

		/// <summary>
		/// Uses LanguageShort as the culture name and fills the new implementation from the whole
		/// text of TextFile.
		/// </summary>
		public LanguageImplementation LoadLanguage(Localizer localizer) {
			var result = new LanguageImplementation(localizer, LanguageId, LanguageShort);
			result.LoadTextsFromTabDelimitedTable(TextFile.text);
			return result;
		}
	}

	[SerializeField] private LanguageConfig[] localisations;
	[SerializeField] private bool showUnsupportedInEditor = true;
	[SerializeField] private LanguageId _availableLanguages = LanguageId.Everything;

	private LanguageConfig[] _availableLocalizations;

	/// <summary>
	/// Tests only the flags mask; it does not check that a matching entry exists in localisations.
	/// </summary>
	public bool LanguageAvailable(LanguageId language) => _availableLanguages.HasFlag(language);
	/// <summary>
	/// Outside the editor the filtered array is built on first access and cached, so later changes
	/// to _availableLanguages are not reflected.
	/// </summary>
	public LanguageConfig[] AvailableLocalizations => (Application.isEditor && showUnsupportedInEditor) ?
			localisations :
			(_availableLocalizations ?? (_availableLocalizations = localisations.Where(x => x.IsAvailable(_availableLanguages)).ToArray()));

	protected override IEnumerable AwakeEx() {
		yield return InitializationBehaviour.WaitAll(base.AwakeEx());

		LoadAvailableLanguages();

		if((CurrentLanguage == LanguageId.None) && GetLanguageImplementation(LanguageId.English) != null) {
			SetLanguage(LanguageId.English);
		}
	}

	/// <summary>
	/// Stops before loading anything if the list is empty, so no language gets registered.
	/// </summary>
	private void LoadAvailableLanguages() {
		if(localisations.Length == 0) {
			Debug.LogError("No languages implemented");
			return;
		}
		foreach(var localization in AvailableLocalizations) {
			AddLanguageImplementation(localization.LoadLanguage(this));
		}
	}
}
