/*
 * Contract for a type that writes itself to an AmfWriter through Serialize.
 */
namespace Amf
{
	public interface IAmfSerializable
	{
		void Serialize(AmfWriter writer);
	}
}
