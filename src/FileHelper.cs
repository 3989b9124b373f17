/*
 * Reads and writes whole text files under Paths.savesPath as UTF-8, optionally through
 * CrytoHelper's DES streams and an .enc extension. Save and Load apply the same path and flag
 * rules, so text saved under a given name and flag loads back with the same ones.
 */
using System.IO;
using System.Text;
using UnityEngine;

public static class FileHelper
{
    public static void Save(string path, string text, bool encrypted)
    {
        // Encryption is switched off in the editor; e.g. saving "slot1.json" encrypted gives
        // slot1.enc in a player but a plain slot1.json in the editor.
        encrypted &= !Application.isEditor;

        path = Path.Combine(Paths.savesPath, path);

        if (encrypted)
        {
            path = Path.ChangeExtension(path, ".enc");
        }

        // FileMode.Create truncates any existing file before writing.
        using (FileStream file = new FileStream(path, FileMode.Create))
        {
            if (encrypted)
            {
                using (var crypto = CrytoHelper.Encrypt(file))
                {
                    var textStream = new StreamWriter(crypto, Encoding.UTF8);
                    textStream.Write(text);
                    // Flush pushes the buffered text into the crypto stream before its disposal
                    // writes the final block.
                    textStream.Flush();
                };
            }
            else
            {
                var textStream = new StreamWriter(file, Encoding.UTF8);
                textStream.Write(text);
                textStream.Flush();
            }
        };
    }

    public static string Load(string path, bool encrypted)
    {
        encrypted &= !Application.isEditor;

        path = Path.Combine(Paths.savesPath, path);

        if (encrypted)
        {
            path = Path.ChangeExtension(path, ".enc");
        }

        // A missing file yields null instead of an exception.
        if (!File.Exists(path))
            return null;

        string text = null;

        using (FileStream file = new FileStream(path, FileMode.Open))
        {
            if (encrypted)
            {
                using (var crypto = CrytoHelper.Decrypt(file))
                {
                    var textStream = new StreamReader(crypto, Encoding.UTF8);
                    text = textStream.ReadToEnd();
                }
            }
            else
            {
                var textStream = new StreamReader(file, Encoding.UTF8);
                text = textStream.ReadToEnd();
            }
        }

        return text;
    }
}
