/// <summary>
/// Request contract: build a URL, give POST body bytes, and handle response bytes together with an
/// error string.
/// </summary>
public interface IRequest
{
    string prepareURL();
    byte[] parsePostData();
    void parseResponse(byte[] data, string error);
}
