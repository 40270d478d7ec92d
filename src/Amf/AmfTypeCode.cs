/*
 * Byte markers for AMF0 values, numbered 0 through 17. By the AMF format, Amf3Data marks a value
 * that continues in the AMF3 encoding of Amf3TypeCode.
 */
namespace Amf
{
    public enum AmfTypeCode : byte
    {
        Number = 0,
        Boolean = 1,
        String = 2,
        Object = 3,
        MovieClip = 4,
        Null = 5,
        Undefined = 6,
        Reference = 7,
        MixedArray = 8,
        EndOfObject = 9,
        Array = 10,
        Date = 11,
        LongString = 12,
        Unsupported = 13,
        Recordset = 14,
        Xml = 15,
        TypedObject = 16,
        Amf3Data = 17
    }
}
