// Stand-in for the System.Security.Cryptography.ProtectedData package (Windows DPAPI), built into
// the launcher only where the build is not on Windows, where DPAPI does not exist. It is not DPAPI:
// it seals data with AES-GCM under a key file in the user's own folder that only that user may
// read, so what it seals opens for the same user on the same machine and nobody else.
namespace System.Security.Cryptography;

public enum DataProtectionScope { CurrentUser }

public static class ProtectedData
{
    const int NonceSize = 12, TagSize = 16;

    static string KeyFile => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
        ".protected-data.key");

    /// <summary>The user's key, made on first use: 32 random bytes readable by the user alone.</summary>
    static byte[] Key()
    {
        if (!File.Exists(KeyFile))
        {
            try
            {
                using var made = new FileStream(KeyFile, new FileStreamOptions
                {
                    Mode = FileMode.CreateNew, Access = FileAccess.Write,
                    UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite,
                });
                made.Write(RandomNumberGenerator.GetBytes(32));
            }
            catch (IOException) when (File.Exists(KeyFile)) { }   // another process made it first
        }
        return File.ReadAllBytes(KeyFile);
    }

    /// <summary>Nonce, tag and ciphertext; the entropy, if any, must be given again to open it.</summary>
    public static byte[] Protect(byte[] userData, byte[]? optionalEntropy, DataProtectionScope scope)
    {
        var sealedData = new byte[NonceSize + TagSize + userData.Length];
        var nonce = sealedData.AsSpan(0, NonceSize);
        RandomNumberGenerator.Fill(nonce);
        using var aes = new AesGcm(Key(), TagSize);
        aes.Encrypt(nonce, userData, sealedData.AsSpan(NonceSize + TagSize), sealedData.AsSpan(NonceSize, TagSize), optionalEntropy);
        return sealedData;
    }

    /// <summary>Throws CryptographicException for data sealed under another key, or changed since.</summary>
    public static byte[] Unprotect(byte[] encryptedData, byte[]? optionalEntropy, DataProtectionScope scope)
    {
        if (encryptedData.Length < NonceSize + TagSize) throw new CryptographicException("The data is not sealed.");
        var plain = new byte[encryptedData.Length - NonceSize - TagSize];
        using var aes = new AesGcm(Key(), TagSize);
        aes.Decrypt(encryptedData.AsSpan(0, NonceSize), encryptedData.AsSpan(NonceSize + TagSize),
            encryptedData.AsSpan(NonceSize, TagSize), plain, optionalEntropy);
        return plain;
    }
}
