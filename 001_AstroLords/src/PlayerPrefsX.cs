/*
 * PlayerPrefs strings kept encrypted with a password (AES, with the key and IV derived from the
 * password); what is stored is the Base64 of the cipher text. A value that is missing, or that
 * cannot be read with the password, reads as the empty string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class PlayerPrefsX
{
    private static readonly byte[] Salt = Encoding.UTF8.GetBytes("PlayerPrefsX.EncryptedString");
    private const int KeyDerivationIterations = 1000;

    public static void SetEncryptedString(string key, string value, string password)
    {
        using (Aes aes = createAes(password))
        using (MemoryStream stored = new MemoryStream())
        {
            using (CryptoStream crypto = new CryptoStream(stored, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                byte[] plain = Encoding.UTF8.GetBytes(value ?? string.Empty);
                crypto.Write(plain, 0, plain.Length);
            }
            PlayerPrefs.SetString(key, Convert.ToBase64String(stored.ToArray()));
        }
    }

    public static string GetEncryptedString(string key, string password)
    {
        string stored = PlayerPrefs.GetString(key, string.Empty);
        if (string.IsNullOrEmpty(stored))
        {
            return string.Empty;
        }

        try
        {
            using (Aes aes = createAes(password))
            using (MemoryStream cipher = new MemoryStream(Convert.FromBase64String(stored)))
            using (CryptoStream crypto = new CryptoStream(cipher, aes.CreateDecryptor(), CryptoStreamMode.Read))
            using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
        catch (FormatException)
        {
            return string.Empty;
        }
        catch (CryptographicException)
        {
            return string.Empty;
        }
    }

    private static Aes createAes(string password)
    {
        Aes aes = Aes.Create();
        using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(password ?? string.Empty, Salt, KeyDerivationIterations))
        {
            aes.Key = derived.GetBytes(32);
            aes.IV = derived.GetBytes(16);
        }
        return aes;
    }
}
