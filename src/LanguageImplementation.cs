/*
 * Holds the texts of one language as a dictionary whose keys are trimmed and lower-cased, together
 * with the language flag and the culture built from its short name. Texts come from a
 * tab-delimited table, using the first column as the ID and the second as the text. Lookups are
 * case-insensitive and first try a "no store" variant of the ID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LanguageImplementation {
	private readonly Localizer localizer;
	public Dictionary<string, string> TextDictionary { get; } = new Dictionary<string, string>();
	public Localizer.LanguageId LanguageID { get; }
	public CultureInfo Culture { get; }

	public LanguageImplementation(Localizer localizer, Localizer.LanguageId languageID, string culture) {
		this.localizer = localizer;
		this.LanguageID = languageID;
		this.Culture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
	}

	public void AddText(string textID, string text) {
		if(string.IsNullOrWhiteSpace(textID)) {
			return;
		}
		try {
			var trimmedTextId = textID.Trim();
			// A key that is already present makes Add throw; the catch logs it and the first text
			// is kept.
			TextDictionary.Add(trimmedTextId.ToLowerInvariant(), text);

			// The padded ID is still stored under its trimmed form; the warning only flags the
			// untrimmed source.
			if(textID.Length != trimmedTextId.Length) {
				Debug.LogWarning($"TextID with spaces in language {LanguageID}: '{textID}'");
			}
		} catch(ArgumentException) {
			Debug.LogError($"Duplicate entry in language {LanguageID} with textID '{textID}'");
		}
	}

	public string GetText(string textID) {
		if(string.IsNullOrEmpty(textID)) {
			Debug.LogError("Unknown textID: '" + textID + "'");
			return "";
		}
		// Replaces the first identifierPrefix.Length characters with prefix_noStore; an entry
		// under that key takes priority over the plain ID.
		var noStoreTextId = localizer.prefix_noStore + textID.Substring(localizer.identifierPrefix.Length);
		if(TextDictionary.TryGetValue(noStoreTextId.ToLowerInvariant(), out string text)) {
			return text;
		} else {
			if(!TextDictionary.TryGetValue(textID.ToLowerInvariant(), out text)) {
				// Missing IDs come back as visible "ERR:"-prefixed text instead of null.
				text = "ERR:" + textID;
				Debug.LogError("Unknown textID: '" + textID + "'");
			}
			return text;
		}
	}

	public void ClearTexts() => TextDictionary.Clear();

	internal void LoadTextsFromTabDelimitedTable(string text) {
		var reader = new TabDelimitedTableReader(text);
		for(int i = 0; i < reader.RowCount; i++) {
			var values = reader.GetRow(i);
			// Rows with fewer than two columns are skipped, and columns after the second are
			// ignored.
			if(values.Length >= 2) {
				AddText(values[0], values[1]);
			}
		}
	}
}
