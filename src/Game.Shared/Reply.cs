using System.Text.Json;

namespace Game.Shared;

/// <summary>The status and body of one HTTP reply, with the body read as JSON on demand.</summary>
public sealed class Reply
{
    public int Status;
    public byte[] Body = [];
    public bool Ok => Status is >= 200 and < 300;

    public T? Json<T>() where T : class
    {
        try
        {
            // An empty body or malformed JSON gives null. Exceptions other than JsonException
            // still propagate.
            return Body.Length == 0 ? null : JsonSerializer.Deserialize<T>(Body, Wire.Json);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
