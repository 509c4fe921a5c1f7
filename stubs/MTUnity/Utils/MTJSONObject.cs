// Working replacement of the company framework's MTJSONObject, written from its callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MTUnity.Utils
{
    /// <summary>
    /// A JSON value: dict, list, string, number (long when integral, else double), bool or null.
    /// A dict keeps its keys in insertion order. Add on a dict overwrites an existing key.
    /// </summary>
    public class MTJSONObject
    {
        private enum Kind { Null, Bool, Long, Double, String, List, Dict }

        private Kind _kind;
        private bool _bool;
        private long _long;
        private double _double;
        private string _string;
        private List<MTJSONObject> _list;
        private Dictionary<string, MTJSONObject> _dict;
        private List<string> _keys;

        private MTJSONObject(Kind kind)
        {
            _kind = kind;
            if (kind == Kind.List)
            {
                _list = new List<MTJSONObject>();
            }
            else if (kind == Kind.Dict)
            {
                _dict = new Dictionary<string, MTJSONObject>();
                _keys = new List<string>();
            }
        }

        public static MTJSONObject CreateDict()
        {
            return new MTJSONObject(Kind.Dict);
        }

        public static MTJSONObject CreateList()
        {
            return new MTJSONObject(Kind.List);
        }

        internal static MTJSONObject CreateNull()
        {
            return new MTJSONObject(Kind.Null);
        }

        internal static MTJSONObject CreateValue(bool value)
        {
            MTJSONObject obj = new MTJSONObject(Kind.Bool);
            obj._bool = value;
            return obj;
        }

        internal static MTJSONObject CreateValue(long value)
        {
            MTJSONObject obj = new MTJSONObject(Kind.Long);
            obj._long = value;
            return obj;
        }

        internal static MTJSONObject CreateValue(double value)
        {
            MTJSONObject obj = new MTJSONObject(Kind.Double);
            obj._double = value;
            return obj;
        }

        internal static MTJSONObject CreateValue(string value)
        {
            if (value == null)
            {
                return CreateNull();
            }
            MTJSONObject obj = new MTJSONObject(Kind.String);
            obj._string = value;
            return obj;
        }

        public bool isDict
        {
            get { return _kind == Kind.Dict; }
        }

        public bool isList
        {
            get { return _kind == Kind.List; }
        }

        /// <summary>The live list of a list value; null for any other kind.</summary>
        public List<MTJSONObject> list
        {
            get { return _list; }
        }

        /// <summary>The live dictionary of a dict value; null for any other kind.</summary>
        public Dictionary<string, MTJSONObject> dict
        {
            get { return _dict; }
        }

        /// <summary>Number of entries of a dict or list; 0 for any other kind.</summary>
        public int count
        {
            get
            {
                if (_kind == Kind.Dict) return _dict.Count;
                if (_kind == Kind.List) return _list.Count;
                return 0;
            }
        }

        public MTJSONObject this[int index]
        {
            get { return _kind == Kind.List ? _list[index] : null; }
        }

        // ---- dict: Add / Set ----

        public void Add(string key, int value) { Put(key, CreateValue((long)value)); }
        public void Add(string key, long value) { Put(key, CreateValue(value)); }
        public void Add(string key, double value) { Put(key, CreateValue(value)); }
        public void Add(string key, bool value) { Put(key, CreateValue(value)); }
        public void Add(string key, string value) { Put(key, CreateValue(value)); }
        public void Add(string key, MTJSONObject value) { Put(key, value ?? CreateNull()); }

        public void Set(string key, int value) { Add(key, value); }
        public void Set(string key, long value) { Add(key, value); }
        public void Set(string key, bool value) { Add(key, value); }
        public void Set(string key, MTJSONObject value) { Add(key, value); }

        // ---- list: Add ----

        public void Add(int value) { Append(CreateValue((long)value)); }
        public void Add(MTJSONObject value) { Append(value ?? CreateNull()); }

        private void Put(string key, MTJSONObject value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            if (_kind == Kind.Null)
            {
                _kind = Kind.Dict;
                _dict = new Dictionary<string, MTJSONObject>();
                _keys = new List<string>();
            }
            if (_kind != Kind.Dict)
            {
                throw new InvalidOperationException("MTJSONObject: Add(key, value) on a " + _kind + " value");
            }
            if (!_dict.ContainsKey(key))
            {
                _keys.Add(key);
            }
            _dict[key] = value;
        }

        private void Append(MTJSONObject value)
        {
            if (_kind == Kind.Null)
            {
                _kind = Kind.List;
                _list = new List<MTJSONObject>();
            }
            if (_kind != Kind.List)
            {
                throw new InvalidOperationException("MTJSONObject: Add(value) on a " + _kind + " value");
            }
            _list.Add(value);
        }

        // ---- getters ----

        /// <summary>The value under key, or null when the key is missing or this is not a dict.</summary>
        public MTJSONObject Get(string key)
        {
            if (_kind != Kind.Dict || key == null)
            {
                return null;
            }
            MTJSONObject value;
            return _dict.TryGetValue(key, out value) ? value : null;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            long value;
            if (!TryGetLong(Get(key), out value))
            {
                return defaultValue;
            }
            return (int)value;
        }

        public long GetLong(string key, long defaultValue = 0)
        {
            long value;
            return TryGetLong(Get(key), out value) ? value : defaultValue;
        }

        public double GetDouble(string key, double defaultValue = 0)
        {
            double value;
            return TryGetDouble(Get(key), out value) ? value : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            MTJSONObject node = Get(key);
            if (node == null)
            {
                return defaultValue;
            }
            switch (node._kind)
            {
                case Kind.Bool:
                    return node._bool;
                case Kind.Long:
                    return node._long != 0;
                case Kind.Double:
                    return node._double != 0;
                case Kind.String:
                    bool b;
                    if (bool.TryParse(node._string.Trim(), out b)) return b;
                    long l;
                    if (long.TryParse(node._string.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l != 0;
                    return defaultValue;
                default:
                    return defaultValue;
            }
        }

        public string GetString(string key, string defaultValue = null)
        {
            MTJSONObject node = Get(key);
            if (node == null || node._kind == Kind.Null)
            {
                return defaultValue;
            }
            if (node._kind == Kind.String)
            {
                return node._string;
            }
            return node.ToString();
        }

        private static bool TryGetLong(MTJSONObject node, out long value)
        {
            value = 0;
            if (node == null)
            {
                return false;
            }
            switch (node._kind)
            {
                case Kind.Long:
                    value = node._long;
                    return true;
                case Kind.Double:
                    if (double.IsNaN(node._double)) return false;
                    value = (long)node._double;
                    return true;
                case Kind.Bool:
                    value = node._bool ? 1 : 0;
                    return true;
                case Kind.String:
                    string s = node._string.Trim();
                    if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) return true;
                    double d;
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !double.IsNaN(d))
                    {
                        value = (long)d;
                        return true;
                    }
                    value = 0;
                    return false;
                default:
                    return false;
            }
        }

        private static bool TryGetDouble(MTJSONObject node, out double value)
        {
            value = 0;
            if (node == null)
            {
                return false;
            }
            switch (node._kind)
            {
                case Kind.Long:
                    value = node._long;
                    return true;
                case Kind.Double:
                    value = node._double;
                    return true;
                case Kind.Bool:
                    value = node._bool ? 1 : 0;
                    return true;
                case Kind.String:
                    return double.TryParse(node._string.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                default:
                    return false;
            }
        }

        // ---- writing ----

        /// <summary>Compact JSON text, which MTJSON.Deserialize reads back to the same values.</summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        private void Write(StringBuilder sb)
        {
            switch (_kind)
            {
                case Kind.Null:
                    sb.Append("null");
                    break;
                case Kind.Bool:
                    sb.Append(_bool ? "true" : "false");
                    break;
                case Kind.Long:
                    sb.Append(_long.ToString(CultureInfo.InvariantCulture));
                    break;
                case Kind.Double:
                    WriteDouble(sb, _double);
                    break;
                case Kind.String:
                    WriteString(sb, _string);
                    break;
                case Kind.List:
                    sb.Append('[');
                    for (int i = 0; i < _list.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        WriteChild(sb, _list[i]);
                    }
                    sb.Append(']');
                    break;
                case Kind.Dict:
                    sb.Append('{');
                    bool first = true;
                    foreach (string key in OrderedKeys())
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteString(sb, key);
                        sb.Append(':');
                        WriteChild(sb, _dict[key]);
                    }
                    sb.Append('}');
                    break;
            }
        }

        private static void WriteChild(StringBuilder sb, MTJSONObject child)
        {
            if (child == null)
            {
                sb.Append("null");
            }
            else
            {
                child.Write(sb);
            }
        }

        /// <summary>
        /// Keys in insertion order. The live dict may have been changed directly: removed keys are
        /// skipped and keys added that way follow the others.
        /// </summary>
        private List<string> OrderedKeys()
        {
            List<string> result = new List<string>(_dict.Count);
            HashSet<string> seen = new HashSet<string>();
            foreach (string key in _keys)
            {
                if (_dict.ContainsKey(key) && seen.Add(key))
                {
                    result.Add(key);
                }
            }
            if (result.Count != _dict.Count)
            {
                foreach (string key in _dict.Keys)
                {
                    if (seen.Add(key))
                    {
                        result.Add(key);
                    }
                }
            }
            if (result.Count != _keys.Count)
            {
                _keys.Clear();
                _keys.AddRange(result);
            }
            return result;
        }

        private static void WriteDouble(StringBuilder sb, double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                sb.Append("null");
                return;
            }
            string text = value.ToString("R", CultureInfo.InvariantCulture);
            sb.Append(text);
            if (text.IndexOf('.') < 0 && text.IndexOf('E') < 0 && text.IndexOf('e') < 0)
            {
                sb.Append(".0");
            }
        }

        private static void WriteString(StringBuilder sb, string value)
        {
            sb.Append('"');
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20 || c == '\u2028' || c == '\u2029')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
