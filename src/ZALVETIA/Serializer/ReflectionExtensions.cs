using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZALVETIA.Serializer {
    /// <summary>
    /// Finds the instance fields and properties of a type that carry an attribute, public and
    /// private, those declared in base classes included (the most derived class first).
    /// </summary>
    public static class ReflectionExtensions {
        private const BindingFlags DeclaredInstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public struct FieldAttributePair<T> where T : Attribute {
            public FieldInfo field;
            public T attribute;
        }

        public struct PropertyAttributePair<T> where T : Attribute {
            public PropertyInfo property;
            public T attribute;
        }

        /// <summary>
        /// inherit is passed to the attribute look-up.
        /// </summary>
        public static IEnumerable<FieldAttributePair<T>> GetFieldsWithAttribute<T>(this Type type, bool inherit = false) where T : Attribute {
            for (var t = type; t != null; t = t.BaseType) {
                foreach (var field in t.GetFields(DeclaredInstanceMembers)) {
                    var attribute = field.GetCustomAttribute<T>(inherit);
                    if (attribute != null)
                        yield return new FieldAttributePair<T> { field = field, attribute = attribute };
                }
            }
        }

        public static IEnumerable<PropertyAttributePair<T>> GetPropertiesWithAttribute<T>(this Type type, bool inherit = false) where T : Attribute {
            for (var t = type; t != null; t = t.BaseType) {
                foreach (var property in t.GetProperties(DeclaredInstanceMembers)) {
                    var attribute = property.GetCustomAttribute<T>(inherit);
                    if (attribute != null)
                        yield return new PropertyAttributePair<T> { property = property, attribute = attribute };
                }
            }
        }
    }
}
