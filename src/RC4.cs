/*
 * RC4 stream cipher over bytes, with string wrappers that UTF-8 encode the key and Base64 encode
 * the ciphertext. EncryptInitalize builds the key-scheduled permutation, and EncryptOutput XORs
 * each data byte with the next keystream byte, so running it again with the same key decrypts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public static class RC4
{
    static Encoding enc = Encoding.UTF8;
    static Func<int, byte> be;

    public static string Encrypt(string key, string data)
    {
        return Convert.ToBase64String(RC4.Encrypt(enc.GetBytes(key), enc.GetBytes(data)));
    }

    public static string Decrypt(string key, string data)
    {
        return enc.GetString(RC4.Encrypt(enc.GetBytes(key), Convert.FromBase64String(data)));
    }

    // main
    public static byte[] Encrypt(byte[] key, byte[] data)
    {
        return RC4.EncryptOutput(key, data).ToArray();
    }

    public static byte[] Decrypt(byte[] key, byte[] data)
    {
        return RC4.EncryptOutput(key, data).ToArray();
    }

    private static byte[] EncryptInitalize(byte[] key)
    {
        byte[] s = Enumerable.Range(0, 256)
          .Select(i => (byte)i)
          .ToArray();

        // Key schedule: j adds s[i] and the key byte at i modulo the key length; an empty key
        // makes that modulo throw DivideByZeroException.
        for (int i = 0, j = 0; i < 256; i++)
        {
            j = (j + key[i % key.Length] + s[i]) & 255;

            RC4.Swap(s, i, j);
        }

        return s;
    }

    private static IEnumerable<byte> EncryptOutput(byte[] key, IEnumerable<byte> data)
    {
        byte[] s = RC4.EncryptInitalize(key);
        int i = 0;
        int j = 0;

        // Lazy Select capturing i, j and s; ToArray in the callers runs it once, advancing the
        // keystream one step per byte.
        return data.Select((b) =>
        {
            i = (i + 1) & 255;
            j = (j + s[i]) & 255;

            RC4.Swap(s, i, j);

            return (byte)(b ^ s[(s[i] + s[j]) & 255]);
        });
    }

    private static void Swap(byte[] s, int i, int j)
    {
        byte c = s[i];

        s[i] = s[j];
        s[j] = c;
    }
}
