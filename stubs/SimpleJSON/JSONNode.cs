// Replacement of SimpleJSON's node types (JSONNode, JSONClass), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace SimpleJSON
{
    // A value node keeps its text (null text is JSON null). A missing key gives a lazy node that
    // equals null and joins its parent when given a value.
    public class JSONNode
    {
        static readonly CultureInfo s_Inv = CultureInfo.InvariantCulture;
        static readonly Regex s_String = new Regex(@"\G\s*""((?:[^""\\]|\\.)*)""");
        string m_Text;
        bool m_IsString;
        JSONNode m_Parent;
        string m_Key;

        /// <summary>
        /// On a value node this gives a lazy node that equals null, and a value given to it is lost
        /// because the value node's setter keeps nothing; SimpleJSON gives a true null here.
        /// </summary>
        public virtual JSONNode this[string key] { get => new JSONNode { m_Parent = this, m_Key = key }; set { } }
        public virtual string Value { get => m_Text ?? ""; set => Set(value, true); }
        internal virtual bool IsNull => m_Text == null;
        public JSONClass AsObject => this is JSONArray ? null : this as JSONClass;

        /// <summary>
        /// Text such as "2.7" gives 2 here, because it is parsed as a double and then truncated;
        /// SimpleJSON's integer parse gives 0.
        /// </summary>
        public int AsInt { get => double.TryParse(Value, NumberStyles.Float, s_Inv, out double d) ? (int)d : 0; set => Set(value.ToString(s_Inv)); }
        public float AsFloat { get => float.TryParse(Value, NumberStyles.Float, s_Inv, out float f) ? f : 0f; set => Set(value.ToString("R", s_Inv)); }
        /// <summary>
        /// Text that is neither true nor false counts as true here only if it reads as a nonzero
        /// number, so "0" and "yes" give false; SimpleJSON counts any non-empty text as true.
        /// </summary>
        public bool AsBool { get => bool.TryParse(Value, out bool b) ? b : AsFloat != 0f; set => Set(value ? "true" : "false"); }

        void Set(string text, bool isString = false)
        {
            (m_Text, m_IsString) = (text, isString);
            if (m_Parent is JSONNode parent)
                parent[m_Key] = this;
        }

        public static bool operator ==(JSONNode a, object b) => b == null ? a is null || a.IsNull : a is null ? b is JSONNode n && n.IsNull : ReferenceEquals(a, b);
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => m_Text == null ? "null" : m_IsString ? JsonConvert.ToString(m_Text) : m_Text;

        /// <summary>
        /// Reads JSON text here; SimpleJSON's LoadFromFile reads its own binary format, and its
        /// SaveToFile writes binary where the SaveToFile below writes text.
        /// </summary>
        public static JSONNode LoadFromFile(string aFileName) => Parse(File.ReadAllText(aFileName));

        public void SaveToFile(string aFileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(aFileName)));
            File.WriteAllText(aFileName, ToString());
        }

        public static JSONNode Parse(string aJSON)
        {
            int pos = 0;
            var node = ParseValue(aJSON, ref pos);
            return Skip(aJSON, ref pos) < aJSON.Length ? throw Error(pos) : node;
        }

        static Exception Error(int pos) => new FormatException("Bad JSON at " + pos);

        static int Skip(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                pos++;
            return pos;
        }

        // Moves past the next non-space character, which must be one of chars; returns it.
        static char Next(string s, ref int pos, string chars) => Skip(s, ref pos) < s.Length && chars.IndexOf(s[pos]) >= 0 ? s[pos++] : throw Error(pos);

        static JSONNode ParseValue(string s, ref int pos)
        {
            char c = Skip(s, ref pos) < s.Length ? s[pos] : throw Error(pos);
            if (c == '"')
                return new JSONNode { m_Text = ParseString(s, ref pos), m_IsString = true };
            if (c == '{' || c == '[')
            {
                var node = c == '{' ? new JSONClass() : new JSONArray();
                char end = s[pos++] == '{' ? '}' : ']';
                if (Skip(s, ref pos) < s.Length && s[pos] == end)
                    pos++;
                else
                    do
                    {
                        string key = node.Count().ToString();
                        if (c == '{')
                        {
                            key = ParseString(s, ref pos);
                            Next(s, ref pos, ":");
                        }
                        node[key] = ParseValue(s, ref pos);
                    }
                    while (Next(s, ref pos, "," + end) == ',');
                return node;
            }
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || "+-.".IndexOf(s[pos]) >= 0))
                pos++;
            string word = s.Substring(start, pos - start);
            return word == "null" ? new JSONNode() : word == "true" || word == "false" || double.TryParse(word, NumberStyles.Float, s_Inv, out _)
                ? new JSONNode { m_Text = word } : throw Error(start);
        }

        // A quoted string after spaces; JSON's escapes are a subset of those Regex.Unescape reads.
        static string ParseString(string s, ref int pos)
        {
            var m = s_String.Match(s, pos);
            pos += m.Success ? m.Length : throw Error(pos);
            return Regex.Unescape(m.Groups[1].Value);
        }
    }

    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        readonly List<KeyValuePair<string, JSONNode>> m_Items = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string key]
        {
            get => m_Items.FirstOrDefault(p => p.Key == key).Value ?? base[key];
            set
            {
                int i = m_Items.FindIndex(p => p.Key == key);
                var item = new KeyValuePair<string, JSONNode>(key, value);
                if (i >= 0)
                    m_Items[i] = item;
                else
                    m_Items.Add(item);
            }
        }

        /// <summary>
        /// An object's Value is its JSON text here; in SimpleJSON it is empty.
        /// </summary>
        public override string Value => ToString();
        internal override bool IsNull => false;
        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => m_Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => "{" + string.Join(",", m_Items.Select(p => JsonConvert.ToString(p.Key) + ":" + p.Value)) + "}";
    }

    // Its items are kept under the keys "0", "1", ...; it is written back as a JSON array.
    internal class JSONArray : JSONClass
    {
        public override string ToString() => "[" + string.Join(",", this.Select(p => p.Value)) + "]";
    }
}
