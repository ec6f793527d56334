using UnityEngine;

namespace ZALVETIA.Essentials.Settings
{
    /// <summary>
    /// Caches the pref after its first read. In the editor PlayerPrefs is never touched, so the
    /// value lives only here and a Get before any Set gives the default. Being a struct, each copy
    /// keeps its own cache.
    /// </summary>
    public struct SavedBool
    {
        private bool? value;
        private string name;

        public SavedBool(string name)
        {
            value = null;
            this.name = name;
        }

        public bool Get(bool defaultValue)
        {
            if (!value.HasValue && !Application.isEditor)
            {
                // Stored as 1 or 0. Any nonzero stored int reads as true.
                value = PlayerPrefs.GetInt(name, defaultValue ? 1 : 0) != 0;
            }

            return value ?? defaultValue;
        }
        
        public void Set(bool value)
        {
            // Writes and saves to disk only when the value changes or has not been cached yet.
            if (!this.value.HasValue || this.value.Value != value)
            {
                this.value = value;

                if (!Application.isEditor)
                {
                    PlayerPrefs.SetInt(name, value ? 1 : 0);
                    PlayerPrefs.Save();
                }
            }
        }
    }

    public struct SavedString
    {
        private string value;
        private string name;

        public SavedString(string name)
        {
            value = null;
            this.name = name;
        }

        public string Get(string defaultValue)
        {
            // Null marks "not yet read", so the pref is read once per copy.
            if (value == null && !Application.isEditor)
            {
                value = PlayerPrefs.GetString(name, defaultValue ?? "");
            }

            return value ?? defaultValue;
        }

        public void Set(string value)
        {
            if (this.value != value)
            {
                // Null is stored as an empty string, so a later Get never treats it as unread.
                this.value = value ?? "";

                if(!Application.isEditor)
                {
                    PlayerPrefs.SetString(name, this.value);
                    PlayerPrefs.Save();
                }
            }
        }
    }
}
