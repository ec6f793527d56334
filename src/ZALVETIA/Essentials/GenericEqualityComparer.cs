/*
 * Compares two values of the same generic type. For value types it picks a comparer once per type,
 * stores it as a typed delegate and reuses it on later calls. Reference types go straight to
 * object.Equals. For a value type, the first call checks the type in a fixed order: nullable or
 * not, primitive, enum, a public static Equals(T, T), then op_Equality. If none of these match, it
 * falls back to comparing hash codes and then calling Equals. The typed overloads at the end are
 * what the primitive branches bind to by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZALVETIA.Essentials
{
    public static class GenericEqualityComparer
    {
        /// <summary>
        /// Typed signature that every cached comparer is bound to, so a cache hit costs one cast
        /// and one call, with no reflection.
        /// </summary>
        private delegate bool Compare<T>(T a, T b);

        /// <summary>
        /// Keyed by the closed value type T, and each value is a Compare&lt;T&gt; for that same T,
        /// which the cast in Equals&lt;T&gt; relies on. Reference types are never stored.
        /// </summary>
        private static readonly Dictionary<Type, Delegate> comparers = new Dictionary<Type, Delegate>();

        public static bool Equals<T>(T a, T b)
        {
            Type type = typeof(T);

            if (!type.IsValueType)
                return object.Equals((object) a, b); // For compiler

            // Cache
            if (comparers.TryGetValue(type, out var comparer))
            {
                return ((Compare<T>) comparer).Invoke(a, b);
            }

            // Non-null only when T is Nullable<U>; U then decides the strategy, and the nullable
            // branch below returns on every path.
            Type notNullableType = Nullable.GetUnderlyingType(type);
            MethodInfo equalsMethod;

            // check nullable
            if (notNullableType != null)
            {
                //is underlying a primitive type?
                if (notNullableType.IsPrimitive)
                {
                    // Binds to the matching nullable overload at the end of this class, e.g. int?
                    // resolves to Equals(int?, int?), where the lifted == treats two nulls as
                    // equal and one null as unequal.
                    MethodInfo staticEq = typeof(GenericEqualityComparer).GetMethod("Equals",
                        BindingFlags.Static | BindingFlags.Public,
                        null,
                        new Type[] { type, type },
                        null);

                    // Reached for a primitive with no overload here; nothing is cached, so every
                    // such call throws again.
                    if (staticEq == null)
                    {
                        throw new NotImplementedException("Equals for nullable Primitive not implemented. DO IT NOW!");
                    }

                    Compare<T> d =
                        (Compare<T>) Delegate.CreateDelegate(typeof(Compare<T>), staticEq);
                    comparers[type] = d;

                    return d.Invoke(a, b);
                }

                //is underlying type an enum?
                if (notNullableType.IsEnum)
                {
                    //If it is small enough, the hash code is the value itself.
                    if (Marshal.SizeOf(Enum.GetUnderlyingType(notNullableType)) <= 4)
                    {
                        // Enums of at most 4 bytes are compared by hash code alone, still
                        // null-aware; larger ones, such as long-based enums, use the
                        // hash-then-Equals comparer below, since two of their values can share a
                        // hash.
                        comparers[type] = new Compare<T>(NullableEnumEquals);
                        return NullableEnumEquals(a, b);
                    }

                    comparers[type] = new Compare<T>(NullableValueTypeEquals);
                    return NullableValueTypeEquals(a, b);
                }

                //is underlying type implementing on own Equals?
                equalsMethod = notNullableType.GetMethod("Equals",
                    BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod,
                    null, new Type[] {type, type}, null);

                if (equalsMethod != null && equalsMethod.ReturnType == typeof(bool))
                {
                    // Matches only a public static Equals on the underlying type whose two
                    // parameters are the nullable type itself; one taking the plain underlying
                    // type does not match here.
                    Compare<T> del = (Compare<T>) Delegate.CreateDelegate(typeof(Compare<T>), equalsMethod);
                    comparers[type] = del;
                    return del.Invoke(a, b);
                }


                comparers[type] = new Compare<T>(NullableValueTypeEquals);
                return NullableValueTypeEquals(a, b);
            }

            //is primitive?
            if (type.IsPrimitive)
            {
                // Same binding as the nullable case, but to the non-nullable overload, e.g. double
                // resolves to Equals(double, double).
                MethodInfo staticEq = typeof(GenericEqualityComparer).GetMethod("Equals",
                    BindingFlags.Static | BindingFlags.Public,
                    null,
                    new Type[] { type, type },
                    null);

                if (staticEq == null)
                {
                    throw new NotImplementedException("Equals for Primitive not implemented. DO IT NOW!");
                }

                Compare<T> d =
                    (Compare<T>) Delegate.CreateDelegate(typeof(Compare<T>), staticEq);
                comparers[type] = d;

                return d.Invoke(a, b);
            }

            //is enum?
            if (type.IsEnum)
            {
                //If it is small enough, the hash code is the value itself.
                if (Marshal.SizeOf(Enum.GetUnderlyingType(type)) <= 4)
                {
                    comparers[type] = new Compare<T>(EnumEquals);
                    return EnumEquals(a, b);
                }

                comparers[type] = new Compare<T>(ValueTypeEquals);
                return ValueTypeEquals(a, b);
            }

            //normal equality for struct
            equalsMethod = type.GetMethod("Equals",
                BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod,
                null,
                new Type[] {type, type},
                null);

            // Only a public static Equals(T, T) returning bool qualifies; the instance
            // Equals(object) that every struct has is not found by this static lookup.
            if (equalsMethod != null && equalsMethod.ReturnType == typeof(bool))
            {
                Compare<T> del = (Compare<T>) Delegate.CreateDelegate(typeof(Compare<T>), equalsMethod);
                comparers[type] = del;
                return del.Invoke(a, b);
            }


            //implements op_equality directly?
            equalsMethod = type.GetMethod("op_Equality",
                BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod,
                null,
                new Type[] {type, type},
                null);

            // Checked after Equals, so a struct that has both uses its static Equals; the delegate
            // calls the == operator method directly.
            if (equalsMethod != null && equalsMethod.ReturnType == typeof(bool))
            {
                Compare<T> del = (Compare<T>) Delegate.CreateDelegate(typeof(Compare<T>), equalsMethod);
                comparers[type] = del;
                return del.Invoke(a, b);
            }

            // Fallback for structs with neither method; it is cached like the others, so the
            // lookups above run once per type.
            comparers[type] = new Compare<T>(ValueTypeEquals);
            return ValueTypeEquals(a, b);
        }

        /// <summary>
        /// Unequal hash codes end the check early. Equal ones still go to Equals(object), which
        /// boxes b, because different values can share a hash.
        /// </summary>
        private static bool ValueTypeEquals<T>(T a, T b)
        {
            if (a.GetHashCode() != b.GetHashCode())
            {
                return false;
            }

            return a.Equals(b);
        }

        /// <summary>
        /// For a Nullable&lt;U&gt;, comparing with null tests HasValue: two empty values are equal,
        /// and one empty with one set value are not.
        /// </summary>
        private static bool NullableValueTypeEquals<T>(T a, T b)
        {
            if (a == null)
                return b == null;
            if (b == null)
                return false;

            if (a.GetHashCode() != b.GetHashCode())
            {
                return false;
            }

            return a.Equals(b);
        }

        /// <summary>
        /// Chosen only for enums of at most 4 bytes, whose distinct values give distinct hash
        /// codes, so equal hashes mean equal values.
        /// </summary>
        private static bool EnumEquals<T>(T a, T b)
        {
            return a.GetHashCode() == b.GetHashCode();
        }

        private static bool NullableEnumEquals<T>(T a, T b)
        {
            if (a == null)
                return b == null;
            if (b == null)
                return false;

            return a.GetHashCode() == b.GetHashCode();
        }


        /// <summary>
        /// The primitive branches of Equals&lt;T&gt; find these by name and exact parameter types,
        /// so each must stay public and static to be bound.
        /// </summary>
        public static bool Equals(bool a, bool b)
        {
            return a == b;
        }

        public static bool Equals(bool? a, bool? b)
        {
            return a == b;
        }

        public static bool Equals(byte a, byte b)
        {
            return a == b;
        }

        public static bool Equals(byte? a, byte? b)
        {
            return a == b;
        }

        public static bool Equals(sbyte a, sbyte b)
        {
            return a == b;
        }

        public static bool Equals(sbyte? a, sbyte? b)
        {
            return a == b;
        }

        public static bool Equals(char a, char b)
        {
            return a == b;
        }

        public static bool Equals(char? a, char? b)
        {
            return a == b;
        }

        public static bool Equals(short a, short b)
        {
            return a == b;
        }

        public static bool Equals(short? a, short? b)
        {
            return a == b;
        }

        public static bool Equals(ushort a, ushort b)
        {
            return a == b;
        }

        public static bool Equals(ushort? a, ushort? b)
        {
            return a == b;
        }

        public static bool Equals(int a, int b)
        {
            return a == b;
        }

        public static bool Equals(int? a, int? b)
        {
            return a == b;
        }

        public static bool Equals(uint a, uint b)
        {
            return a == b;
        }

        public static bool Equals(uint? a, uint? b)
        {
            return a == b;
        }

        public static bool Equals(long a, long b)
        {
            return a == b;
        }

        public static bool Equals(long? a, long? b)
        {
            return a == b;
        }

        public static bool Equals(ulong a, ulong b)
        {
            return a == b;
        }

        public static bool Equals(ulong? a, ulong? b)
        {
            return a == b;
        }

        /// <summary>
        /// Both the plain and the lifted == follow IEEE rules: NaN never equals itself, and 0.0
        /// equals -0.0.
        /// </summary>
        public static bool Equals(float a, float b)
        {
            return a == b;
        }

        public static bool Equals(float? a, float? b)
        {
            return a == b;
        }

        public static bool Equals(double a, double b)
        {
            return a == b;
        }

        public static bool Equals(double? a, double? b)
        {
            return a == b;
        }

        public static bool Equals(decimal a, decimal b)
        {
            return a == b;
        }

        public static bool Equals(decimal? a, decimal? b)
        {
            return a == b;
        }
    }
}
