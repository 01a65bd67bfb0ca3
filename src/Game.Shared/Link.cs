using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace Game.Shared;

/// <summary>
/// Client side of the link protocol: give it a server address and a reply comes back,
/// over either the wire (TCP, the compact framing in `Frames`) or plain http.
/// </summary>
public static class Link
{
  /// <summary>
  /// Deadlines come only from cancellation tokens. Without this, HttpClient's default timeout would
  /// cut off long streamed downloads.
  /// </summary>
  static readonly HttpClient Http = new() { Timeout = Timeout.InfiniteTimeSpan };

  /// <summary>
  /// Open the wire to a server address. Whatever unrecoverable trouble there may be on
  /// the way (a refused socket, no answer at all) surfaces the same way an unanswered
  /// http request does: a `HttpRequestException` naming it.
  /// </summary>
  public static async Task<TcpClient> Open(string url, CancellationToken ct)
  {
    var (host, port) = ServerAddress.Split(url);
    var tcp = new TcpClient { NoDelay = true };
    try
    {
      using var connect = CancellationTokenSource.CreateLinkedTokenSource(ct);
      // The 8-second cap covers only the connect. The hello write below runs under the caller's
      // token alone.
      connect.CancelAfter(TimeSpan.FromSeconds(8));
      await tcp.ConnectAsync(host, port, connect.Token);
      await tcp.GetStream().WriteAsync(Frames.Hello(host, port, GameInfo.Version), ct);
      return tcp;
    }
    catch (Exception e) when (e is SocketException or IOException)
    {
      tcp.Dispose();
      throw new HttpRequestException("Can't reach the server.", e);
    }
    catch (OperationCanceledException) when (!ct.IsCancellationRequested)
    {
      tcp.Dispose();
      throw new HttpRequestException("The server did not answer.");
    }
    catch
    {
      tcp.Dispose();
      throw;
    }
  }

  public static async Task<Reply> Send(string url, HttpMethod method, string path,
      string? token = null, string? json = null, Stream? into = null,
      Action<int>? progress = null, CancellationToken ct = default)
  {
    // Plain http: one route per request, the reply read as it lands.
    if (!ServerAddress.IsTcp(url))
    {
      using var req = new HttpRequestMessage(method, url + path);
      if (token != null) req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
      if (json != null) req.Content = new StringContent(json, Encoding.UTF8, "application/json");
      using var resp = await Http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct);
      var reply = new Reply { Status = (int)resp.StatusCode };
      await using var body = await resp.Content.ReadAsStreamAsync(ct);
      using var mem = new MemoryStream();
      // Only a successful reply streams into the caller's target, and Body then stays empty. Other
      // replies are buffered into Body so their error text can be read.
      var target = into != null && reply.Ok ? into : mem;
      var buf = new byte[81920];
      for (int n; (n = await body.ReadAsync(buf, ct)) > 0;)
      {
        await target.WriteAsync(buf.AsMemory(0, n), ct);
        progress?.Invoke(n);
      }
      reply.Body = mem.ToArray();
      return reply;
    }
    // The wire: one tunneled request per connection, over the compact framing;
    // into-targets are filled straight off the stream as frames land.
    using var tcp = await Open(url, ct);
    try
    {
      var s = tcp.GetStream();
      var ask = new Frames.Ask { M = method.Method, P = path, T = token, B = json };
      await Frames.Write(s, Frames.Request, JsonSerializer.SerializeToUtf8Bytes(ask, Wire.Json), ct);
      var reply = new Reply();
      using var mem = new MemoryStream();
      while (true)
      {
        // Frame kinds: 2 carries the status, 3 a body chunk, 4 ends the reply. Anything else
        // fails. Each payload is capped at 16 MiB.
        var (head, payload) = await Frames.Read(s, Frames.MaxFromServer, ct)
            ?? throw new HttpRequestException("The server closed the connection.");
        if (head == Frames.Response)
        {
          reply.Status = JsonSerializer.Deserialize<Frames.Answer>(payload, Wire.Json)?.S ?? 0;
          continue;
        }
        if (head == Frames.Data)
        {
          // Ok is checked per chunk, so chunks that arrive before the status frame land in Body,
          // not in the caller's target.
          var target = into != null && reply.Ok ? into : mem;
          await target.WriteAsync(payload, ct);
          progress?.Invoke(payload.Length);
          continue;
        }
        if (head != Frames.End)
          throw new HttpRequestException("Unexpected reply from the server.");
        reply.Body = mem.ToArray();
        return reply;
      }
    }
    catch (Exception e) when (e is IOException or SocketException or InvalidDataException or JsonException)
    {
      throw new HttpRequestException("Lost the connection to the server.", e);
    }
  }

  /// <summary>The simple case: one plain request, cap on how long it may wait.</summary>
  public static async Task<Reply> Send(string url, HttpMethod method, string path,
      string? token, string? json, double seconds)
  {
    using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(seconds));
    // Awaited here rather than returning the task, so the token source is not disposed while the
    // send is still running.
    return await Send(url, method, path, token, json, null, null, cts.Token);
  }
}
