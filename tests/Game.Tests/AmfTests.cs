/*
 * Tests the AMF client against hand-assembled byte packets, in both directions. One test builds an
 * outgoing request from a global header and arguments and compares its serialized bytes with the
 * expected packet. The others feed reply packets to parseResponse and check what reaches the
 * success and fail handlers. Resolver.Resolve walks the decoded values by key or dense index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Amf;
using Xunit;

public class AmfTests
{
    // Hand-written bytes: ints are single bytes, strings their ASCII bytes.
    static byte[] B(params object[] parts)
    {
        var s = new MemoryStream();
        foreach (object p in parts)
        {
            // A boxed int must be unboxed as int before narrowing, because a direct (byte) cast of
            // the object would throw InvalidCastException.
            if (p is string) s.Write(Encoding.ASCII.GetBytes((string)p));
            else s.WriteByte((byte)(int)p);
        }
        return s.ToArray();
    }

    [Fact]
    public void RequestPacketHoldsLatestHeaderAndArgumentsAddedAfterConstruction()
    {
        var old = new Amf3Object();
        old["fbId"] = "0";
        // The second header under the same name replaces this one: the packet below carries one
        // header, with fbId "7".
        AMFRequest.addGlobalHeader("data", false, old);
        var header = new Amf3Object();
        header["fbId"] = "7";
        header["password"] = "p";
        AMFRequest.addGlobalHeader("data", false, header);
        var args = new Amf3Array();
        var request = new AMFRequest("InitService", "initGame", args);
        var empty = new Amf3Array().DenseArray;
        // The arguments go in after the request is built and still appear in the packet, so
        // parsePostData reads the array when it is called.
        args.DenseArray.AddRange(new object[] { empty, "en", empty, "en", 300, true, new Amf3Object(), new Amf3Object() });

        // The URI's length byte lands at offset 65. That is 4 bytes of version and header count,
        // 2+4 for the name, 1 flag byte, 4 for the length, the 25-byte header, 2 for the message
        // count, 2+20 for the target, then the length's high byte at 64.
        byte[] actual = request.parsePostData();

        // The response URI "/N" is a counter: take it from the packet.
        string uri = Encoding.ASCII.GetString(actual, 66, actual[65]);
        Assert.Matches(@"^/\d+$", uri);
        // Inline AMF3 strings are marked by length*2+1, so 9 is a 4-byte name. 1 is the empty name
        // that ends the dynamic members. 300 is 2*128+44, which gives 0x82 0x2C.
        Assert.Equal(B(0, 3, 0, 1,
            0, 4, "data", 0, 0, 0, 0, 25,
            0x11, 0x0A, 0x0B, 1, 9, "fbId", 6, 3, "7", 0x11, "password", 6, 3, "p", 1,
            0, 1,
            0, 20, "InitService.initGame", 0, uri.Length, uri, 0, 0, 0, 26,
            // array of 8: [], "en", object reference 1, string reference 0, 300, true, {}, {} by trait reference 0
            0x11, 9, 17, 1, 9, 1, 1, 6, 5, "en", 9, 2, 6, 0, 4, 0x82, 0x2C, 3, 0x0A, 0x0B, 1, 1, 0x0A, 1, 1), actual);
    }

    [Fact]
    public void OnResultReplyDecodesNestedValuesWithReferences()
    {
        // The packet has version 3, no headers and one message of unknown length (0xFFFFFFFF).
        // 0x11 then switches the body to AMF3.
        byte[] reply = B(0, 3, 0, 0, 0, 1, 0, 11, "/1/onResult", 0, 4, "null", 0xFF, 0xFF, 0xFF, 0xFF, 0x11,
            9, 5,                                               // array #0, 2 dense
            9, "user", 0x0A, 0x0B, 1,                           // object #1, anonymous trait #0
            0x0B, "coins", 4, 5, 9, "name", 6, 5, "ab", 1,
            3, "b", 0x0C, 7, 1, 2, 3,                           // byte array #2
            3, "d", 8, 1, 0x40, 0x8F, 0x40, 0, 0, 0, 0, 0,      // date #3, 1000 ms
            3, "x", 5, 0x3F, 0xF8, 0, 0, 0, 0, 0, 0, 1,         // 1.5, end of associative part
            0x0A, 1, 4, 6, 6, 1,                                // object #4, trait ref 0, string refs 2 = 3
            9, 7, 2, 4, 0xFF, 0xFF, 0xFF, 0xFF, 1,              // array #5, 3 dense, string ref 1 = -1
            0x0A, 8,                                            // reference to object #4
            0x0A, 0x13, 9, "Item", 5, "id", 4, 1,               // typed object #6, trait #1, sealed "id"
            0x0A, 5, 4, 2);                                     // object #7, trait ref 1
        object result = null, failed = null;
        var request = new AMFRequest("S", "m", new Amf3Array());
        request.successHandler += d => result = d;
        request.failHandler += d => failed = d;

        // The second argument is the transport error. Null lets the bytes be parsed, and an
        // onResult target goes to successHandler.
        request.parseResponse(reply, null);

        Assert.Null(failed);
        object c = ((AMFResponse)result).body.Content;
        Assert.Equal(5, Resolver.Resolve(c, "user", "coins"));
        Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])Resolver.Resolve(c, "b"));
        Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc), Resolver.Resolve(c, "d"));
        Assert.Equal(1.5, Resolver.Resolve(c, "x"));
        Assert.Equal("ab", Resolver.Resolve(c, "0", "name"));
        // Four 0xFF bytes read as a 29-bit integer with every bit set, which sign-extends to -1.
        Assert.Equal(-1, Resolver.Resolve(c, "1", "coins"));
        // Object reference 8 is 4 shifted up by one with the low bit clear, so it returns the same
        // instance as object #4.
        Assert.Same(Resolver.Resolve(c, "0"), Resolver.Resolve(c, "1", "0"));
        Assert.Equal(2, Resolver.Resolve(c, "1", "2", "id"));
    }

    [Fact]
    public void ErrorAndOnStatusRepliesGoToFailHandler()
    {
        var request = new AMFRequest("S", "m", new Amf3Array());
        var failed = new List<object>();
        bool succeeded = false;
        request.successHandler += d => succeeded = true;
        request.failHandler += failed.Add;

        // A transport error alone goes to failHandler as its string, so it is failed[0].
        request.parseResponse(null, "404");
        // AMF0 object {level: "error", n: 2.0, a: strict [true], e: ECMA {k: "v"}}
        request.parseResponse(B(0, 3, 0, 0, 0, 1, 0, 11, "/1/onStatus", 0, 4, "null", 0xFF, 0xFF, 0xFF, 0xFF,
            3, 0, 5, "level", 2, 0, 5, "error", 0, 1, "n", 0, 0x40, 0, 0, 0, 0, 0, 0, 0,
            0, 1, "a", 0x0A, 0, 0, 0, 1, 1, 1,
            0, 1, "e", 8, 0, 0, 0, 1, 0, 1, "k", 2, 0, 1, "v", 0, 0, 9,
            0, 0, 9), null);

        // The onStatus target goes to failHandler too, as an AMFResponse whose AMF0 body is
        // decoded.
        Assert.False(succeeded);
        Assert.Equal("404", failed[0]);
        Amf3Wrapper status = ((AMFResponse)failed[1]).body;
        Assert.Equal("error", Resolver.Resolve(status, "level"));
        Assert.Equal(2.0, Resolver.Resolve(status, "n"));
        Assert.Equal(true, Resolver.Resolve(status, "a", "0"));
        Assert.Equal("v", Resolver.Resolve(status, "e", "k"));
    }
}
