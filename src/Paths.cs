/*
 * Resolves, caches and creates the folder used for save files.
 */
using System.IO;
using UnityEngine;

public static class Paths
{
    /// <summary>
    /// Returns the folder where the application can store persistent data.<br/>
    /// <see href="https://docs.unity3d.com/ScriptReference/Application-persistentDataPath.html"/>
    /// </summary>
    public static string savesPath
    {
        get
        {
            // Runs at most once, because both branches set the cache and break, so it acts as an
            // if that is skipped once a path is cached.
            while (string.IsNullOrEmpty(m_CachedSavesPath))
            {
                if (Application.isEditor || Application.isMobilePlatform)
                {
                    m_CachedSavesPath = Application.persistentDataPath;
                    break;
                }
                else
                {
                    string desktopPath = Application.dataPath;
                    if (Application.platform == RuntimePlatform.OSXPlayer)
                    {
                        // On macOS, dataPath lies inside the app bundle's Contents folder, so
                        // going two levels up puts Saves beside the .app; on other platforms, one
                        // level up from the data folder.
                        desktopPath += "/../../Saves";
                    }
                    else
                    {
                        desktopPath += "/../Saves";
                    }

                    m_CachedSavesPath = Path.GetFullPath(desktopPath);
                    break;
                }
            }

            // Checked on every access, so a folder deleted at runtime is created again.
            if (!Directory.Exists(m_CachedSavesPath))
            {
                Directory.CreateDirectory(m_CachedSavesPath);
            }


            return m_CachedSavesPath;
        }
    }

    static string m_CachedSavesPath = null;
}
