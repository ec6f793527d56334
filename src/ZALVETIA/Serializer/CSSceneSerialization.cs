/*
 * Helpers for scene serialization. One finds, or on request creates, a GameObject with a fixed
 * root name and caches it in a static property. Another builds slash-separated hierarchy paths,
 * and a third reads an optional postfix field from a component by reflection.
 */
using System.Reflection;
using UnityEngine;

namespace ZALVETIA.Serializer {
    public static class CSSceneSerialization {

        internal const string DeserializationRootObjectName = "DeserializationRoot";

        public static GameObject DeserializationRootObject {get;private set;}
        
        public static GameObject GetDeserializationRootObject() {
            return GetDeserializationRootObject(false);
        }
        internal static GameObject GetDeserializationRootObject(bool createIfMissing=false) {
            // The name lookup runs only while the cached reference is null, and Unity's == treats
            // a destroyed object as null, so a destroyed root is searched for again.
            if(DeserializationRootObject == null) {
                DeserializationRootObject = GameObject.Find(DeserializationRootObjectName);
            }
            // The public overload never creates a root; only internal callers passing true get a
            // new one when none is found.
            if(DeserializationRootObject==null & createIfMissing) {
                DeserializationRootObject = new GameObject(DeserializationRootObjectName);
            }
            return DeserializationRootObject;
        }

        /// <summary>
        /// Recurses up the parents from cur to root and appends each name plus a slash. With root
        /// R, child A and grandchild B, B gives "/A/B/" and R itself gives "/". If cur is not root
        /// or below it, the walk reaches a null parent and throws.
        /// </summary>
        public static string GetRelativePathFromOutermostPrefabRoot(GameObject cur, GameObject root) {
            if(root == cur) {
                return "/";
            } else {
                return GetRelativePathFromOutermostPrefabRoot(cur.transform.parent.gameObject, root) + cur.name + "/";
            }
        }
        /// <summary>
        /// Looks for an instance field named "optPostFix", public or not, on the runtime type. The
        /// result is "" when no such field exists, and null if the field holds null.
        /// </summary>
        public static string GetPostFixValue(Component component) {
            var type = component.GetType();
            var postFix = "";
            var optField = type.GetField("optPostFix", 
            BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if(optField!=null) {
                postFix = (string)optField.GetValue(component);
            }
            return postFix;
        }
    }


}
