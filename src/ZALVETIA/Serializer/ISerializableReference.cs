/*
 * Contract for objects that expose a settable integer reference ID.
 */
namespace ZALVETIA.Serializer {
    public interface ISerializableReference {
        int RefID {get;set;}
    }
}
