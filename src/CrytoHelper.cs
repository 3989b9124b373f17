/*
 * Builds one DES provider on first use and hands out streams that encrypt on write or decrypt on
 * read over a caller's stream.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class CrytoHelper
{
    static CrytoHelper()
    {
        byte[] key = defaultPassPhrase;
        crypto = new DESCryptoServiceProvider();
        crypto.Key = key;
        // The same passphrase bytes serve as both key and IV, so Encrypt and Decrypt share them
        // and can round-trip each other's data.
        crypto.IV = key;
    }

    static DESCryptoServiceProvider crypto;
    public static readonly byte[] defaultPassPhrase = System.Text.Encoding.ASCII.GetBytes("CHANGEME");

    public static CryptoStream Encrypt(Stream stream)
    {
        var desencrypt = crypto.CreateEncryptor();

        return new CryptoStream(stream, desencrypt, CryptoStreamMode.Write);
    }

    public static CryptoStream Decrypt(Stream stream)
    {
        var desdecrypt = crypto.CreateDecryptor();

        return new CryptoStream(stream, desdecrypt, CryptoStreamMode.Read);
    }
}
