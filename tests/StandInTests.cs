/*
 * Runs the client classes against a real StandIn process over HTTP and TCP. StandInShared starts
 * one instance for the whole test class through xUnit's class fixture, and each test signs in
 * afresh against it. It has users ann and bob, a red_cap grant for ann, a world name and a player
 * maximum of 12. Tests that must control who is connected, or need a game server with no recorded
 * join, start a private instance and dispose it at the end. NetClient messages land in an Inbox
 * queue, which Next drains until a given kind shows up.
 */
using Game.Client;
using Game.Shared;

namespace Game.Tests;

/// <summary>One stand-in shared by the tests below; a test that needs players of its own starts its own.</summary>
public sealed class StandInShared : IDisposable
{
    /// <summary>
    /// The name and the --max of 12 are what AskReadsTheServerOverTheWireAndHttp expects back.
    /// </summary>
    public readonly StandInRun Run = StandInRun.Start("--user", "ann:secret", "--user", "bob:hunter2",
        "--grant", "ann:red_cap", "--name", "Test world", "--max", "12");

    public void Dispose() => Run.Dispose();
}

/// <summary>The project's clients (Api, Central, ServerBook, NetClient) against the stand-in servers.</summary>
public class StandInTests(StandInShared shared) : IClassFixture<StandInShared>
{
    readonly StandInRun _run = shared.Run;

    /// <summary>
    /// Fails the test on a login error and returns the Api holding the new token.
    /// </summary>
    async Task<Api> SignedIn(string user, string pass)
    {
        var api = new Api(_run.Api);
        Assert.Null((await api.Login(user, pass)).Error);
        return api;
    }

    [Fact]
    public async Task LoginHandsOutATokenForTheRightPasswordOnly()
    {
        var api = new Api(_run.Api);
        // A failed login leaves Token null.
        Assert.NotNull((await api.Login("ann", "wrong")).Error);
        Assert.Null(api.Token);
        var ok = await api.Login("ann", "secret");
        Assert.Equal("ann", ok.Name);
        Assert.NotNull(api.Token);
    }

    [Fact]
    public async Task MeNamesTheSignedInPlayerAndDropsAnUnknownToken()
    {
        Assert.Equal("ann", (await (await SignedIn("ann", "secret")).Me()).Name);
        // An unknown token yields a session error, and Me clears the token.
        var stale = new Api(_run.Api) { Token = "no-such-token" };
        Assert.Contains("session", (await stale.Me()).Error);
        Assert.Null(stale.Token);
    }

    [Fact]
    public async Task JoinIsRecordedOnlyForAHash()
    {
        var api = await SignedIn("ann", "secret");
        // Any 64-character hex string is recorded; other text gets an error back.
        Assert.Null(await api.Join(new string('A', 64), "some-server"));
        Assert.NotNull(await api.Join("not-a-hash", "some-server"));
    }

    [Fact]
    public async Task SaveAvatarKeepsTheLookInRange()
    {
        // Saving without a session fails; for bob, Top 99 is clamped to the last Avatar.Cloth
        // index while Hair 3 is kept.
        Assert.NotNull((await new Api(_run.Api).SaveAvatar(Avatar.Default())).Error);
        var api = await SignedIn("bob", "hunter2");
        var saved = await api.SaveAvatar(new Avatar { Hair = 3, Top = 99 });
        Assert.True(saved.HasAvatar);
        Assert.Equal(Avatar.Cloth.Length - 1, saved.Avatar!.Top);
        Assert.Equal(3, (await api.Me()).Avatar!.Hair);
    }

    [Fact]
    public async Task CosmeticsOwnOnlyWhatWasGranted()
    {
        var ann = await SignedIn("ann", "secret");
        // ann owns exactly red_cap and may wear it as a hat; bob, granted nothing, owns nothing
        // and is refused.
        Assert.Equal("red_cap", Assert.Single((await ann.Cosmetics()).Owned).Id);
        Assert.Equal("red_cap", (await ann.Cosmetics(new WearRequest { Slot = "hat", Id = "red_cap" })).Wearing["hat"]);
        var bob = await SignedIn("bob", "hunter2");
        Assert.Empty((await bob.Cosmetics()).Owned);
        Assert.NotNull((await bob.Cosmetics(new WearRequest { Slot = "hat", Id = "red_cap" })).Error);
        // A server with no shop answers 404: nothing owned, and no error.
        var noShop = await new Api(_run.Api + "/no-shop") { Token = ann.Token }.Cosmetics();
        Assert.Null(noShop.Error);
        Assert.Empty(noShop.Owned);
    }

    [Fact]
    public async Task StandingShowsARegisteredServerWithoutItsKey()
    {
        // Standing returns the registered server's public view with Key left null, and an unknown
        // id gives an error.
        var reg = await Central.Register(_run.Api, "Ann's world", "ann", "secret");
        var api = new Api(_run.Api);
        var shown = await api.Standing(reg.Id!);
        Assert.Equal("Ann's world", shown!.Name);
        Assert.Null(shown.Key);
        Assert.NotNull((await api.Standing("no-such-server"))!.Error);
    }

    [Fact]
    public async Task RegisterThenBeatRecordsWhoIsOnline()
    {
        var reg = await Central.Register(_run.Api, "Beating", "ann", "secret");
        // Beating with the registered key records 3 online and a seen time; a fresh key that was
        // never registered is refused.
        Assert.True(Central.LooksLikeKey(reg.Key));
        Assert.Equal("ann", reg.Owner);
        var beat = await Central.Beat(_run.Api, reg.Key!, 3, 5080);
        Assert.Equal(3, beat.Online);
        Assert.NotNull(beat.Seen);
        Assert.NotNull((await Central.Beat(_run.Api, Central.NewKey(), 0, 5080)).Error);
    }

    [Fact]
    public async Task AskReadsTheServerOverTheWireAndHttp()
    {
        foreach (var url in new[] { _run.Game, _run.Api })
        {
            var status = await ServerBook.Ask(url);
            Assert.True(status.Up, url);
            Assert.False(status.WrongVersion);
            Assert.Equal(("Test world", 12), (status.Info!.Name, status.Info.Max));
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task NetClientJoinsIsGreetedAndHasItsMessageHandedOn(bool tcp)
    {
        // A private instance makes this player the only one online, so the count is exactly 1.
        using var run = StandInRun.Start("--user", "ann:secret");
        var api = new Api(run.Api);
        await api.Login("ann", "secret");
        using var client = new NetClient(tcp ? run.Game : run.Api, api, "ann");
        Assert.Equal("ann", (await Next(client, "welcome")).Name);
        Assert.Equal(1, (await ServerBook.Ask(run.Api)).Info!.Online);
        client.Send(new NetMsg { T = "chat", Text = "hello" });
        Assert.Equal("hello", (await Next(client, "chat")).Text);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task NetClientIsTurnedAwayWhenNoJoinWasRecordedForTheServer(bool tcp)
    {
        // The join goes to the shared stand-in's central service, the player to another's game server.
        using var other = StandInRun.Start();
        using var client = new NetClient(tcp ? other.Game : other.Api, await SignedIn("ann", "secret"), "ann");
        // Polls Closed every 20 ms for up to 10 seconds, since the refusal arrives asynchronously.
        for (var until = DateTime.UtcNow.AddSeconds(10); client.Closed == null && DateTime.UtcNow < until;) await Task.Delay(20);
        Assert.Contains("join was not recorded", client.Closed);
    }

    static async Task<NetMsg> Next(NetClient client, string kind)
    {
        // Messages of other kinds are dequeued and dropped while waiting; on timeout the message
        // carries the close reason when the connection has dropped.
        for (var until = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < until; await Task.Delay(20))
            while (client.Inbox.TryDequeue(out var m))
                if (m.T == kind) return m;
        throw new TimeoutException(client.Closed ?? $"No {kind} came.");
    }
}
