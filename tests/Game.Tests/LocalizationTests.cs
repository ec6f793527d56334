/*
 * Checks localization and UI scaling inside a running engine host. Each test builds objects with
 * the base class helpers, advances frames so their components start, and then checks the shown
 * texts, stored preferences or scale values. The language tests rely on the chosen language being
 * saved in PlayerPrefs, so it is still there after the host is reset. MakeLocalizer is shared by
 * both language tests.
 */
using System;
using System.IO;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZALVETIA.Essentials;

namespace Game.Tests
{
    public class LocalizationTests : EngineTest
    {
        /// <summary>
        /// Builds a localizer whose "localisations" field is set to the program's language configs,
        /// so the tests use the same tables the program ships.
        /// </summary>
        internal static ConfigurableLocalizer MakeLocalizer() => Make<ConfigurableLocalizer>("localizer", null, ("localisations", Program.LanguageConfigs()));

        [Fact]
        public void TextsFollowTheSelectedLanguageWhichIsKeptForTheNextStart()
        {
            // The localizer is made first so the selector and the localized text find it when they
            // start.
            MakeLocalizer();
            Make<LanguageSelector>("selector");
            var title = MakeWith<UIText_Localized>("title", typeof(TextMeshProUGUI), ("key", "LC_MENU_TITLE"));
            // Three frames let each component start and apply the chosen language before anything
            // is read.
            Frames(3);
            Assert.Equal("Main menu", title.GetComponent<TextMeshProUGUI>().text);
            // The LC_NOSTORE_ variant of a key wins; an unknown key gives the error text.
            Assert.Equal("Thank you for playing!", Localizer.Text("LC_RATE_APP"));
            Assert.Equal("ERR:LC_NOPE", Localizer.Text("LC_NOPE"));

            // One frame is enough for the text to follow the new language, and the choice is saved
            // by its enum name.
            LanguageSelector.SelectedLanguage = Localizer.LanguageId.German;
            Frames(1);
            Assert.Equal("Hauptmenü", title.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("German", PlayerPrefs.GetString("selectedLanguage"));

            // Resetting with the same data path stands in for a restart; the fresh localizer can
            // only end up in German by reading the saved choice back.
            EngineHost.Reset(DataPath);
            var localizer = MakeLocalizer();
            Make<LanguageSelector>("selector");
            Frames(3);
            Assert.Equal(Localizer.LanguageId.German, localizer.CurrentLanguage);
        }

        [Fact]
        public void ASystemLanguageWithoutATableFallsBackToEnglishWhichIsKept()
        {
            // The start's localizer offers the languages it ships, so a French system falls back to English.
            Application.systemLanguage = SystemLanguage.French;
            // Uses the program's own start scene rather than hand-built objects, so the fallback
            // is checked as shipped.
            Program.BuildStartScene().Load();
            Frames(3);
            Assert.Equal(Localizer.LanguageId.English, LanguageSelector.AutoLanguageId);
            // Asked for a language without a table, the localizer keeps the current one.
            Assert.False(UnityEngine.Object.FindObjectOfType<ConfigurableLocalizer>().SetLanguage(Localizer.LanguageId.French));
            Assert.Equal("Main menu", Localizer.Text("LC_MENU_TITLE"));
        }

        [Fact]
        public void TableReaderSplitsRowsAndCellsAndUnquotes()
        {
            // Two rows split on CRLF; in the second, the quoted cell's doubled quote becomes one
            // quote, leaving three cells. Row indexes start at zero.
            var reader = new TabDelimitedTableReader("A\tone\r\n\"B\"\"x\"\ttwo\tthree");
            Assert.Equal(2, reader.RowCount);
            Assert.Equal(new[] { "B\"x", "two", "three" }, reader.GetRow(1));
        }

        [Fact]
        public void UIScaleFollowsScreenAndPlatformAndReachesTheCanvas()
        {
            Application.platform = RuntimePlatform.Android;
            var scaler = Make<ScreenBasedUIScaler>("scaler");
            var canvas = new GameObject("canvas");
            // The canvas stays inactive while its components are added, so neither component
            // starts until the reference resolution of 1920 is set.
            canvas.SetActive(false);
            var canvasScaler = canvas.AddComponent<CanvasScaler>();
            canvasScaler.referenceResolution = new Vector2(1920, 1080);
            canvas.AddComponent<ScreenBasedCanvasScaler>();
            canvas.SetActive(true);
            Frames(3);
            // A phone's assumed dpi makes 1920 px 15.24 cm wide: 0.524 of the way from small (2) to large (1).
            var expected = Mathf.Lerp(2f, 1f, (15.24f - 10f) / 10f);
            Assert.Equal(expected, scaler.GetScale(ScreenBasedUIScaler.Mode.TextElements), 3);
            Assert.Equal(1920f / expected, canvasScaler.referenceResolution.x, 2);

            // On a desktop player the scale is 1. The width returning to 1920 rather than staying
            // near 1300.8 shows the canvas divides its first reference size, not the value it
            // wrote last.
            Application.platform = RuntimePlatform.LinuxPlayer;
            scaler.UpdateScale();
            Frames(1);
            Assert.Equal(1f, scaler.GetScale(ScreenBasedUIScaler.Mode.VisualElements));
            Assert.Equal(1920f, canvasScaler.referenceResolution.x, 2);
        }
    }
}
