using UnityEngine;

namespace CS.PlayerPreferences
{
    /// <summary>
    /// A saved preference with a key and a default, kept in the PlayerPrefs.
    /// </summary>
    public abstract class APlayerPref<T>
    {
        /// <summary>
        /// Whether the preferences can be read. The PlayerPrefs are read when the player starts, so
        /// they are ready from then on.
        /// </summary>
        public static bool Ready => true;

        protected readonly string key;
        protected readonly T defaultValue;

        protected APlayerPref(string key, T defaultValue)
        {
            this.key = key;
            this.defaultValue = defaultValue;
        }

        /// <summary>
        /// The saved value, or the default when nothing is saved; setting it saves it.
        /// </summary>
        public abstract T Value { get; set; }
    }

    /// <summary>
    /// A saved string preference.
    /// </summary>
    public class String : APlayerPref<string>
    {
        public String(string key, string defaultValue) : base(key, defaultValue)
        {
        }

        public override string Value
        {
            get => PlayerPrefs.GetString(key, defaultValue);
            set
            {
                PlayerPrefs.SetString(key, value);
                PlayerPrefs.Save();
            }
        }
    }
}
