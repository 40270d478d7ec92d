/*
 * Byte markers that tag the type of each value in the AMF3 encoding, numbered 0 through 12.
 */
namespace Amf
{
    public enum Amf3TypeCode : byte
    {
        Undefined = 0,
        Null = 1,
        False = 2,
        True = 3,
        Integer = 4,
        Number = 5,
        String = 6,
        LegacyXmlDocument = 7,
        Date = 8,
        Array = 9,
        Object = 10,
        Xml = 11,
        ByteArray = 12
    }
}
