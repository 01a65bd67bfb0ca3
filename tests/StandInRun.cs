/*
 * Launches the StandIn program through dotnet as a child process on two loopback ports the OS
 * picked. It gathers its stdout and stderr into one buffer and blocks until its HTTP API answers.
 * Tests use Api and Game as base addresses and dispose the run to kill the process; Start is the
 * only way to get an instance.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Game.Tests;

/// <summary>Starts stubs/StandIn as its own process on free loopback ports; Dispose kills it.</summary>
public sealed class StandInRun : IDisposable
{
    readonly Process _process;
    /// <summary>
    /// Filled by two reader callbacks on their own threads, so every append and read takes its
    /// lock.
    /// </summary>
    readonly StringBuilder _said = new();

    public int Port { get; }
    public int GamePort { get; }
    public string Api => $"http://127.0.0.1:{Port}";
    public string Game => $"tcp://127.0.0.1:{GamePort}";

    StandInRun(Process process, int port, int gamePort)
    {
        _process = process;
        Port = port;
        GamePort = gamePort;
    }

    /// <summary>Adds --port and --game-port with free ports, and waits until GET /api/info answers.</summary>
    public static StandInRun Start(params string[] args)
    {
        // Both listeners are held at once, so the two ports differ.
        var free = new[] { new TcpListener(IPAddress.Loopback, 0), new TcpListener(IPAddress.Loopback, 0) };
        // Binding port 0 lets the OS choose a free port; the listeners stop before the child
        // starts so it can bind those ports itself.
        foreach (var l in free) l.Start();
        var ports = free.Select(l => ((IPEndPoint)l.LocalEndpoint).Port).ToArray();
        foreach (var l in free) l.Stop();

        var start = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "StandIn.dll"));
        // Caller arguments follow the port options.
        foreach (var a in new[] { "--port", ports[0].ToString(), "--game-port", ports[1].ToString() }.Concat(args))
            start.ArgumentList.Add(a);
        var run = new StandInRun(Process.Start(start)!, ports[0], ports[1]);
        run._process.OutputDataReceived += (_, e) => { lock (run._said) run._said.AppendLine(e.Data); };
        run._process.ErrorDataReceived += (_, e) => { lock (run._said) run._said.AppendLine(e.Data); };
        run._process.BeginOutputReadLine();
        run._process.BeginErrorReadLine();

        using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
        // Polls every 100 ms for up to 30 seconds, stopping early if the process exits.
        for (var until = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < until && !run._process.HasExited; Thread.Sleep(100))
        {
            try
            {
                // Result wraps a connection failure in AggregateException, which the catch below
                // swallows to keep polling.
                if (http.GetAsync(run.Api + "/api/info").Result.IsSuccessStatusCode) return run;
            }
            catch (AggregateException) { }   // not listening yet
        }
        // On timeout or early exit the process is killed, and its captured output goes into the
        // exception message.
        run.Dispose();
        lock (run._said) throw new InvalidOperationException("The stand-in did not start: " + run._said);
    }

    public void Dispose()
    {
        // Kill throws InvalidOperationException once the process has exited; WaitForExit then
        // makes sure it is gone before the handle is released.
        try { _process.Kill(); } catch (InvalidOperationException) { }   // already gone
        _process.WaitForExit();
        _process.Dispose();
    }
}
