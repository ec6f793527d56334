// Stand-in for more of UnityEngine.Application: the system language (English unless the host sets
// another) and the target frame rate (kept as set; -1 is the platform default).
namespace UnityEngine
{
    /// <summary>
    /// The system's language; its name is what the game parses (the languages the game knows, and Unknown).
    /// </summary>
    public enum SystemLanguage
    {
        ChineseSimplified, ChineseTraditional, Czech, Dutch, English, French, German, Italian, Japanese, Korean, Polish,
        Portuguese, Russian, Spanish, Turkish, Ukrainian, Unknown
    }

    public static partial class Application
    {
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static int targetFrameRate { get; set; } = -1;
    }
}
