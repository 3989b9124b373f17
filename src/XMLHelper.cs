/*
 * Loads and saves XML-serialized objects under Paths.savesPath. Saves go encrypted through
 * CrytoHelper into a SAFE subfolder with an .enc extension. Loads prefer that file and fall back
 * to a plain XML file at the unprefixed path. LoadFromPathIntoThisObject merges a loaded object
 * into an existing instance through reflection over its public fields.
 */
using UnityEngine;
using System.IO;
using System;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections;
using System.Security.Cryptography;

public static class XMLHelper
{
    /// <summary>
    /// Returns obj unchanged when nothing could be loaded; otherwise loaded values are merged in,
    /// deep or shallow per deepCopy.
    /// </summary>
    public static T LoadFromPathIntoThisObject<T>(T obj, string path, bool deepCopy = true) where T : class
    {
        var savesObject = LoadFromPath<T>(path);

        if (savesObject != null)
        {
            if (deepCopy) DeepCopy(typeof(T), savesObject, obj);
            else ShallowCopy(typeof(T), savesObject, obj);
        }

        return obj;
    }

    /// <summary>
    /// For "player.xml" it tries savesPath/SAFE/player.enc, then savesPath/player.xml, and returns
    /// null when neither exists.
    /// </summary>
    public static T LoadFromPath<T>(string path, Type[] extraTypes = null) where T : class
    {
        string saveFileName = Path.Combine(Paths.savesPath, path);

        path = Path.Combine(Paths.savesPath, "SAFE/" + path);
        path = Path.ChangeExtension(path, ".enc");

        bool exist = File.Exists(path);

        if (!exist)
        {
            bool originalExist = File.Exists(saveFileName);

            if (!originalExist)
                return default(T);

            path = saveFileName;

            // The plain fallback has no try, so a malformed file throws to the caller, while the
            // encrypted branch logs and returns null.
            XmlSerializer plainSerializer = extraTypes == null ? new XmlSerializer(typeof(T)) : new XmlSerializer(typeof(T), extraTypes);

            using (FileStream plainStream = new FileStream(path, FileMode.Open))
                return plainSerializer.Deserialize(plainStream) as T;
                
        }

        XmlSerializer serializer = extraTypes == null ? new XmlSerializer(typeof(T)) : new XmlSerializer(typeof(T), extraTypes);

        FileStream stream = new FileStream(path, FileMode.Open);
        T newData = default(T);

        try
        {
            using (var cript = CrytoHelper.Decrypt(stream))
            {
                newData = serializer.Deserialize(cript) as T;
            }

            stream.Close();

            return newData;
        }
        catch (Exception e)
        {
            stream.Close();
            Debug.LogError("Error decrypting " + path);
            Debug.LogException(e);

            return null;
        }
    }

    public static void SaveToPath<T>(T obj, string path, Type[] extraTypes = null)
    {
        path = Path.Combine(Paths.savesPath,"SAFE/" + path);
        path = Path.ChangeExtension(path, ".enc");

        // Creates the SAFE folder tree as needed; FileMode.Create replaces any earlier save.
        Directory.CreateDirectory(new FileInfo(path).Directory.FullName);

        XmlSerializer serializer = extraTypes == null ? new XmlSerializer(typeof(T)) : new XmlSerializer(typeof(T), extraTypes);

        FileStream stream = new FileStream(path, FileMode.Create);


        using (var cript = CrytoHelper.Encrypt(stream))
        {
            StreamWriter writer = new StreamWriter(cript, System.Text.Encoding.UTF8);
            serializer.Serialize(writer, obj);
        }

        stream.Close();

        Debug.Log("Object saved in " + path);
    }

    /// <summary>
    /// Merges source into destination field by field, keeping the destination's own objects where
    /// both exist.
    /// </summary>
    private static void DeepCopy(Type type, object source, object destination)
    {
        FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);

        foreach (var item in fields)
        {
            Type t = item.FieldType;

            // Value types, strings and arrays are assigned directly.
            if (t.IsValueType || t == typeof(string) || t.IsArray)
            {
                item.SetValue(destination, item.GetValue(source));
                continue;
            }

            // A null loaded value has nothing to copy, and a null target takes the loaded value.
            if (item.GetValue(source) == null)
                continue;
            if (item.GetValue(destination) == null)
            {
                item.SetValue(destination, item.GetValue(source));
                continue;
            }

            // Lists are appended to, not replaced: target [a] plus loaded [b, c] gives [a, b, c].
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
            {
                var source_list = (item.GetValue(source) as IList);
                var target_list = (item.GetValue(destination) as IList);

                foreach (var value in source_list)
                    target_list.Add(value);

                continue;
            }

            // Both values are non-null objects of the field's type here.
            DeepCopy(item.FieldType, item.GetValue(source), item.GetValue(destination));
        }
    }

    /// <summary>
    /// Overwrites every public field, nulls included, so the destination's fields end up equal to
    /// the source's.
    /// </summary>
    private static void ShallowCopy(Type type, object source, object destination)
    {
        FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);

        foreach (var item in fields)
            item.SetValue(destination, item.GetValue(source));
    }
}
