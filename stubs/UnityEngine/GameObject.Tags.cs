// Stand-in for UnityEngine.GameObject (continued): look-up by tag.
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        /// <summary>
        /// The first active object with the tag, or null.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => All.FirstOrDefault(g => g.activeInHierarchy && g.CompareTag(tag));
    }
}
