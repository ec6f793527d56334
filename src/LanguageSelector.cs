/*
 * Decides the active language and applies it through the ConfigurableLocalizer. Init first applies
 * the fallback language, waits until player preferences are ready, and then works out an automatic
 * language. The hook, the system language, the fallback and English are tried in that order.
 * SetLanguage then prefers a "lang" command-line parameter, then the stored selection, then the
 * automatic language. The stored preference keeps "None" to mean "follow the automatic language",
 * and the SelectedLanguage setter reapplies the choice at once when an instance exists.
 */
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;
using CS.PlayerPreferences;
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class LanguageSelector : SingletonInitializationBehaviour<LanguageSelector> {

	/// <summary>
	/// Optional async source for the automatic language; CacheAutoLanguageID gives it 2000 ms.
	/// </summary>
	public static Func<Task<Localizer.LanguageId>> LanguageHook = null;

	[Injected] ConfigurableLocalizer configurableLocalizer;

	public static Localizer.LanguageId AutoLanguageId { get; private set; } = Localizer.LanguageId.None;
	[SerializeField] private Localizer.LanguageId fallbackLanguage = Localizer.LanguageId.English;

	private static readonly CS.PlayerPreferences.String selectedLanguage = new CS.PlayerPreferences.String("selectedLanguage", Localizer.LanguageId.None.ToString());

	protected override IEnumerable AwakeEx() {
		yield return InitializationBehaviour.WaitAll(base.AwakeEx(), this.GetService(out configurableLocalizer));
		Init();
	}

	public static Localizer.LanguageId SelectedLanguage {
		get {
			try {
				// Any value that does not parse as a LanguageId is reset to "None" in the
				// preference.
				return (Localizer.LanguageId)Enum.Parse(typeof(Localizer.LanguageId), selectedLanguage.Value);
			} catch(Exception) {
				selectedLanguage.Value = Localizer.LanguageId.None.ToString();
				return Localizer.LanguageId.None;
			}
		}
		set {
			// Choosing the current automatic language stores "None", so the setting keeps
			// following automatic detection later.
			if(value == AutoLanguageId) {
				selectedLanguage.Value = Localizer.LanguageId.None.ToString();
			} else {
				selectedLanguage.Value = value.ToString();
			}
			if(DoesSingletonInstanceExist(false)) {
				instance.SetLanguage();
			}
		}
	}

	private async void Init() {
		// Applied before preferences are ready so that some language is active during the wait.
		_SelectLanguage(this.fallbackLanguage);

		while(!APlayerPref<string>.Ready)
		{
			await Task.Yield();
		}

		await CacheAutoLanguageID();

		SetLanguage();
	}

	private void SetLanguage() {
		string languageFromParam = "";

		// The parameter wins only when it parses to a language that the localizer's mask allows;
		// otherwise the stored selection is tried.
		if(CommandLineHelper.GetParam("lang", ref languageFromParam) && !string.IsNullOrEmpty(languageFromParam) && Localizer.ParseLanguageIdByName(languageFromParam, out var language) && configurableLocalizer.LanguageAvailable(language)) {
			Debug.Log("Set language from command line: " + languageFromParam);
			if(_SelectLanguage(language)) {
				return;
			}
		}

		if(SelectedLanguage != Localizer.LanguageId.None) {
			if(_SelectLanguage(SelectedLanguage)) {
				return;
			}
		}

		_SelectLanguage(AutoLanguageId);
	}

	private async Task CacheAutoLanguageID() {
		if(LanguageHook != null) {
			Localizer.LanguageId hookedLanguage = Localizer.LanguageId.None;
			var languageTask = Task.Run(async () => hookedLanguage = await LanguageHook?.Invoke());
			// Races the hook against a two-second delay; a hook that finishes with None also falls
			// through to system-language detection.
			if(await Task.WhenAny(languageTask, Task.Delay(2000)) == languageTask) {
				if(hookedLanguage != Localizer.LanguageId.None) {
					Debug.Log("[LanguageSelector] Received LanguageID " + hookedLanguage.Quoted() + " from LanguageHook!");
					AutoLanguageId = hookedLanguage;
					return;
				}
			} else {
				Debug.LogError("[LanguageSelector] CacheAutoLanguageID timed out getting language from LanguageHook!");
			}
		}

		string languageName = Application.systemLanguage.ToString();
		if(!string.IsNullOrEmpty(languageName) && Localizer.ParseLanguageIdByName(languageName, out var detectedLanguage) && configurableLocalizer.LanguageAvailable(detectedLanguage)) {
			AutoLanguageId = detectedLanguage;
		} else if(configurableLocalizer.LanguageAvailable(this.fallbackLanguage)) {
			AutoLanguageId = this.fallbackLanguage;
		} else {
			// Chosen without checking the mask, unlike the two branches above.
			AutoLanguageId = Localizer.LanguageId.English;
		}
	}

	private bool _SelectLanguage(Localizer.LanguageId languageId) {
		if(configurableLocalizer.LanguageAvailable(languageId)) {
			configurableLocalizer.SetLanguage(languageId);
			// Called only after a successful switch.
			SetChanged();
			return true;
		} else {
			Debug.Log("Language implementation not found: " + languageId);
			return false;
		}
	}

	[CheatGuiCustomContent]
	private ZALVETIA.Essentials.CheatGui.Cursor ChangeLanguage(ZALVETIA.Essentials.CheatGui.Cursor cursor) {
		foreach(var language in configurableLocalizer.AvailableLocalizations.Select(l => l.LanguageId)) {
			if(GUI.Button(cursor.Allocate(CheatGui.buttonHeight), language.ToString())) {
				// Switches the localizer directly without writing selectedLanguage, so this choice
				// is not stored.
				configurableLocalizer.SetLanguage(language);
			}
		}
		return cursor;
	}
}
