/*
 * Turns values into a flat byte list and reads them back in the same order, for primitives,
 * strings, Unity value types, curves, meshes, lists, arrays and objects that write themselves
 * through ICustomUnitySerialization. Writing appends to byteStream through the static Serialize
 * overloads, and the object-typed Serialize picks one of them via serializerLookup. Reading goes
 * through the ByteArray snapshot with a shared cursor, index, that each Deserialize method
 * advances by the bytes it consumed; Deserialize(Type) picks the reader from
 * switchDeSerialization. No type tags are stored, so a reader must request exactly the types the
 * writer wrote, in the same order. Length prefixes are checked against the remaining bytes before
 * any array is allocated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Allows Serializing AND Deserializing of interfaces/polymorph classes/structs.
/// This is achieved by having a verry "raw" save format of writing bytes
/// </summary>
public class UnitySerializer
{
    /// <summary>
    /// Maps an exact runtime type to the writer overload for it, unboxing the object first. Enums,
    /// lists and ICustomUnitySerialization objects are handled before this lookup, so they need no
    /// entry. A new type needs an entry here and a matching one in switchDeSerialization, with the
    /// same byte order on both sides.
    /// </summary>
    private static Dictionary<Type, Action<UnitySerializer, object>> serializerLookup = new Dictionary<Type, Action<UnitySerializer, object>>()
    {
        { typeof(byte), (serializer, obj) => Serialize(serializer, (byte)obj) },
        { typeof(int), (serializer, obj) => Serialize(serializer, (int)obj) },
        { typeof(uint), (serializer, obj) => Serialize(serializer, (uint)obj) },
        { typeof(float), (serializer, obj) => Serialize(serializer, (float)obj) },
        { typeof(string), (serializer, obj) => Serialize(serializer, (string)obj) },
        { typeof(double), (serializer, obj) => Serialize(serializer, (double)obj) },
        { typeof(bool), (serializer, obj) => Serialize(serializer, (bool)obj) },
        { typeof(Vector3), (serializer, obj) => Serialize(serializer, (Vector3)obj) },
        { typeof(Vector4), (serializer, obj) => Serialize(serializer, (Vector4)obj) },
        { typeof(Vector2), (serializer, obj) => Serialize(serializer, (Vector2)obj) },
        { typeof(Type), (serializer, obj) => Serialize(serializer, (Type)obj) },
        { typeof(Quaternion), (serializer, obj) => Serialize(serializer, (Quaternion)obj) },
        { typeof(AnimationCurve), (serializer, obj) => Serialize(serializer, (AnimationCurve)obj) },
        { typeof(ParticleSystem.MinMaxCurve), (serializer, obj) => Serialize(serializer, (ParticleSystem.MinMaxCurve)obj) },
        { typeof(Color), (serializer, obj) => Serialize(serializer, (Color)obj) },
        { typeof(Rect), (serializer, obj) => Serialize(serializer, (Rect)obj) },
        { typeof(Mesh), (serializer, obj) => Serialize(serializer, (Mesh)obj) },
        { typeof(byte[]), (serializer, obj) => Serialize(serializer, (byte[])obj) },
        { typeof(JointTranslationLimits2D), (serializer, obj) => Serialize(serializer, (JointTranslationLimits2D)obj) },
        { typeof(JointAngleLimits2D), (serializer, obj) => Serialize(serializer, (JointAngleLimits2D)obj) },
        { typeof(JointMotor2D), (serializer, obj) => Serialize(serializer, (JointMotor2D)obj) },
        { typeof(LayerMask), (serializer, obj) => Serialize(serializer, (LayerMask)obj) },
    };

    /// <summary>
    /// Read counterpart of serializerLookup, keyed by the requested type rather than a runtime
    /// type. Each reader must consume exactly the bytes its writer produced, or every later read in
    /// the stream is shifted.
    /// </summary>
    private static Dictionary<Type, Func<UnitySerializer, object>> switchDeSerialization = new Dictionary<Type, Func<UnitySerializer, object>>()
    {
        { typeof(byte), (serializer) => DeserializeByte(serializer) },
        { typeof(int), (serializer) => DeserializeInt(serializer) },
        { typeof(uint), (serializer) => DeserializeUInt(serializer) },
        { typeof(float), (serializer) => DeserializeFloat(serializer) },
        { typeof(string), (serializer) => DeserializeString(serializer) },
        { typeof(double), (serializer) => DeserializeDouble(serializer) },
        { typeof(bool), (serializer) => DeserializeBool(serializer) },
        { typeof(Vector3), (serializer) => DeserializeVector3(serializer) },
        { typeof(Vector4), (serializer) => DeserializeVector4(serializer) },
        { typeof(Vector2), (serializer) => DeserializeVector2(serializer) },
        { typeof(Type), (serializer) => DeserializeType(serializer) },
        { typeof(Quaternion), (serializer) => DeserializeQuaternion(serializer) },
        { typeof(AnimationCurve), (serializer) => DeserializeAnimationCurve(serializer) },
        { typeof(ParticleSystem.MinMaxCurve), (serializer) => DeserializeMinMaxCurve(serializer) },
        { typeof(Color), (serializer) => DeserializeColor(serializer) },
        { typeof(Rect), (serializer) => DeserializeRect(serializer) },
        { typeof(Mesh), (serializer) => DeserializeMesh(serializer) },
        { typeof(byte[]), (serializer) => DeserializeByteArray(serializer) },
        { typeof(JointTranslationLimits2D), (serializer) => DeserializeJointTranslationLimits2D(serializer) },
        { typeof(JointAngleLimits2D), (serializer) => DeserializeJointAngleLimits2D(serializer) },
        { typeof(JointMotor2D), (serializer) => DeserializeJointMotor2D(serializer) },
        { typeof(LayerMask), (serializer) => DeserializeLayerMask(serializer) },
    };

    /// <summary>
    /// Write buffer: every Serialize overload appends to its end, whatever the read cursor is.
    /// </summary>
    private List<byte> byteStream;
    /// <summary>
    /// Cached array copy of byteStream that all readers index into; null until first needed or
    /// after Clear.
    /// </summary>
    private byte[] byteArray;
    public byte[] ByteArray
    {
        get
        {
            // Any append changes Count, so the copy is rebuilt on the next access. For example,
            // after an int is written to an 8-byte stream, Count is 12 against a Length of 8 and
            // the array is rebuilt.
            if (byteArray == null || byteStream.Count != byteArray.Length)
                byteArray = byteStream.ToArray();
            return byteArray;
        }
    }

    /// <summary>
    /// Read cursor into ByteArray, shared by all Deserialize methods; each one adds the number of
    /// bytes it consumed.
    /// </summary>
    int index = 0;

    /// <summary>
    /// Empty instance for writing; byteArray stays null until ByteArray is first read.
    /// </summary>
    public UnitySerializer()
    {
        byteArray = null;
        byteStream = new List<byte>();
    }

    /// <summary>
    /// Instance for reading existing data: the cache starts as the given array and the list holds
    /// its bytes, so further writes append after them.
    /// </summary>
    public UnitySerializer(byte[] data)
    {
        byteArray = data;
        byteStream = new List<byte>(data);
    }

    /// <summary>
    /// Resets buffer, cache and cursor together so the instance can be reused from an empty state.
    /// </summary>
    public void Clear()
    {
        byteStream.Clear();
        byteArray = null;
        index = 0;
    }

    /// <summary>
    /// Writes obj with no type tag; the reader must ask for the same type. Lists are checked first,
    /// then self-writing objects, then enums, then the lookup table, so a type that is both an
    /// IList and ICustomUnitySerialization is written as a list on both sides.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, object obj)
    {
        using (var profile = TordeRelProfiling.Profile("[UnitySerializer] serialize"))
        {
            // A Type's runtime type is an engine-internal subclass, so it is looked up as Type.
            Type objType = obj is Type ? typeof(Type) : obj.GetType();
            // Arrays and List<T> alike are written as an int count followed by each element.
            if (typeof(IList).IsAssignableFrom(objType))
            {
                IList list = obj as IList;
                // The count prefix is what Deserialize reads back to size the array or list.
                Serialize(_instance, list.Count);
                // A null element has no runtime type: the element type's writer stores its null
                // marker (a Mesh's false flag, a byte array's -1).
                Type elemType = objType.IsArray ? objType.GetElementType() : objType.GetGenericArguments().FirstOrDefault();
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] == null && elemType != null && serializerLookup.TryGetValue(elemType, out Action<UnitySerializer, object> serializeNull))
                        serializeNull.Invoke(_instance, null);
                    else
                        Serialize(_instance, list[i]);
                }
                return;
            }

            // Self-writing objects choose their own layout; Deserialize calls their Deserialize on
            // a fresh or given instance.
            if (obj is ICustomUnitySerialization)
            {
                ((ICustomUnitySerialization)obj).Serialize(_instance);
                return;
            }

            profile.Dispose();

            // Enums go through the int writer, so an enum takes four bytes and reads back through
            // DeserializeInt.
            if (objType.IsEnum)
            {
                if (serializerLookup.TryGetValue(typeof(int), out Action<UnitySerializer, object> serializeInt))
                {
                    using (TordeRelProfiling.Profile("[UnitySerializer] serialize action"))
                    {
                        serializeInt.Invoke(_instance, obj);
                    }
                }
                else Debug.LogError("No serialization-function found for type: " + objType);
            }
            else if (serializerLookup.TryGetValue(objType, out Action<UnitySerializer, object> serialize))
            {
                using (TordeRelProfiling.Profile("[UnitySerializer] serialize action"))
                {
                    serialize.Invoke(_instance, obj);
                }
            }
            else Debug.LogError("No serialization-function found for type: " + objType);
        }
    }

    /// <summary>
    /// Reads one value of type t at the cursor and returns it boxed, or null after logging when no
    /// reader exists for t. Nested calls pass resetReadIndex false so they continue from where the
    /// previous value ended.
    /// </summary>
    public static object Deserialize(UnitySerializer _instance, Type t, ICustomUnitySerialization target = null, bool resetReadIndex = false)
    {
        // Rewinds the cursor so reading starts at the first byte of the data.
        if (resetReadIndex)
            _instance.index = 0;

        if (typeof(IList).IsAssignableFrom(t))
        {
            // Arrays are rebuilt with their element type and filled in order; elements are read
            // one by one through this method.
            if (typeof(Array).IsAssignableFrom(t))
            {
                Type elemType = t.GetElementType();
                // MinimumElementSize is 0 for self-writing element types, as they may write no
                // bytes, and 1 otherwise, so the count is checked only as far as the element size
                // can be known.
                int elemCount = CheckLength(_instance, DeserializeInt(_instance), MinimumElementSize(elemType));
                Array array = Array.CreateInstance(elemType, elemCount);
                for (int i = 0; i < elemCount; i++)
                {
                    object deserialized = Deserialize(_instance, elemType, resetReadIndex: false);
                    array.SetValue(deserialized, i);
                }
                return array;
            }
            else
            {
                // Any non-array IList request is answered with a List<T> built from t's generic
                // arguments, and its first argument is taken as the element type.
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(t.GetGenericArguments()));
                Type elemType = t.GetGenericArguments()[0];
                int elemCount = CheckLength(_instance, DeserializeInt(_instance), MinimumElementSize(elemType));
                for (int i = 0; i < elemCount; i++)
                {
                    object deserialized = Deserialize(_instance, elemType, resetReadIndex: false);
                    list.Add(deserialized);
                }
                return list;
            }
        }

        // target is used only for this top-level value; list elements always get fresh instances
        // through their parameterless constructor.
        if (t.GetInterfaces().Any(x => x == typeof(ICustomUnitySerialization)))
        {
            // With a target supplied, the existing object is filled in place instead of a new one
            // being created.
            if (target == null) target = Activator.CreateInstance(t) as ICustomUnitySerialization;
            target.Deserialize(_instance);
            return target;
        }
        else if (t.IsEnum)
        {
            // Enums are read as ints and returned boxed as int, matching the four bytes their
            // writer produced.
            if (switchDeSerialization.TryGetValue(typeof(int), out Func<UnitySerializer, object> enumAction))
                return enumAction.Invoke(_instance);
            else
            {
                Debug.LogError("No deserialization-function found for type: " + t);
                return null;
            }
        }
        else if (switchDeSerialization.TryGetValue(t, out Func<UnitySerializer, object> action))
        {
            // Types found here are read with the fixed size their writer used.
            return action.Invoke(_instance);
        }
        else
        {
            Debug.LogError("No deserialization-function found for type: " + t);
            return null;
        }
    }

    /// <summary>
    /// Eight bytes in the machine's byte order, as BitConverter produces.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, double d)
    {
        _instance.byteStream.AddRange(BitConverter.GetBytes(d));
    }

    /// <summary>
    /// Reads eight bytes at the cursor and advances past them.
    /// </summary>
    public static double DeserializeDouble(UnitySerializer _instance)
    {
        double d = BitConverter.ToDouble(_instance.ByteArray, _instance.index);
        _instance.index += 8;
        return d;
    }

    /// <summary>
    /// A single byte with no prefix.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, byte b)
    {
        _instance.byteStream.Add(b);
    }

    public static byte DeserializeByte(UnitySerializer _instance)
    {
        byte b = _instance.ByteArray[_instance.index];
        _instance.index += 1;
        return b;
    }

    /// <summary>
    /// BitConverter writes a bool as one byte.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, bool b)
    {
        _instance.byteStream.AddRange(BitConverter.GetBytes(b));
    }

    public static bool DeserializeBool(UnitySerializer _instance)
    {
        // Advances by one byte to match the single byte written.
        bool b = BitConverter.ToBoolean(_instance.ByteArray, _instance.index);
        _instance.index += 1;
        return b;
    }

    /// <summary>
    /// Eight bytes: x then y.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, Vector2 v)
    {
        _instance.byteStream.AddRange(GetBytes(v));
    }

    /// <summary>
    /// Reads x then y, four bytes each, mirroring GetBytes(Vector2).
    /// </summary>
    public static Vector2 DeserializeVector2(UnitySerializer _instance)
    {
        Vector2 vector = new Vector2();

        vector.x = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        vector.y = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;

        return vector;
    }

    /// <summary>
    /// Twelve bytes: x, y, z.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, Vector3 v)
    {
        _instance.byteStream.AddRange(GetBytes(v));
    }

    /// <summary>
    /// Reads x, y, z in the order GetBytes(Vector3) wrote them.
    /// </summary>
    public static Vector3 DeserializeVector3(UnitySerializer _instance)
    {
        Vector3 vector = new Vector3();

        vector.x = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        vector.y = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        vector.z = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;

        return vector;
    }

    /// <summary>
    /// Sixteen bytes: x, y, z, w.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, Vector4 v)
    {
        _instance.byteStream.AddRange(GetBytes(v));
    }

    /// <summary>
    /// Reads x, y, z, w, four bytes each.
    /// </summary>
    public static Vector4 DeserializeVector4(UnitySerializer _instance)
    {
        Vector4 vector = new Vector4();
        vector.x = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        vector.y = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        vector.z = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        vector.w = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;

        return vector;
    }

    public static void Serialize(UnitySerializer _instance, Type t)
    {
        // The type is stored by its assembly-qualified name, so types of other assemblies (the
        // engine's) resolve on load; names stored without the assembly still resolve as before for
        // this assembly's and the core library's types.
        string typeName = t.AssemblyQualifiedName;
        Serialize(_instance, typeName);
    }

    /// <summary>
    /// Type.GetType returns null when the stored name does not resolve, so a caller can receive a
    /// null Type.
    /// </summary>
    public static Type DeserializeType(UnitySerializer _instance)
    {
        return Type.GetType(DeserializeString(_instance));
    }

    public static void Serialize(UnitySerializer _instance, string s)
    {
        // The prefix is the character count, and each character is stored as a single byte. For
        // example, "abc" takes 4 + 3 = 7 bytes. A string with a character above 255 is stored as
        // UTF-8 behind its negated byte count instead, so strings stored one byte a character
        // read as before.
        if (s.Any(c => c > 255))
        {
            // For example "€" is a single character above 255; it becomes three UTF-8 bytes behind
            // the prefix -3, seven bytes in all.
            byte[] utf8 = System.Text.Encoding.UTF8.GetBytes(s);
            _instance.byteStream.AddRange(BitConverter.GetBytes(-utf8.Length));
            _instance.byteStream.AddRange(utf8);
            return;
        }
        _instance.byteStream.AddRange(BitConverter.GetBytes(s.Length));
        foreach (char c in s)
            _instance.byteStream.Add((byte)c);
    }

    public static string DeserializeString(UnitySerializer _instance)
    {
        // The minimum size of 1 matches the one byte written per character (or per UTF-8 byte
        // behind a negative prefix).
        int length = DeserializeInt(_instance);
        // A negative prefix marks the UTF-8 form; its magnitude is the byte count, not the
        // character count.
        if (length < 0)
        {
            length = CheckLength(_instance, -length, 1);
            string utf8 = System.Text.Encoding.UTF8.GetString(_instance.ByteArray, _instance.index, length);
            _instance.index += length;
            return utf8;
        }
        length = CheckLength(_instance, length, 1);
        // An empty string has prefix 0 and returns "" without reading further.
        string s = "";

        for (int i = 0; i < length; i++)
        {
            // Each byte maps straight back to the character code it came from, so codes up to 255
            // round-trip.
            s += ((char)_instance.ByteArray[_instance.index]).ToString();
            _instance.index += 1;
        }

        return s;
    }

    /// <summary>
    /// -1 marks null; any other prefix is the byte count. A four-byte array takes eight bytes in
    /// all.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, byte[] b)
    {
        if (b == null)
        {
            _instance.byteStream.AddRange(BitConverter.GetBytes(-1));
            return;
        }

        _instance.byteStream.AddRange(BitConverter.GetBytes(b.Length));
        _instance.byteStream.AddRange(b);
    }

    /// <summary>
    /// Reads the prefix directly instead of through DeserializeInt so -1 can be checked before the
    /// length is validated.
    /// </summary>
    public static byte[] DeserializeByteArray(UnitySerializer _instance)
    {
        int length = BitConverter.ToInt32(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        if (length == -1)
            return null;
        // Throws when the prefix is negative or claims more bytes than remain; the returned count
        // is the same value.
        CheckLength(_instance, length, 1);

        byte[] bytes = new byte[length];
        for (int i = 0; i < length; i++)
        {
            bytes[i] = _instance.ByteArray[_instance.index];
            _instance.index += 1;
        }
        return bytes;
    }

    /// <summary>
    /// Sixteen bytes: x, y, z, w.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, Quaternion q)
    {
        _instance.byteStream.AddRange(GetBytes(q));
    }

    /// <summary>
    /// Components are read back in the order GetBytes(Quaternion) wrote them.
    /// </summary>
    public static Quaternion DeserializeQuaternion(UnitySerializer _instance)
    {
        Quaternion quaternion = new Quaternion();

        quaternion.x = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        quaternion.y = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        quaternion.z = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        quaternion.w = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;

        return quaternion;
    }

    /// <summary>
    /// Four bytes in the machine's byte order.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, float f)
    {
        _instance.byteStream.AddRange(BitConverter.GetBytes(f));
    }

    public static float DeserializeFloat(UnitySerializer _instance)
    {
        float f = BitConverter.ToSingle(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        return f;
    }

    /// <summary>
    /// Four bytes; also used for enums and for every count prefix in this format.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, int i)
    {
        _instance.byteStream.AddRange(BitConverter.GetBytes(i));
    }

    public static int DeserializeInt(UnitySerializer _instance)
    {
        int i = BitConverter.ToInt32(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        return i;
    }

    /// <summary>
    /// Four bytes, read back by DeserializeUInt.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, uint i)
    {
        _instance.byteStream.AddRange(BitConverter.GetBytes(i));
    }

    public static uint DeserializeUInt(UnitySerializer _instance)
    {
        uint i = BitConverter.ToUInt32(_instance.ByteArray, _instance.index);
        _instance.index += 4;
        return i;
    }

    /// <summary>
    /// Layout: key count, then per key time, value, inTangent, outTangent and tangentMode at four
    /// bytes each, then the two wrap modes. Three keys take 4 + 3 × 20 + 8 = 72 bytes.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, AnimationCurve curve)
    {
        Serialize(_instance, curve.keys.Length);

        for (int i = 0; i < curve.keys.Length; i++) {
            Serialize(_instance, curve.keys[i].time);
            Serialize(_instance, curve.keys[i].value);
            Serialize(_instance, curve.keys[i].inTangent);
            Serialize(_instance, curve.keys[i].outTangent);
            Serialize(_instance, curve.keys[i].tangentMode);
        }

        Serialize(_instance, (int)curve.preWrapMode);
        Serialize(_instance, (int)curve.postWrapMode);
    }

    public static AnimationCurve DeserializeAnimationCurve(UnitySerializer _instance)
    {
        AnimationCurve curve = new AnimationCurve();

        // 20 is the five four-byte fields of one key, so the count cannot claim more keys than the
        // remaining bytes hold.
        int length = CheckLength(_instance, DeserializeInt(_instance), 20);

        for (int i = 0; i < length; i++) {
            // C# evaluates arguments left to right, so the four floats are read in the order time,
            // value, inTangent, outTangent they were written.
            Keyframe frame = new Keyframe(DeserializeFloat(_instance), DeserializeFloat(_instance), DeserializeFloat(_instance), DeserializeFloat(_instance));
            frame.tangentMode = DeserializeInt(_instance);
            curve.AddKey(frame);
        }

        // Wrap modes come after all keys, matching the writer.
        curve.preWrapMode = (WrapMode)DeserializeInt(_instance);
        curve.postWrapMode = (WrapMode)DeserializeInt(_instance);

        return curve;
    }

    public static void Serialize(UnitySerializer _instance, ParticleSystem.MinMaxCurve minMaxCurve)
    {
        // Only the multiplier and the max curve are stored. The reader rebuilds the MinMaxCurve
        // from these two values alone. A constant has no curve: its value takes the multiplier's
        // place and -1 the key count's, as -1 marks a null byte array.
        if (minMaxCurve.curveMax == null)
        {
            Serialize(_instance, minMaxCurve.constant);
            Serialize(_instance, -1);
            return;
        }
        // The multiplier comes first, so the reader can take a float before deciding which form
        // follows.
        Serialize(_instance, minMaxCurve.curveMultiplier);
        Serialize(_instance, minMaxCurve.curveMax);
    }

    public static ParticleSystem.MinMaxCurve DeserializeMinMaxCurve(UnitySerializer _instance)
    {
        float mult = DeserializeFloat(_instance);
        // Peeks at the next int without moving the cursor: -1 means a constant, while any other
        // value is the curve's key count and is read again by DeserializeAnimationCurve.
        if (BitConverter.ToInt32(_instance.ByteArray, _instance.index) == -1)
        {
            // The cursor skips only the -1 marker here, as the curve branch leaves it for the
            // curve reader.
            _instance.index += 4;
            return new ParticleSystem.MinMaxCurve(mult);
        }
        AnimationCurve c = DeserializeAnimationCurve(_instance);
        return new ParticleSystem.MinMaxCurve(mult, c);
    }

    /// <summary>
    /// Sixteen bytes in r, g, b, a order.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, Color color)
    {
        Serialize(_instance, color.r);
        Serialize(_instance, color.g);
        Serialize(_instance, color.b);
        Serialize(_instance, color.a);
    }

    public static Color DeserializeColor(UnitySerializer _instance)
    {
        // Left-to-right argument evaluation keeps r, g, b, a in written order.
        return new Color(DeserializeFloat(_instance), DeserializeFloat(_instance), DeserializeFloat(_instance), DeserializeFloat(_instance));
    }

    /// <summary>
    /// Sixteen bytes: x, y, width, height.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, Rect rect)
    {
        Serialize(_instance, rect.x);
        Serialize(_instance, rect.y);
        Serialize(_instance, rect.width);
        Serialize(_instance, rect.height);
    }

    public static Rect DeserializeRect(UnitySerializer _instance)
    {
        // Arguments are read in the written order x, y, width, height.
        return new Rect(DeserializeFloat(_instance), DeserializeFloat(_instance), DeserializeFloat(_instance), DeserializeFloat(_instance));
    }
    
    /// <summary>
    /// Only the int value is stored, four bytes.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, LayerMask layerMask)
    {
        Serialize(_instance, layerMask.value);
    }

    public static LayerMask DeserializeLayerMask(UnitySerializer _instance)
    {
        return new LayerMask { value = DeserializeInt(_instance) };
    }

    /// <summary>
    /// Layout: a bool present flag, then length-prefixed vertices, colors, normals, tangents, uv to
    /// uv4, then the submesh count and per submesh its index count, indices and topology. A null
    /// mesh is the single false byte.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, Mesh mesh)
    {
        if (mesh == null)
        {
            Serialize(_instance, false);
            return;
        }

        // The true flag tells DeserializeMesh that mesh data follows.
        Serialize(_instance, true);
        Serialize(_instance, mesh.vertexCount);
        for (int i = 0; i < mesh.vertexCount; i++)
        {
            Serialize(_instance, mesh.vertices[i]);
        }

        Serialize(_instance, mesh.colors.Length);
        for (int i = 0; i < mesh.colors.Length; i++)
        {
            Serialize(_instance, mesh.colors[i]);
        }

        Serialize(_instance, mesh.normals.Length);
        for (int i = 0; i < mesh.normals.Length; i++)
        {
            Serialize(_instance, mesh.normals[i]);
        }

        Serialize(_instance, mesh.tangents.Length);
        for (int i = 0; i < mesh.tangents.Length; i++)
        {
            Serialize(_instance, mesh.tangents[i]);
        }

        Serialize(_instance, mesh.uv.Length);
        for (int i = 0; i < mesh.uv.Length; i++)
        {
            Serialize(_instance, mesh.uv[i]);
        }

        Serialize(_instance, mesh.uv2.Length);
        for (int i = 0; i < mesh.uv2.Length; i++)
        {
            Serialize(_instance, mesh.uv2[i]);
        }

        Serialize(_instance, mesh.uv3.Length);
        for (int i = 0; i < mesh.uv3.Length; i++)
        {
            Serialize(_instance, mesh.uv3[i]);
        }

        Serialize(_instance, mesh.uv4.Length);
        for (int i = 0; i < mesh.uv4.Length; i++)
        {
            Serialize(_instance, mesh.uv4[i]);
        }

        // Each submesh writes at least its index count and its topology, eight bytes, which the
        // reader's check relies on.
        Serialize(_instance, mesh.subMeshCount);
        for (int i = 0; i < mesh.subMeshCount; i++)
        {
            Serialize(_instance, mesh.GetIndices(i).Length);
            for (int j = 0; j < mesh.GetIndices(i).Length; j++)
            {
                Serialize(_instance, mesh.GetIndices(i)[j]);
            }
            // Topology follows the indices so the reader has both when it calls SetIndices.
            Serialize(_instance, (int)mesh.GetTopology(i));
        }
    }

    /// <summary>
    /// Reads fields in the writer's exact order; each count is checked against the element size (12
    /// for Vector3, 16 for Color and Vector4, 8 for Vector2, 4 for an index).
    /// </summary>
    public static Mesh DeserializeMesh(UnitySerializer _instance)
    {
        if (!DeserializeBool(_instance))
            return null;

        Mesh mesh = new Mesh();

        // For example a count of 10 with only 100 bytes left fails, since 10 × 12 = 120 exceeds
        // 100.
        int verticesLength = CheckLength(_instance, DeserializeInt(_instance), 12);
        Vector3[] vertices = new Vector3[verticesLength];
        for (int i = 0; i < verticesLength; i++)
        {
            vertices[i] = DeserializeVector3(_instance);
        }
        // The vertices are assigned before the per-vertex arrays, because Unity checks those array
        // lengths against the vertex count. More than 65535 vertices need 32-bit indices, which
        // are set first.
        mesh.indexFormat = verticesLength > 65535 ? UnityEngine.Rendering.IndexFormat.UInt32 : UnityEngine.Rendering.IndexFormat.UInt16;
        // With the index format already set, this assignment fixes the vertex count the later
        // arrays are checked against.
        mesh.vertices = vertices;

        int colorLength = CheckLength(_instance, DeserializeInt(_instance), 16);
        Color[] colors = new Color[colorLength];
        for (int i = 0; i < colorLength; i++)
        {
            colors[i] = DeserializeColor(_instance);
        }
        mesh.colors = colors;

        int normalsLength = CheckLength(_instance, DeserializeInt(_instance), 12);
        Vector3[] normals = new Vector3[normalsLength];
        for (int i = 0; i < normalsLength; i++)
        {
            normals[i] = DeserializeVector3(_instance);
        }
        mesh.normals = normals;

        int tangentsLength = CheckLength(_instance, DeserializeInt(_instance), 16);
        Vector4[] tangents = new Vector4[tangentsLength];
        for (int i = 0; i < tangentsLength; i++)
        {
            tangents[i] = DeserializeVector4(_instance);
        }
        mesh.tangents = tangents;

        int uvLength = CheckLength(_instance, DeserializeInt(_instance), 8);
        Vector2[] uv = new Vector2[uvLength];
        for (int i = 0; i < uvLength; i++)
        {
            uv[i] = DeserializeVector2(_instance);
        }
        mesh.uv = uv;

        int uv2Length = CheckLength(_instance, DeserializeInt(_instance), 8);
        Vector2[] uv2 = new Vector2[uv2Length];
        for (int i = 0; i < uv2Length; i++)
        {
            uv2[i] = DeserializeVector2(_instance);
        }
        mesh.uv2 = uv2;

        int uv3Length = CheckLength(_instance, DeserializeInt(_instance), 8);
        Vector2[] uv3 = new Vector2[uv3Length];
        for (int i = 0; i < uv3Length; i++)
        {
            uv3[i] = DeserializeVector2(_instance);
        }
        mesh.uv3 = uv3;

        int uv4Length = CheckLength(_instance, DeserializeInt(_instance), 8);
        Vector2[] uv4 = new Vector2[uv4Length];
        for (int i = 0; i < uv4Length; i++)
        {
            uv4[i] = DeserializeVector2(_instance);
        }
        mesh.uv4 = uv4;

        // 8 is the minimum size of one submesh record: its index count and topology ints.
        int submeshCount = CheckLength(_instance, DeserializeInt(_instance), 8);
        // The submesh count is set before the loop so each SetIndices call targets an existing
        // submesh slot.
        mesh.subMeshCount = submeshCount;
        for (int i = 0; i < submeshCount; i++)
        {
            int indicesLength = CheckLength(_instance, DeserializeInt(_instance), 4);
            int[] indices = new int[indicesLength];
            for (int v = 0; v < indicesLength; v++)
            {
                indices[v] = DeserializeInt(_instance);
            }
            // Topology follows the indices, so the indices must be read first.
            MeshTopology topology = (MeshTopology)DeserializeInt(_instance);
            mesh.SetIndices(indices, topology, i);
        }

        return mesh;
    }

    /// <summary>
    /// Stores the bit count rounded up to whole bytes, then those bytes. Thirteen bits give 13 / 8
    /// = 1, plus 1 for the remainder, so 2 bytes. This overload has no table entry; callers invoke
    /// it directly.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, BitArray bitArray)
    {
        int size = bitArray.Length / 8;
        if (bitArray.Length % 8 != 0)
            size++;
        Serialize(_instance, size);

        byte[] bytes = new byte[size];
        bitArray.CopyTo(bytes, 0);
        // Bytes are written one at a time through the byte overload, so each is one raw byte.
        for(int i = 0; i < bytes.Length; i++)
            Serialize(_instance, bytes[i]);
    }

    public static BitArray DeserializeBitArray(UnitySerializer _instance)
    {
        // Only the byte count is stored, so the BitArray read back has size × 8 bits: thirteen
        // bits written come back as sixteen.
        int size = CheckLength(_instance, DeserializeInt(_instance), 1);
        byte[] bytes = new byte[size];

        for (int i = 0; i < bytes.Length; i++)
            bytes[i] = DeserializeByte(_instance);
        return new BitArray(bytes);
    }

    /// <summary>
    /// Eight bytes: min then max.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, JointTranslationLimits2D jointTranslationLimits2D)
    {
        Serialize(_instance, jointTranslationLimits2D.min);
        Serialize(_instance, jointTranslationLimits2D.max);
    }

    public static JointTranslationLimits2D DeserializeJointTranslationLimits2D(UnitySerializer _instance)
    {
        // Object initializers assign in written order, so min is read before max.
        return new JointTranslationLimits2D { min = DeserializeFloat(_instance), max = DeserializeFloat(_instance) };
    }

    /// <summary>
    /// Eight bytes: min then max.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, JointAngleLimits2D jointAngleLimits2D)
    {
        Serialize(_instance, jointAngleLimits2D.min);
        Serialize(_instance, jointAngleLimits2D.max);
    }

    public static JointAngleLimits2D DeserializeJointAngleLimits2D(UnitySerializer _instance)
    {
        // min is read before max, matching the writer.
        return new JointAngleLimits2D { min = DeserializeFloat(_instance), max = DeserializeFloat(_instance) };
    }

    /// <summary>
    /// Eight bytes: motorSpeed then maxMotorTorque.
    /// </summary>
    public static void Serialize(UnitySerializer _instance, JointMotor2D jointMotor2D)
    {
        Serialize(_instance, jointMotor2D.motorSpeed);
        Serialize(_instance, jointMotor2D.maxMotorTorque);
    }

    public static JointMotor2D DeserializeJointMotor2D(UnitySerializer _instance)
    {
        // Fields are read in the writer's order.
        return new JointMotor2D { motorSpeed = DeserializeFloat(_instance), maxMotorTorque = DeserializeFloat(_instance) };
    }

    /// <summary>
    /// Guards every length-prefixed read: it throws when count is negative or count ×
    /// minElementSize exceeds the bytes left after the cursor, and otherwise returns count
    /// unchanged. It does not move the cursor.
    /// </summary>
    private static int CheckLength(UnitySerializer _instance, int count, int minElementSize)
    {
        // Computed as long so the product with count cannot overflow; for example 200,000,000 × 12
        // would exceed int range.
        long remaining = _instance.ByteArray.Length - _instance.index;
        if (count < 0 || (long)count * minElementSize > remaining)
            throw new IndexOutOfRangeException("Length prefix exceeds available data: " + count);
        return count;
    }

    /// <summary>
    /// Self-writing types may write nothing per element, so only 0 can be assumed for them; every
    /// other element takes at least one byte.
    /// </summary>
    private static int MinimumElementSize(Type elemType)
    {
        return elemType.GetInterfaces().Any(x => x == typeof(ICustomUnitySerialization)) ? 0 : 1;
    }

    /// <summary>
    /// Each float is four bytes, so the list is sized to the exact total of 8; the other helpers
    /// follow the same pattern with 12 and 16.
    /// </summary>
    private static byte[] GetBytes(Vector2 v)
    {
        var l = new List<byte>(8);
        l.AddRange(BitConverter.GetBytes(v.x));
        l.AddRange(BitConverter.GetBytes(v.y));
        return l.ToArray();
    }

    private static byte[] GetBytes(Vector3 v)
    {
        var l = new List<byte>(12);
        l.AddRange(BitConverter.GetBytes(v.x));
        l.AddRange(BitConverter.GetBytes(v.y));
        l.AddRange(BitConverter.GetBytes(v.z));
        return l.ToArray();
    }

    private static byte[] GetBytes(Vector4 v)
    {
        var l = new List<byte>(16);
        l.AddRange(BitConverter.GetBytes(v.x));
        l.AddRange(BitConverter.GetBytes(v.y));
        l.AddRange(BitConverter.GetBytes(v.z));
        l.AddRange(BitConverter.GetBytes(v.w));
        return l.ToArray();
    }

    private static byte[] GetBytes(Quaternion q)
    {
        var l = new List<byte>(16);
        l.AddRange(BitConverter.GetBytes(q.x));
        l.AddRange(BitConverter.GetBytes(q.y));
        l.AddRange(BitConverter.GetBytes(q.z));
        l.AddRange(BitConverter.GetBytes(q.w));
        return l.ToArray();
    }
}
