/// <summary>
/// Lets a type write and read its own fields through a UnitySerializer.
/// </summary>
public interface ICustomUnitySerialization
{
    void Serialize(UnitySerializer serializer);
    void Deserialize(UnitySerializer serializer);
}
