/*
 * Uses reflection to copy the int, float and bool instance fields declared directly on T between
 * an object and a SimpleJSON file under Paths.savesPath. Fields are matched to keys by name, and
 * field types outside the handled cases are skipped on both read and write.
 */
using SimpleJSON;
using System.IO;
using System.Reflection;
using System;
using UnityEngine;

public static class JSONHelper
{
    /// <summary>
    /// Fields come from typeof(T), not from obj's runtime type, and inherited fields are excluded;
    /// a missing file returns obj untouched.
    /// </summary>
    public static T LoadFromPathIntoThisObjectOnlyPropertiesDeclaredInThisType<T>(T obj, string path)
    {
        path = Path.Combine(Paths.savesPath, path);

        if (!File.Exists(path))
            return obj;

        var savesJson = JSONNode.LoadFromFile(path);

        Type t = typeof(T);
        var fields = t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);

        foreach (var field in fields)
        {
            var item = savesJson[field.Name];
            // Keys absent from the file, or holding an empty value, leave the field's current
            // value in place.
            if (item.Value.Length == 0)
                continue;

            switch (Type.GetTypeCode(field.FieldType))
            {
                case TypeCode.Int16:
                case TypeCode.Int32:
                    // AsInt yields an int, and ChangeType converts it to the field's own type so
                    // that SetValue also accepts it for short fields.
                    field.SetValue(obj, Convert.ChangeType(item.AsInt, field.FieldType));
                    break;
                case TypeCode.Single:
                    field.SetValue(obj, item.AsFloat);
                    break;
                case TypeCode.Boolean:
                    field.SetValue(obj, item.AsBool);
                    break;
                default:
                    break;
            }
        }

        return obj;
    }

    public static void SaveToPathOnlyPropertiesDeclaredInThisType<T>(T obj, string path)
    {
        var savesJson = new JSONClass();
        Type t = typeof(T);
        var fields = t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);

        foreach (var field in fields)
        {
            switch (Type.GetTypeCode(field.FieldType))
            {
                // Int16 fields fall through to the default case and are not written.
                case TypeCode.Int32:
                    savesJson[field.Name].AsInt = (int)field.GetValue(obj);
                    break;
                case TypeCode.Single:
                    savesJson[field.Name].AsFloat = (float)field.GetValue(obj);
                    break;
                case TypeCode.Boolean:
                    savesJson[field.Name].AsBool = (bool)field.GetValue(obj);
                    break;
                default:
                    break;
            }
        }

        path = Path.Combine(Paths.savesPath, path);
        savesJson.SaveToFile(path);
        Debug.Log($"Saved {path}");
    }
}
