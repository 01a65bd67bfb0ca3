/*
 * Declares the eight named phases, from Waiting through Restarting, as a plain enum.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using Game.Shared;

namespace Game.Launcher;

/// <summary>
/// Waiting is declared first, so it is the default value of any Phase.
/// </summary>
public enum Phase { Waiting, Checking, Downloading, Ready, NoBuild, Offline, Failed, Restarting }
