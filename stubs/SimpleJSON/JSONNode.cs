// Replacement of SimpleJSON's node types (JSONNode, JSONClass), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        static readonly CultureInfo s_Inv = CultureInfo.InvariantCulture;

        // A missing key gives a lazy node that equals null and joins its parent when assigned.
        public virtual JSONNode this[string key] { get => new JSONLazyNode(this, key); set { } }
        public virtual string Value { get => ""; set { } }
        internal virtual bool IsNull => false;
        internal virtual void SetData(string text, bool isString) { }
        public JSONClass AsObject => this as JSONClass;

        public int AsInt
        {
            get => double.TryParse(Value, NumberStyles.Float, s_Inv, out double d) ? (int)d : 0;
            set => SetData(value.ToString(s_Inv), false);
        }

        public float AsFloat
        {
            get => float.TryParse(Value, NumberStyles.Float, s_Inv, out float f) ? f : 0f;
            set => SetData(value.ToString("R", s_Inv), false);
        }

        public bool AsBool
        {
            get => bool.TryParse(Value, out bool b) ? b : AsFloat != 0f;
            set => SetData(value ? "true" : "false", false);
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null) return a is null || a.IsNull;
            return a is null ? b is JSONNode n && n.IsNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => "null";

        internal static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                int i = "\"\\\n\r\t\b\f".IndexOf(c);
                if (i >= 0) sb.Append('\\').Append("\"\\nrtbf"[i]);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        public static JSONNode Parse(string aJSON)
        {
            int pos = 0;
            var node = ParseValue(aJSON, ref pos);
            if (SkipSpace(aJSON, ref pos) < aJSON.Length) throw Error(pos);
            return node;
        }

        public static JSONNode LoadFromFile(string aFileName) => Parse(File.ReadAllText(aFileName));

        public void SaveToFile(string aFileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(aFileName)));
            File.WriteAllText(aFileName, ToString());
        }

        static Exception Error(int pos) => new FormatException("Bad JSON at " + pos);

        static int SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
            return pos;
        }

        // Moves past the next non-space character, which must be one of chars; returns it.
        static char Next(string s, ref int pos, string chars)
        {
            if (SkipSpace(s, ref pos) >= s.Length || chars.IndexOf(s[pos]) < 0) throw Error(pos);
            return s[pos++];
        }

        static JSONNode ParseValue(string s, ref int pos)
        {
            if (SkipSpace(s, ref pos) >= s.Length) throw Error(pos);
            char c = s[pos];
            if (c == '"') return new JSONData(ParseString(s, ref pos), true);
            if (c == '{' || c == '[')
            {
                pos++;
                var obj = new JSONClass();
                var arr = new JSONArray();
                char end = c == '{' ? '}' : ']';
                if (SkipSpace(s, ref pos) < s.Length && s[pos] == end) { pos++; }
                else
                {
                    do
                    {
                        if (c == '[') { arr.m_Items.Add(ParseValue(s, ref pos)); continue; }
                        Next(s, ref pos, "\"");
                        pos--;
                        string key = ParseString(s, ref pos);
                        Next(s, ref pos, ":");
                        obj[key] = ParseValue(s, ref pos);
                    }
                    while (Next(s, ref pos, "," + end) == ',');
                }
                return c == '{' ? obj : arr;
            }
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || "+-.".IndexOf(s[pos]) >= 0)) pos++;
            string word = s.Substring(start, pos - start);
            if (word == "null") return new JSONData(null, false);
            if (word != "true" && word != "false" && !double.TryParse(word, NumberStyles.Float, s_Inv, out _)) throw Error(start);
            return new JSONData(word, false);
        }

        static string ParseString(string s, ref int pos)
        {
            var sb = new StringBuilder();
            for (pos++; pos < s.Length; pos++)
            {
                char c = s[pos];
                if (c == '"') { pos++; return sb.ToString(); }
                if (c != '\\' || ++pos >= s.Length) { sb.Append(c); continue; }
                c = s[pos];
                int i = "nrtbf".IndexOf(c);
                if (i >= 0) sb.Append("\n\r\t\b\f"[i]);
                else if (c != 'u') sb.Append(c);
                else if (pos + 4 < s.Length) { sb.Append((char)Convert.ToInt32(s.Substring(pos + 1, 4), 16)); pos += 4; }
            }
            throw Error(pos);
        }
    }

    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        readonly List<KeyValuePair<string, JSONNode>> m_Items = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string key]
        {
            get
            {
                int i = m_Items.FindIndex(p => p.Key == key);
                return i >= 0 ? m_Items[i].Value : new JSONLazyNode(this, key);
            }
            set
            {
                int i = m_Items.FindIndex(p => p.Key == key);
                var item = new KeyValuePair<string, JSONNode>(key, value);
                if (i >= 0) m_Items[i] = item;
                else m_Items.Add(item);
            }
        }

        public override string Value { get => ToString(); set { } }
        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => m_Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => "{" + string.Join(",", m_Items.Select(p => Quote(p.Key) + ":" + p.Value)) + "}";
    }

    internal class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> m_Items = new List<JSONNode>();
        public override string Value { get => ToString(); set { } }
        public override string ToString() => "[" + string.Join(",", m_Items) + "]";
    }

    // A string, number or bool value as text; null text is JSON null.
    internal class JSONData : JSONNode
    {
        string m_Text;
        bool m_IsString;

        internal JSONData(string text, bool isString) { SetData(text, isString); }
        public override string Value { get => m_Text ?? ""; set => SetData(value, true); }
        internal override bool IsNull => m_Text == null;
        internal override void SetData(string text, bool isString) { m_Text = text; m_IsString = isString; }
        public override string ToString() => m_Text == null ? "null" : m_IsString ? Quote(m_Text) : m_Text;
    }

    internal class JSONLazyNode : JSONNode
    {
        readonly JSONNode m_Parent;
        readonly string m_Key;

        internal JSONLazyNode(JSONNode parent, string key) { m_Parent = parent; m_Key = key; }
        internal override bool IsNull => true;
        public override string Value { get => ""; set => SetData(value, true); }
        internal override void SetData(string text, bool isString) => m_Parent[m_Key] = new JSONData(text, isString);
    }
}
