/*
 * Keeps its GameObject alive across scene loads and, when the flag is set, wraps the object's name
 * in square brackets.
 */
using UnityEngine;

namespace ZALVETIA.Essentials
{
    public class Persistent : MonoBehaviour
    {
        public bool useNameConventionWithBrackets = true;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            if (useNameConventionWithBrackets)
            {
                gameObject.name = GetPersistentGameObjectName(gameObject);
            }
        }

        public static string GetPersistentGameObjectName(GameObject go)
        {
            // A null or empty name becomes [], and a name already starting with [ is kept as it
            // is.
            if (string.IsNullOrEmpty(go.name) || go.name[0] != '[')
                return '[' + go.name + ']';
            return go.name;
        }
    }
}
