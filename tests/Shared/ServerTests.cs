/*
 * Tests server address normalization, display and splitting, the server book kept as JSON under a
 * home folder, and the central service's lookup, sibling hosts and keys. A module initializer
 * points SURVIVAL_HOME at a temp folder before ServerBook first reads it. The book test saves any
 * file already there and puts it back. Central.Find gets a dynamic assembly carrying GameApi
 * metadata, to show the order of sources it tries.
 */
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Game.Shared;

namespace Game.Tests;

/// <summary>Typed server addresses, the server book on disk, and the central service's addresses and keys.</summary>
public class ServerTests
{
    /// <summary>
    /// ServerBook.Home is read once from SURVIVAL_HOME, so it is set before any test runs: the
    /// tests' book lives in a temp folder, never the user's.
    /// </summary>
    [ModuleInitializer]
    internal static void TempHome()
        => Environment.SetEnvironmentVariable("SURVIVAL_HOME", Path.Combine(Path.GetTempPath(), "survival-tests-" + Environment.ProcessId));

    /// <summary>
    /// Normalizing lowercases the host, trims spaces and a trailing slash, keeps IPv6 brackets, and
    /// defaults to tcp on 5080. It drops http's default port 80. Other schemes, spaces, user info,
    /// paths, queries, fragments and null are refused.
    /// </summary>
    [Theory]
    [InlineData("Example.COM", "tcp://example.com:5080")]
    [InlineData(" host:5081/ ", "tcp://host:5081")]
    [InlineData("[::1]:5090", "tcp://[::1]:5090")]
    [InlineData("http://Example.com:80", "http://example.com")]
    [InlineData("https://x.org:8443/", "https://x.org:8443")]
    [InlineData(null, null)]
    [InlineData("a b", null)]
    [InlineData("ftp://x", null)]
    [InlineData("http://u@x", null)]
    [InlineData("x/path", null)]
    [InlineData("x?q=1", null)]
    [InlineData("x#f", null)]
    public void ServerAddressesNormalizeOrAreRefused(string? typed, string? normal)
        => Assert.Equal(normal, ServerAddress.Normalize(typed!));

    [Fact]
    public void ServerAddressesDisplaySplitAndTellWhereTheyAre()
    {
        // Any address over 200 characters is refused.
        Assert.Null(ServerAddress.Normalize(new string('a', 201)));
        // Display drops the tcp scheme and the default port but keeps other ports and brackets;
        // http addresses are shown whole without a trailing slash.
        Assert.Equal("host", ServerAddress.Display("tcp://host:5080"));
        Assert.Equal("host:5081", ServerAddress.Display("tcp://host:5081"));
        Assert.Equal("[::1]", ServerAddress.Display("tcp://[::1]:5080"));
        Assert.Equal("http://x:8080", ServerAddress.Display("http://x:8080/"));
        // Split removes IPv6 brackets and fills in 5080 when no port is given.
        Assert.Equal(("::1", 5090), ServerAddress.Split("tcp://[::1]:5090"));
        Assert.Equal(("h", 5080), ServerAddress.Split("tcp://h"));
        // The scheme check is case-sensitive, so it expects an address that is already normalized.
        Assert.False(ServerAddress.IsTcp("TCP://x"));
        // Of these cases only plain http to a non-local host counts as open; https, local tcp and
        // localhost in any case do not.
        Assert.False(ServerAddress.IsOpen("https://example.com"));
        Assert.False(ServerAddress.IsOpen("tcp://[::1]:1"));
        Assert.False(ServerAddress.IsOpen("http://LocalHost:1"));
        Assert.True(ServerAddress.IsOpen("http://example.com"));
    }

    [Fact]
    public void BookLoadsCleanAddsAndStampsPlayed()
    {
        Assert.StartsWith(Path.GetTempPath(), ServerBook.Home);
        var path = ServerBook.FilePath;
        // Any book already in the temp home is saved so the finally block can restore it.
        var before = File.Exists(path) ? File.ReadAllText(path) : null;
        try
        {
            Directory.CreateDirectory(ServerBook.Home);
            File.WriteAllText(path, """
                [{"address":"Example.com"},{"Address":"tcp://EXAMPLE.com:5080","name":"dup"},
                 {"address":"ftp://x","name":"bad"},{"address":"localhost:5081","name":"Mine"}]
                """);
            // Load normalizes each address and reads keys in any case. It drops the duplicate and
            // the refused entry, keeping the first, and names an unnamed entry by its display
            // form.
            var list = ServerBook.Load();
            Assert.Equal(new[] { ("tcp://example.com:5080", "example.com"), ("tcp://localhost:5081", "Mine") },
                list.Select(e => (e.Address, e.Name)));

            // Adding an address already present in another form returns the existing entry and
            // adds nothing.
            Assert.Same(list[0], ServerBook.Add(list, "TCP://EXAMPLE.COM:5080"));
            // A given name is trimmed; without one, the display form is used.
            Assert.Equal("Named", ServerBook.Add(list, "http://h:8080", "  Named ").Name);
            Assert.Equal("h2:5090", ServerBook.Add(list, "tcp://h2:5090").Name);
            ServerBook.Save(list);
            // Played stamps the current UTC time on the matching entry and saves the book; an
            // unknown address leaves the file byte for byte unchanged.
            ServerBook.Played("tcp://localhost:5081");
            var saved = File.ReadAllText(path);
            ServerBook.Played("tcp://nowhere:1");
            Assert.Equal(saved, File.ReadAllText(path));
            var back = ServerBook.Load();
            // Two loaded entries plus two added.
            Assert.Equal(4, back.Count);
            Assert.InRange(back[1].Played!.Value, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            Assert.Null(back[0].Played);

            // A malformed file or a missing file loads as an empty book, not an error.
            File.WriteAllText(path, "{ not a book");
            Assert.Empty(ServerBook.Load());
            File.Delete(path);
            Assert.Empty(ServerBook.Load());
        }
        finally
        {
            if (before != null) File.WriteAllText(path, before);
            else File.Delete(path);
            // The home folder is removed only if nothing else is left in it.
            if (!Directory.EnumerateFileSystemEntries(ServerBook.Home).Any()) Directory.Delete(ServerBook.Home);
        }
    }

    /// <summary>
    /// A bare public host defaults to https with no port, while loopback names default to http on
    /// 5090. An explicit port is kept unless it is the scheme's default. Paths, queries, user info
    /// and other schemes are refused.
    /// </summary>
    [Theory]
    [InlineData("api.Example.com", "https://api.example.com")]
    [InlineData("http://Example.com:80/", "http://example.com")]
    [InlineData("https://x.org:8443", "https://x.org:8443")]
    [InlineData("localhost", "http://localhost:5090")]
    [InlineData("127.0.0.1:6000", "http://127.0.0.1:6000")]
    [InlineData("[::1]", "http://[::1]:5090")]
    [InlineData(null, null)]
    [InlineData("ftp://x", null)]
    [InlineData("x/y", null)]
    [InlineData("http://x?y=1", null)]
    [InlineData("http://u:p@x", null)]
    public void CentralAddressesNormalizeOrAreRefused(string? typed, string? normal)
        => Assert.Equal(normal, Central.Normalize(typed));

    [Fact]
    public void CentralIsFoundGivenThenBuiltInThenLocal()
    {
        // Builds an in-memory assembly whose AssemblyMetadata pair names a built-in central host,
        // with no file to load.
        var meta = new CustomAttributeBuilder(typeof(AssemblyMetadataAttribute).GetConstructor([typeof(string), typeof(string)])!, ["GameApi", "api.example.org"]);
        var built = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("withapi"), AssemblyBuilderAccess.Run, [meta]);
        // A given value that cannot be used falls through to the built-in host, a valid given
        // value wins, and an assembly without the metadata ends at the local default on 5090.
        Assert.Equal("https://api.example.org", Central.Find("not an address", built));
        Assert.Equal("https://given.example", Central.Find("given.example", built));
        Assert.Equal("http://localhost:5090", Central.Find(null, typeof(object).Assembly));
    }

    [Fact]
    public void CentralSiblingsDisplayAndKeys()
    {
        // A sibling swaps the first host label and keeps scheme and port, lowercasing on the way;
        // a local host has no label to swap and comes back unchanged.
        Assert.Equal("https://auth.example.com:8443", Central.AuthOf("https://api.example.com:8443"));
        Assert.Equal("https://updates.example.com", Central.UpdatesOf("https://API.example.com"));
        Assert.Equal("http://localhost:5090", Central.Sibling("http://localhost:5090", "auth"));
        // Display drops the scheme, and text that is not a URL is shown as it is.
        Assert.Equal(("localhost:5090", "x.org", "not a url"), (Central.Display("http://localhost:5090"), Central.Display("https://x.org"), Central.Display("not a url")));

        // Each new key differs from the last and passes the shape check.
        var key = Central.NewKey();
        Assert.True(Central.LooksLikeKey(key));
        Assert.NotEqual(key, Central.NewKey());
        // An uppercased body, a key cut to 50 characters, a cut key ending in 'g', and null are
        // each refused.
        Assert.False(Central.LooksLikeKey("sk_" + key[3..].ToUpperInvariant()));
        Assert.False(Central.LooksLikeKey(key[..50]));
        Assert.False(Central.LooksLikeKey(key[..50] + "g"));
        Assert.False(Central.LooksLikeKey(null));
        // The fingerprint of a fixed text is a fixed string of 64 uppercase hex digits.
        Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", Central.Fingerprint("abc"));
    }
}
