using System;
using UnityEngine;

namespace Locate
{
    /// <summary>
    /// A key into the localization table that reads as the text of the loaded language.
    /// </summary>
    [Serializable]
    public class LocalizedString
    {
        [SerializeField] string m_Key;

        public LocalizedString()
        {
        }

        public LocalizedString(string key)
        {
            m_Key = key;
        }

        public string Key
        {
            get { return m_Key; }
            set { m_Key = value; }
        }

        /// <summary>
        /// Looked up on every read, so it follows a change of language.
        /// </summary>
        public string Value => Localized.Get(m_Key);

        public static implicit operator string(LocalizedString text) => text?.Value;
    }
}
