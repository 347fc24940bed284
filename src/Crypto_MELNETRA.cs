using System;
using System.Text;
using System.Security.Cryptography;
using System.Linq;
using System.IO;
using UnityEngine;

/// <summary>
/// This script encrypts and decrypts strings
/// </summary>
public class Crypto_MELNETRA
{
	/// <summary>
	/// The key is the SHA-256 hash of this string, so encryption and decryption must use the same
	/// value.
	/// </summary>
	public static string crypto_melnetra_pass_key = "YOUR_PASS_KEY_HERE"; 

    public static string ENCRYPT(string input)
    {
        // Hash the passkey to get a key (SHA256 returns 256bits == 32bytes)
        byte[] key = SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(crypto_melnetra_pass_key));

        // Get the IV
        byte[] IV = getRandomIV();

        // Create an instance of Symmetric Algorithm. Key and IV is generated automatically.
        Aes aesAlg = Aes.Create();
        aesAlg.Mode = CipherMode.CBC;
        // Set key and IV
        byte[] aesKey = new byte[32];
        // SHA-256 yields exactly 32 bytes, so the whole hash becomes an AES-256 key.
        System.Array.Copy(key, 0, aesKey, 0, 32);
        aesAlg.Key = aesKey;
        // 16 ASCII characters give the 16 bytes AES needs for one block.
        aesAlg.IV = IV; 

        // Create an encryptor to perform the stream transform.
        MemoryStream ms = new MemoryStream();
        ICryptoTransform transform = aesAlg.CreateEncryptor();
        CryptoStream cStream = new CryptoStream(ms, transform, CryptoStreamMode.Write);

        // ASCII turns non-ASCII characters into '?', so only ASCII text comes back unchanged.
        byte[] cleartextBytes = Encoding.ASCII.GetBytes(input);
        byte[] separatorInBytes = Encoding.ASCII.GetBytes("::");

        cStream.Write(cleartextBytes, 0, cleartextBytes.Length);
        // Adds the final padded block, so the ciphertext is a multiple of 16 bytes, e.g. 5 input
        // bytes give 16.
        cStream.FlushFinalBlock();

        byte[] encryptedPasswordBytes = ms.ToArray();

        // Layout is ciphertext, "::", then IV, e.g. 16 + 2 + 16 = 34 bytes before Base64. DECRYPT
        // relies on this fixed order.
        byte[] result = new byte[encryptedPasswordBytes.Length + separatorInBytes.Length + IV.Length];

        for (int i = 0; i < encryptedPasswordBytes.Length; i++)
        {
            result[i] = encryptedPasswordBytes[i];
        }

        for (int i = 0; i < separatorInBytes.Length; i++)
        {
            result[i + encryptedPasswordBytes.Length] = separatorInBytes[i];
        }

        for (int i = 0; i < IV.Length; i++)
        {
            result[i + encryptedPasswordBytes.Length + separatorInBytes.Length] = IV[i];
        }

        ms.Close();
        cStream.Close();

        return Convert.ToBase64String(result, 0, result.Length);
    }

    public static string DECRYPT(string input)
    {
        // Hash the passkey to get a key (SHA256 returns 256bits == 32bytes)
        byte[] key = SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(crypto_melnetra_pass_key));

        // Get the IV
        byte[] IV = getIVForDecryption(input);

        // Create an instance of Symmetric Algorithm. Key and IV is generated automatically.
        Aes aesAlg = Aes.Create();
        // Set encryption mode
        aesAlg.Mode = CipherMode.CBC;
        // Set key and IV
        byte[] aesKey = new byte[32];
        System.Array.Copy(key, 0, aesKey, 0, 32);
        aesAlg.Key = aesKey;
        aesAlg.IV = IV;

        // Create a decryptor to perform the stream transform.
        MemoryStream ms = new MemoryStream();
        ICryptoTransform transform = aesAlg.CreateDecryptor();
        CryptoStream cStream = new CryptoStream(ms, transform, CryptoStreamMode.Write);

        string result = string.Empty;
        try
        {
            // Drops the trailing 18 bytes (2 separator plus 16 IV); the separator is never
            // searched for.
            byte[] passwordBytes = new byte[Convert.FromBase64String(input).Length - (16 + 2)];

            for (int i = 0; i < Convert.FromBase64String(input).Length - (16 + 2); i++)
            {
                passwordBytes[i] = Convert.FromBase64String(input)[i];
            }

            cStream.Write(passwordBytes, 0, passwordBytes.Length);
            cStream.FlushFinalBlock();

            byte[] decryptedMessageBytes = ms.ToArray();
            result = Encoding.ASCII.GetString(decryptedMessageBytes, 0, decryptedMessageBytes.Length);
        }
        catch (Exception ex)
        {
            // On failure the error is logged and an empty string is returned.
            Debug.LogError(ex.Message + ", " + ex.StackTrace);
        }
        finally
        {
            ms.Close();
            cStream.Close();
        }

        return result;
    }

    public static byte[] getRandomIV()
    {
        const string ivChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        byte[] randomBytes = new byte[16];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(randomBytes);
        }
        char[] rVal = new char[16];
        for (int i = 0; i < rVal.Length; i++)
        {
            // Maps each random byte to one of 62 alphanumerics, e.g. 200 % 62 = 14 gives 'o'.
            rVal[i] = ivChars[randomBytes[i] % ivChars.Length];
        }
        return System.Text.Encoding.ASCII.GetBytes(rVal);
    }

    public static byte[] getIVForDecryption(string input)
    {
        byte[] inputBytes = Convert.FromBase64String(input);
        string inputText = Encoding.UTF8.GetString(inputBytes);

        // The IV characters decode unchanged because each one is a single ASCII byte in UTF-8.
        string result = inputText.Substring(inputText.Length - 16, 16);

        return Encoding.ASCII.GetBytes(result);
    }
}
