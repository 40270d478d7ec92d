/*
 * Contract for a type that writes itself to an Amf3Writer through Serialize.
 */
namespace Amf
{
    public interface IAmf3Serializable
    {
        void Serialize(Amf3Writer writer);
    }
}
