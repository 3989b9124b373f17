using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace Locate
{
    /// <summary>
    /// Holds the texts of the loaded language. A table is the TextAsset
    /// Resources/Localization/&lt;language&gt;, a JSON object of key to text.
    /// </summary>
    public static class Localized
    {
        static Dictionary<string, string> table;

        /// <summary>
        /// The language the player chose; "en" until set.
        /// </summary>
        public static string PreferredLanguage { get; set; } = "en";

        /// <summary>
        /// A missing table logs an error and keeps the texts already loaded.
        /// </summary>
        public static void Load(string language)
        {
            if (table == null)
                table = new Dictionary<string, string>();

            var asset = Resources.Load<TextAsset>("Localization/" + language);
            var root = asset ? JSON.Parse(asset.text).AsObject : null;
            if (root == null)
            {
                Debug.LogError($"Could not find the language \"{language}\" in Resources/Localization");
                return;
            }

            table.Clear();
            foreach (var item in root)
                table[item.Key] = item.Value.Value;
        }

        /// <summary>
        /// The text for key in the loaded language (loading PreferredLanguage the first time), or
        /// the key itself when the table lacks it.
        /// </summary>
        internal static string Get(string key)
        {
            if (table == null)
                Load(PreferredLanguage);

            return key != null && table.TryGetValue(key, out var text) ? text : key;
        }
    }
}
