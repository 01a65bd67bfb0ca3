/*
 * Exercises the link layer on in-memory streams. It covers the hello a connection opens with and
 * length-limited typed frames. It also covers Seal's paired encryption with ordering per
 * direction, the SHA-256 join hash, a per-key Throttle, and the JSON shape of NetMsg and
 * RecipeInfo through Wire's shared options. No test shares state with another; each builds its own
 * streams, secrets and objects.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Game.Shared;

namespace Game.Tests;

/// <summary>The hello and frames of the link, sealing and the join check, throttling, and the wire's JSON.</summary>
public class WireTests
{
    [Fact]
    public async Task HelloIsReadBackAndAStrangeOneIsRefused()
    {
        // "a.b", 5080 and "1.0" pack into 15 bytes and read back as the same triple.
        var hello = Frames.Hello("a.b", 5080, "1.0");
        Assert.Equal(15, hello.Length);
        Assert.Equal(("a.b", 5080, "1.0"), await Frames.ReadHello(new MemoryStream(hello), default));

        // A 300-character host comes back cut to 255.
        var longHost = new string('h', 300);
        Assert.Equal(new string('h', 255), (await Frames.ReadHello(new MemoryStream(Frames.Hello(longHost, 1, "v")), default))!.Value.Host);
        // Zeroing the first byte, or setting byte 4 past Frames.Protocol, makes ReadHello return
        // null instead of throwing.
        hello[0] = 0;
        Assert.Null(await Frames.ReadHello(new MemoryStream(hello), default));
        hello = Frames.Hello("a.b", 5080, "1.0");
        hello[4] = Frames.Protocol + 1;
        Assert.Null(await Frames.ReadHello(new MemoryStream(hello), default));
    }

    [Fact]
    public async Task FramesReadBackInOrderAndEndCleanlyBetweenThem()
    {
        var s = new MemoryStream();
        await Frames.Write(s, Frames.Request, "ask"u8, default);
        await Frames.Write(s, Frames.End, [], default);
        s.Position = 0;
        var first = (await Frames.Read(s, 100, default))!.Value;
        Assert.Equal((Frames.Request, "ask"), (first.Type, Encoding.ASCII.GetString(first.Payload)));
        Assert.Equal(Frames.End, (await Frames.Read(s, 100, default))!.Value.Type);
        // After the last whole frame, Read returns null rather than throwing.
        Assert.Null(await Frames.Read(s, 100, default));

        // A stream that stops inside a frame throws EndOfStreamException, and a 101-byte payload
        // against a limit of 100 throws InvalidDataException.
        await Assert.ThrowsAsync<EndOfStreamException>(() => Frames.Read(new MemoryStream([1, 0, 0]), 100, default));
        await Assert.ThrowsAsync<InvalidDataException>(() => Frames.Read(new MemoryStream(Frames.Pack(Frames.Data, new byte[101])), 100, default));
    }

    [Fact]
    public void SealedMessagesOpenOnTheOtherSideInOrderOnly()
    {
        // Both sides share one secret; the server flag decides which direction each side seals and
        // which it opens.
        var secret = RandomNumberGenerator.GetBytes(JoinCheck.SecretSize);
        using var server = new Seal(secret, server: true);
        using var client = new Seal(secret, server: false);
        var into = new byte[64];

        var one = client.Close("one"u8);
        var two = client.Close("two"u8);
        // Sealing adds Seal.Extra bytes to the 3-byte message.
        Assert.Equal(3 + Seal.Extra, one.Length);
        Assert.Equal(-1, server.Open(two, into));        // out of order
        Assert.Equal(-1, client.Open(one, into));        // a side cannot open its own
        // Flipping one bit of the last byte must fail the check.
        var forged = (byte[])one.Clone();
        forged[^1] ^= 1;
        Assert.Equal(-1, server.Open(forged, into));
        // A truncated message and an output buffer too small for the plain text are refused as
        // well.
        Assert.Equal(-1, server.Open(one.AsSpan(0, 10), into));
        Assert.Equal(-1, server.Open(one, new byte[2]));
        // None of the refusals used up a number.
        Assert.Equal(3, server.Open(one, into));
        Assert.Equal("one", Encoding.ASCII.GetString(into, 0, 3));
        Assert.Equal(3, server.Open(two, into));
        // The reverse direction keeps its own order: the server's first message opens on the
        // client.
        Assert.Equal(5, client.Open(server.Close("hello"u8), into));
    }

    [Fact]
    public void JoinHashNeedsTheSameOrderOnBothSides()
    {
        byte[] nonce = [1, 2], secret = [3, 4], key = [5];
        // The hash is the upper-case hex SHA-256 of nonce, secret and key joined in that order, so
        // swapping two inputs changes it.
        var hash = JoinCheck.Hash(nonce, secret, key);
        Assert.Equal(Convert.ToHexString(SHA256.HashData([1, 2, 3, 4, 5])), hash);
        Assert.NotEqual(hash, JoinCheck.Hash(secret, nonce, key));
        // LooksLikeHash wants exactly 64 hex digits: 63 digits, a non-hex G, or null all fail.
        Assert.True(JoinCheck.LooksLikeHash(hash));
        Assert.False(JoinCheck.LooksLikeHash(hash[..63]));
        Assert.False(JoinCheck.LooksLikeHash(hash[..63] + "G"));
        Assert.False(JoinCheck.LooksLikeHash(null!));
    }

    [Fact]
    public void ThrottleRefusesPastTheMostAndForgetsWhenFlooded()
    {
        // A limit of 3 lets each key through three times.
        var t = new Throttle(3);
        Assert.Equal(new[] { true, true, true }, new[] { t.Allow("a"), t.Allow("a"), t.Allow("a") });
        Assert.True(t.Over("a"));
        Assert.False(t.Allow("a"));
        Assert.False(t.Over("b"));
        Assert.True(t.Allow("b"));
        // Filling the table with 5000 distinct keys clears it, so "a" is counted afresh.
        for (var i = 0; i < 5000; i++) t.Allow("flood" + i);
        Assert.False(t.Over("a"));                      // the table was cleared
        Assert.True(t.Allow("a"));
    }

    [Fact]
    public void WireLeavesDefaultsOutAndReadsAnyCase()
    {
        // Encoding writes lower-case names and omits fields left at defaults; the dictionary key
        // -5 becomes the string "-5".
        var json = Encoding.UTF8.GetString(Wire.Encode(new NetMsg { T = "pos", X = 1.5f, Fills = new() { [-5] = 0.5f } }));
        Assert.Equal("""{"t":"pos","x":1.5,"fills":{"-5":0.5}}""", json);
        var back = Wire.Decode(Encoding.UTF8.GetBytes(json))!;
        Assert.Equal(("pos", 1.5f, 0.5f), (back.T, back.X, back.Fills![-5]));
        // Decoding matches names in any case, so "PID" fills Pid; a missing t reads as "", and
        // invalid JSON gives null.
        Assert.Equal(("hi", 3), (Wire.Decode("""{"T":"hi","PID":3}"""u8)!.T, Wire.Decode("""{"T":"hi","PID":3}"""u8)!.Pid));
        Assert.Equal("", Wire.Decode("{}"u8)!.T);
        Assert.Null(Wire.Decode("not json"u8));
    }

    [Fact]
    public void RecipesCountUnitsSizeAndCost()
    {
        // A 3-by-1 shape with one empty cell: Units counts the 2 filled cells, Size is 3, and Cost
        // tallies log twice.
        var shaped = new RecipeInfo { W = 3, H = 1, Cells = ["log", "", "log"] };
        Assert.Equal((2, 3), (shaped.Units, shaped.Size));
        Assert.Equal(new Dictionary<string, int> { ["log"] = 2 }, shaped.Cost());
        // Without a shape it is not Shaped, and Units sums the parts, 2 + 3 = 5.
        var five = new RecipeInfo { Parts = new() { ["a"] = 2, ["b"] = 3 }, Cells = [] };
        Assert.Equal((false, 5, 3), (five.Shaped, five.Units, five.Size));
        Assert.Equal((0, 2), (new RecipeInfo().Units, new RecipeInfo().Size));
        Assert.Empty(new RecipeInfo().Cost());

        // Changing Cost's dictionary or the copy's Parts leaves five's Parts untouched.
        five.Cost()["a"] = 9;
        var copy = five.Copy();
        copy.Parts!["a"] = 7;
        Assert.Equal(2, five.Parts["a"]);               // neither the cost nor the copy reaches back

        // An N of 0 is dropped from the JSON and comes back as 1 when read.
        var none = JsonSerializer.Serialize(new RecipeInfo { Id = "r", N = 0 }, Wire.Json);
        Assert.DoesNotContain("\"n\"", none);
        Assert.Equal(1, JsonSerializer.Deserialize<RecipeInfo>(none, Wire.Json)!.N);
    }
}
