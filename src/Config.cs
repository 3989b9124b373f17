/*
 * Loads a JSON text asset from Resources once and answers path lookups into it through typed
 * getters. A first load runs at the end of the first frame after startup. Every lookup also calls
 * Load, which parses only while no tree is cached. FindNode walks the parsed tree one key at a
 * time, and each Look method turns a missing node into a fixed default or one the caller supplies.
 */
using SimpleJSON;
using System.Collections;
using UnityEngine;

public static class Config
{
    static readonly string configFileName = "Config.json";
    static readonly string configFileNameWithoutExt = "Config";
    static TextAsset configFile = null;
    static JSONNode rootNode = null;
    /// <summary>
    /// Always false, so once rootNode is set Load never parses again.
    /// </summary>
    public static bool NeedReloadBecauseConfigFileChanged() { return false; }

    [RuntimeInitializeOnLoadMethod]
    private static void Init()
    {
        CoroutinesMananger.Start(Init_Function());
    }

    static IEnumerator Init_Function()
    {
        // Defers the first load until the end of the frame instead of running it inside the
        // startup callback.
        yield return new WaitForEndOfFrame();
        Load();
    }
    public static bool Load()
    {
        if (!NeedReloadBecauseConfigFileChanged() && rootNode != null)
            return true;

        // Resources.Load takes the asset name without its extension, hence the second name field;
        // the first is used only in the error message.
        configFile = Resources.Load<TextAsset>(configFileNameWithoutExt);
        if (!configFile)
        {
            Debug.LogError(string.Format("Could not find {0} in the Resources folder.", configFileName));
            return false;
        }

        // Parsed once here and cached in rootNode for every later lookup.
        rootNode = JSON.Parse(configFile.text);

        return true;
    }

    static readonly char[] splitChars = { '.', '/', ' ' };
    public static JSONNode FindNode(string propPath)
    {
        if (!Load()) return null;

        var node = rootNode;
        // Any of '.', '/' or space separates keys and empty pieces are dropped, so "audio.music",
        // "audio/music" and "audio..music" all resolve to audio then music; an empty path returns
        // the root itself.
        var eachNode = propPath.Split(splitChars, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < eachNode.Length; i++)
        {
            // Checked before each step so indexing never runs on a null node; the error names the
            // whole path, not the key that failed.
            if (node == null)
            {
                Debug.LogError($"Could not find prop \"{propPath}\"");
                return null;
            }
            node = node[eachNode[i]];
        }

        if (node == null)
        {
            Debug.LogError($"Could not find prop \"{propPath}\"");
            return null;
        }

        return node;
    }

    public static T LookAny<T>(string propPath)
    {
        var node = FindNode(propPath);

        // Deserializes the node's string value with JsonUtility, so the node must hold JSON text
        // for T; a missing path gives default(T).
        return node == null ? default(T) : JsonUtility.FromJson<T>(node.Value);
    }

    public static int LookInt(string propPath)
    {
        var node = FindNode(propPath);

        return node == null ? 0 : node.AsInt;
    }

    public static float LookFloat(string propPath)
    {
        var node = FindNode(propPath);

        return node == null ? 0f : node.AsFloat;
    }

    /// <summary>
    /// Unlike the one-argument form, the caller picks the fallback, but FindNode still logs an
    /// error when the path is missing.
    /// </summary>
    public static float LookFloat(string propPath, float defaultValueIfCantFind)
    {
        var node = FindNode(propPath);

        if (node == null)
            return defaultValueIfCantFind;

        return node.AsFloat;
    }

    public static string LookString(string propPath)
    {
        var node = FindNode(propPath);

        return node == null ? null : node.Value;
    }

    public static bool LookBool(string propPath)
    {
        var node = FindNode(propPath);

        return node == null ? false : node.AsBool;
    }

    public static bool LookBool(string propPath, bool defaultValueIfCantFind)
    {
        var node = FindNode(propPath);

        if (node == null)
            return defaultValueIfCantFind;

        return node.AsBool;
    }
}
