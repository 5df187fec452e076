/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, producing and accepting
 * Base64 text. Both directions read the shared static key and IV, so InitDefaultKeyIV must run
 * first (Global.Init calls it); otherwise assigning the null key throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class AES
{
    private static byte[] KeyByte;
    private static byte[] IVByte;
    public static void InitDefaultKeyIV()
    {
        // Each string encodes to 16 UTF-8 bytes, which gives a 128-bit key and the 16-byte IV that
        // CBC needs. A length AES does not accept would make the Key or IV setter throw.
        KeyByte = Encoding.UTF8.GetBytes("abcdefghijklmnop");
        IVByte = Encoding.UTF8.GetBytes("0000000000000000");
    }
    public static string EncryptString(string plainText)
    {
        string encrypted;

        using (Aes aes = Aes.Create())
        {
            aes.Key = KeyByte;
            aes.IV = IVByte;
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CBC;

            ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    // Disposing the writer closes the CryptoStream, which writes the final padded
                    // block. Reading the MemoryStream before this point would lose that block.
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }
                    // ToArray still works after the CryptoStream has closed the MemoryStream.
                    encrypted = Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
        }
        return encrypted;
    }

    public static string DecryptString(string cipherText)
    {
        string decrypted = null;
        using (Aes aes = Aes.Create())
        {
            aes.Key = KeyByte;
            aes.IV = IVByte;
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CBC;

            ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

            // Invalid Base64 throws FormatException here. A wrong key or altered bytes usually
            // fail with a CryptographicException when the padding is removed.
            using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        // The reader decodes UTF-8 by default, which matches the StreamWriter
                        // default used by EncryptString.
                        decrypted = srDecrypt.ReadToEnd();
                    }
                }
            }
        }
        return decrypted;
    }
}
