/*
 * A string-to-string map that Unity can serialize, stored as a list of StringKeyValuePair entries
 * and searched linearly on every access, with ordinal key comparison. Add appends without
 * checking, so duplicate keys can exist, and lookups and Remove then act on the first match only.
 * Reading a missing key through the indexer inserts it with a null value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    [Serializable]
    public class StringKeyValuePair
    {
        public string key;
        public string value;

        public StringKeyValuePair()
        {
        }

        public StringKeyValuePair(string key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }


    [Serializable]
    public class SerializableStringDictionary
    {
        /// <summary>
        /// Keeps insertion order; this list is the only storage, so it is what gets saved.
        /// </summary>
        [SerializeField] private List<StringKeyValuePair> data = new List<StringKeyValuePair>();

        public void Add(string key, string value)
        {
            data.Add(new StringKeyValuePair(key, value));
        }

        public bool Remove(string key)
        {
            int index = data.FindIndex(x => x.key == key);
            if (index >= 0)
            {
                data.RemoveAt(index);
                return true;
            }

            return false;
        }

        public bool ContainsKey(string key)
        {
            return TryGetString(key, out _);
        }

        public bool TryGetString(string key, out string value)
        {
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i].key.Equals(key))
                {
                    value = data[i].value;
                    return true;
                }
            }

            value = null;
            return false;
        }

        public string this[string key]
        {
            get
            {
                // ContainsKey and TryGetString never add; only this getter does, so a miss here
                // grows the list.
                if (!TryGetString(key, out string result))
                {
                    result = null;
                    Add(key, result);
                }

                return result;
            }


            set
            {
                // Overwrites the first entry with this key; later duplicates stay unchanged, and a
                // missing key is appended.
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i].key.Equals(key))
                    {
                        data[i].value = value;
                        return;
                    }
                }

                Add(key, value);
            }
        }
    }
}
