// Stand-in for iBoxDB (embedded database, old LocalServer API): tables, keys and rows kept as plain JSON in db{id}.box, with db{id}.box.swp as its journal.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace iBoxDB
{
    public static class DbPlatform
    {
        /// <summary>Deletes every database file (db*.box and its .swp) under the root.</summary>
        public static void DeleteDB()
        {
            if (!Directory.Exists(LocalServer.DB.RootPath)) return;
            foreach (string f in Directory.GetFiles(LocalServer.DB.RootPath, "db*.box*"))
                File.Delete(f);
        }
    }
}

namespace iBoxDB.LocalServer
{
    public interface IBox : IDisposable
    {
        List<T> Select<T>(string ql, params object[] args);
        void Commit();
    }

    /// <summary>
    /// One database file. File form: {"tables":{"name":{"keys":["k1",..],"rows":[{col:value,..},..]}},"ids":{"pos":last}}.
    /// Every change is appended at once as one JSON line to the .swp journal ({"put"|"del":table,...} or {"id":pos,"value":n});
    /// opening replays the journal, and the journal is folded into the .box file (written whole, then renamed over it)
    /// on open, Commit and Dispose.
    /// </summary>
    public class DB : IDisposable
    {
        internal static string RootPath = "";
        public static void Root(string path, object platform) { RootPath = path; }

        readonly string file;
        readonly Config config = new Config();
        AutoBox box;

        public DB(long dbId, string dir)
        {
            file = Path.Combine(RootPath, dir ?? "", "db" + dbId + ".box");
        }

        public Config GetConfig() { return config; }

        /// <summary>Loads the file (and replays its journal); the argument has no effect here.</summary>
        public AutoBox Open(int options)
        {
            box = new AutoBox(this, file);
            return box;
        }

        public void Dispose()
        {
            if (box != null) box.Close();
            box = null;
        }

        public class Config { public readonly DatabaseConfig DBConfig = new DatabaseConfig(); }

        public class DatabaseConfig
        {
            /// <summary>
            /// CacheLength and FileIncSize are only stored; nothing in this stub reads them,
            /// whereas iBoxDB uses them to size its memory cache and the file's growth step.
            /// </summary>
            public long CacheLength;
            public int FileIncSize;
            public long MB(long n) { return n * 1024 * 1024; }
        }

        public sealed class AutoBox : IBox
        {
            readonly DB database;
            readonly string file;
            readonly Dictionary<string, Table> tables = new Dictionary<string, Table>();
            readonly SortedDictionary<int, long> ids = new SortedDictionary<int, long>();
            FileStream journal;

            /// <summary>A table's key columns and rows, in insertion order, with an index by key.</summary>
            sealed class Table
            {
                public string[] keys;
                public readonly List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                readonly Dictionary<string, Dictionary<string, object>> index = new Dictionary<string, Dictionary<string, object>>();

                public object[] KeyOf(Dictionary<string, object> row)
                {
                    return keys.Select(k => { object v; row.TryGetValue(k, out v); return v; }).ToArray();
                }

                public Dictionary<string, object> Find(object[] key)
                {
                    if (keys.Length == 0 || key == null || key.Length != keys.Length)
                        throw new ArgumentException("iBoxDB: key (" + string.Join(",", keys) + ") given " + (key == null ? 0 : key.Length) + " values");
                    Dictionary<string, object> row;
                    index.TryGetValue(IndexKey(key), out row);
                    return row;
                }

                public void Add(Dictionary<string, object> row)
                {
                    rows.Add(row);
                    index[IndexKey(KeyOf(row))] = row;
                }

                public void Remove(Dictionary<string, object> row)
                {
                    rows.Remove(row);
                    index.Remove(IndexKey(KeyOf(row)));
                }

                public void Replace(Dictionary<string, object> old, Dictionary<string, object> row)
                {
                    rows[rows.IndexOf(old)] = row;
                    index.Remove(IndexKey(KeyOf(old)));
                    index[IndexKey(KeyOf(row))] = row;
                }

                /// <summary>Key values as one string; numbers (and numeric strings) by value, as Compare sees them equal.</summary>
                static string IndexKey(object[] key)
                {
                    return string.Join("\u0001", key.Select(Normalize).Select(v =>
                    {
                        double d;
                        return v == null ? "null" : ToDouble(v, out d) ? "n:" + d.ToString("R", CultureInfo.InvariantCulture) : "s:" + v;
                    }));
                }
            }

            internal AutoBox(DB database, string file)
            {
                this.database = database;
                this.file = file;
                if (File.Exists(file)) Load(JsonDocument.Parse(File.ReadAllBytes(file)).RootElement);
                if (File.Exists(file + ".swp"))
                    foreach (string line in File.ReadAllLines(file + ".swp"))
                        if (line.Trim().Length > 0) Replay(JsonDocument.Parse(line).RootElement);
                journal = new FileStream(file + ".swp", FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
                Fold();
            }

            public DB GetDatabase() { return database; }

            /// <summary>Cube() gives a view whose Commit folds the journal into the file.</summary>
            public IBox Cube() { Check(); return this; }

            public void Commit() { Check(); Fold(); }

            /// <summary>
            /// Empty, so disposing the object Cube() returns neither commits nor discards anything:
            /// every Insert, Update and Delete has already taken effect and been journaled when it
            /// was called. In iBoxDB the box from Cube() is a transaction whose changes apply only
            /// on Commit and are dropped if it is disposed without one.
            /// </summary>
            void IDisposable.Dispose() { }

            internal void Close()
            {
                if (journal == null) return;
                Fold();
                journal.Dispose();
                journal = null;
            }

            public List<T> Select<T>(string ql, params object[] args)
            {
                return Query(ql, args).Select(Map<T>).ToList();
            }

            public long SelectCount(string ql, params object[] args)
            {
                return Query(ql, args).Count();
            }

            public T SelectKey<T>(string table, params object[] key)
            {
                var row = TableOf(table).Find(key);
                return row == null ? default(T) : Map<T>(row);
            }

            public bool Insert<T>(string table, T value)
            {
                Table t = TableOf(table);
                var row = ToRow(value);
                if (t.Find(t.KeyOf(row)) != null) return false;
                t.Add(row);
                Log(new Dictionary<string, object> { { "put", table }, { "row", row } });
                return true;
            }

            public bool Update<T>(string table, T value)
            {
                Table t = TableOf(table);
                var row = ToRow(value);
                return Replace(table, t, t.KeyOf(row), row);
            }

            /// <summary>Replaces the row stored under key (one value, or object[] of the key's parts) by value.</summary>
            public bool Update<T>(string table, object key, T value)
            {
                return Replace(table, TableOf(table), key as object[] ?? new[] { key }, ToRow(value));
            }

            public bool Delete(string table, params object[] key)
            {
                Table t = TableOf(table);
                var row = t.Find(key);
                if (row == null) return false;
                t.Remove(row);
                Log(new Dictionary<string, object> { { "del", table }, { "key", t.KeyOf(row) } });
                return true;
            }

            /// <summary>Next value of the id sequence at position pos, advanced by step.</summary>
            public long NewId(byte pos, long step = 1)
            {
                Check();
                long last;
                ids.TryGetValue(pos, out last);
                ids[pos] = last + step;
                Log(new Dictionary<string, object> { { "id", (long)pos }, { "value", last + step } });
                return last + step;
            }

            bool Replace(string table, Table t, object[] key, Dictionary<string, object> row)
            {
                var old = t.Find(key);
                if (old == null) return false;
                var clash = t.Find(t.KeyOf(row));
                if (clash != null && clash != old) return false;
                t.Replace(old, row);
                Log(new Dictionary<string, object> { { "del", table }, { "key", t.KeyOf(old) } });
                Log(new Dictionary<string, object> { { "put", table }, { "row", row } });
                return true;
            }

            // ---- storage ----

            void Check()
            {
                if (journal == null) throw new ObjectDisposedException("iBoxDB database " + file);
            }

            Table TableOf(string name)
            {
                Check();
                Table t;
                if (!tables.TryGetValue(name ?? "", out t)) throw new ArgumentException("iBoxDB: no table '" + name + "'");
                return t;
            }

            void Log(Dictionary<string, object> entry)
            {
                var line = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(entry) + "\n");
                journal.Seek(0, SeekOrigin.End);
                journal.Write(line, 0, line.Length);
                journal.Flush();
            }

            /// <summary>Writes the whole database to the .box file (through a temporary file renamed over it), then empties the journal.</summary>
            void Fold()
            {
                var doc = new Dictionary<string, object>
                {
                    { "tables", tables.ToDictionary(p => p.Key, p => (object)new Dictionary<string, object> { { "keys", p.Value.keys }, { "rows", p.Value.rows } }) },
                    { "ids", ids.ToDictionary(p => p.Key.ToString(CultureInfo.InvariantCulture), p => p.Value) }
                };
                File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(doc, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(file + ".tmp", file, true);
                journal.SetLength(0);
                journal.Flush(true);
            }

            void Load(JsonElement root)
            {
                JsonElement e;
                if (root.TryGetProperty("tables", out e))
                    foreach (var p in e.EnumerateObject())
                    {
                        var t = new Table { keys = p.Value.GetProperty("keys").EnumerateArray().Select(k => k.GetString()).ToArray() };
                        JsonElement rows;
                        if (p.Value.TryGetProperty("rows", out rows))
                            foreach (var r in rows.EnumerateArray()) t.Add(ReadRow(r));
                        tables[p.Name] = t;
                    }
                if (root.TryGetProperty("ids", out e))
                    foreach (var p in e.EnumerateObject()) ids[int.Parse(p.Name, CultureInfo.InvariantCulture)] = p.Value.GetInt64();
            }

            void Replay(JsonElement op)
            {
                JsonElement e;
                if (op.TryGetProperty("id", out e)) { ids[e.GetInt32()] = op.GetProperty("value").GetInt64(); return; }
                if (op.TryGetProperty("del", out e))
                {
                    Table t = tables[e.GetString()];
                    var row = t.Find(op.GetProperty("key").EnumerateArray().Select(ReadValue).ToArray());
                    if (row != null) t.Remove(row);
                    return;
                }
                Table table = tables[op.GetProperty("put").GetString()];
                var newRow = ReadRow(op.GetProperty("row"));
                var existing = table.Find(table.KeyOf(newRow));
                if (existing != null) table.Remove(existing);
                table.Add(newRow);
            }

            static Dictionary<string, object> ReadRow(JsonElement r)
            {
                var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (var c in r.EnumerateObject()) row[c.Name] = ReadValue(c.Value);
                return row;
            }

            static object ReadValue(JsonElement v)
            {
                switch (v.ValueKind)
                {
                    case JsonValueKind.String: return v.GetString();
                    case JsonValueKind.Number: long l; return v.TryGetInt64(out l) ? (object)l : v.GetDouble();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    default: return null;
                }
            }

            // ---- values and mapping ----

            /// <summary>The stored form of a value: long, double, bool, string (DateTime as ISO 8601, byte[] as base64) or null.</summary>
            static object Normalize(object v)
            {
                if (v == null || v is string || v is bool) return v;
                if (v is Enum) return Convert.ToInt64(v, CultureInfo.InvariantCulture);
                if (v is float || v is double || v is decimal) return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                if (v is DateTime) return ((DateTime)v).ToString("o", CultureInfo.InvariantCulture);
                if (v is byte[]) return Convert.ToBase64String((byte[])v);
                if (v is IConvertible && ((IConvertible)v).GetTypeCode() != TypeCode.Object && !(v is char))
                    return Convert.ToInt64(v, CultureInfo.InvariantCulture);
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            }

            static bool IsNumber(object v) { return v is long || v is double; }

            static int Compare(object a, object b)
            {
                if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
                double x, y;
                if ((IsNumber(a) || IsNumber(b)) && ToDouble(a, out x) && ToDouble(b, out y))
                    return a is long && b is long ? ((long)a).CompareTo((long)b) : x.CompareTo(y);
                if (a is bool && b is bool) return ((bool)a).CompareTo((bool)b);
                return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
            }

            static bool ToDouble(object v, out double d)
            {
                if (v is long) { d = (long)v; return true; }
                if (v is double) { d = (double)v; return true; }
                if (v is bool) { d = (bool)v ? 1 : 0; return true; }
                return double.TryParse(v as string, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            }

            static bool Stored(Type t)
            {
                t = Nullable.GetUnderlyingType(t) ?? t;
                return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(byte[]);
            }

            static IEnumerable<MemberInfo> Columns(Type type)
            {
                foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null && Stored(p.PropertyType)) yield return p;
                foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (!f.IsInitOnly && Stored(f.FieldType)) yield return f;
            }

            static Dictionary<string, object> ToRow(object value)
            {
                if (value == null) throw new ArgumentNullException("value");
                var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (var m in Columns(value.GetType()))
                    row[m.Name] = Normalize(m is PropertyInfo ? ((PropertyInfo)m).GetValue(value) : ((FieldInfo)m).GetValue(value));
                return row;
            }

            static T Map<T>(Dictionary<string, object> row)
            {
                object o = Activator.CreateInstance(typeof(T), true);
                foreach (var m in Columns(typeof(T)))
                {
                    object v;
                    if (!row.TryGetValue(m.Name, out v)) continue;
                    var p = m as PropertyInfo;
                    var f = m as FieldInfo;
                    object c = ConvertTo(v, p != null ? p.PropertyType : f.FieldType);
                    if (p != null) p.SetValue(o, c); else f.SetValue(o, c);
                }
                return (T)o;
            }

            static object ConvertTo(object v, Type type)
            {
                Type u = Nullable.GetUnderlyingType(type);
                if (v == null) return type.IsValueType && u == null ? Activator.CreateInstance(type) : null;
                type = u ?? type;
                if (type == typeof(string)) return Convert.ToString(v, CultureInfo.InvariantCulture);
                if (type == typeof(byte[])) return Convert.FromBase64String((string)v);
                if (type == typeof(DateTime)) return DateTime.Parse((string)v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(v, CultureInfo.InvariantCulture));
                if (type == typeof(bool) && v is string) return ((string)v) == "1" || bool.Parse((string)v);
                return Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
            }

            // ---- queries: from <table> [where <cond>] [order by <col> [asc], ...] ----
            // cond: term { (| or ||) term }; term: factor { (& or &&) factor }; factor: ( cond ) | col (== or !=) ?

            IEnumerable<Dictionary<string, object>> Query(string ql, object[] args)
            {
                var q = new Parser(ql, args ?? new object[0]);
                q.Word("from");
                Table t = TableOf(q.Name());
                Func<Dictionary<string, object>, bool> where = r => true;
                if (q.TryWord("where")) where = q.Or();
                IEnumerable<Dictionary<string, object>> rows = t.rows.Where(where).ToList();
                if (q.TryWord("order"))
                {
                    q.Word("by");
                    var cmp = Comparer<object>.Create(Compare);
                    IOrderedEnumerable<Dictionary<string, object>> sorted = null;
                    do
                    {
                        string col = q.Name();
                        q.TryWord("asc");
                        Func<Dictionary<string, object>, object> get = r => { object v; r.TryGetValue(col, out v); return v; };
                        sorted = sorted == null ? rows.OrderBy(get, cmp) : sorted.ThenBy(get, cmp);
                    } while (q.TrySymbol(","));
                    rows = sorted;
                }
                q.End();
                return rows;
            }

            sealed class Parser
            {
                static readonly string[] Pairs = { "==", "!=", "&&", "||" };
                readonly List<string> tokens = new List<string>();
                readonly object[] args;
                readonly string ql;
                int pos, arg;

                public Parser(string ql, object[] args)
                {
                    this.ql = ql;
                    this.args = args;
                    for (int i = 0; i < ql.Length;)
                    {
                        char c = ql[i];
                        if (char.IsWhiteSpace(c)) { i++; continue; }
                        int s = i;
                        if (char.IsLetterOrDigit(c) || c == '_' || c == '.')
                            while (i < ql.Length && (char.IsLetterOrDigit(ql[i]) || ql[i] == '_' || ql[i] == '.')) i++;
                        else if (i + 1 < ql.Length && Array.IndexOf(Pairs, ql.Substring(i, 2)) >= 0) i += 2;
                        else i++;
                        tokens.Add(ql.Substring(s, i - s));
                    }
                }

                Exception Error(string what)
                {
                    return new ArgumentException("iBoxDB: " + what + " at token " + pos + " in \"" + ql + "\"");
                }

                string Peek { get { return pos < tokens.Count ? tokens[pos] : null; } }

                public bool TryWord(string w)
                {
                    if (!string.Equals(Peek, w, StringComparison.OrdinalIgnoreCase)) return false;
                    pos++;
                    return true;
                }

                public bool TrySymbol(string s)
                {
                    if (Peek != s) return false;
                    pos++;
                    return true;
                }

                public void Word(string w) { if (!TryWord(w)) throw Error("'" + w + "' expected"); }

                public string Name()
                {
                    string n = Peek;
                    if (n == null || !(char.IsLetter(n[0]) || n[0] == '_')) throw Error("name expected");
                    pos++;
                    return n;
                }

                public void End() { if (Peek != null) throw Error("unexpected '" + Peek + "'"); }

                public Func<Dictionary<string, object>, bool> Or()
                {
                    var a = And();
                    while (TrySymbol("|") || TrySymbol("||"))
                    {
                        var l = a; var r = And();
                        a = row => l(row) || r(row);
                    }
                    return a;
                }

                Func<Dictionary<string, object>, bool> And()
                {
                    var a = Factor();
                    while (TrySymbol("&") || TrySymbol("&&"))
                    {
                        var l = a; var r = Factor();
                        a = row => l(row) && r(row);
                    }
                    return a;
                }

                Func<Dictionary<string, object>, bool> Factor()
                {
                    if (TrySymbol("("))
                    {
                        var inner = Or();
                        if (!TrySymbol(")")) throw Error("')' expected");
                        return inner;
                    }
                    string col = Name();
                    string op = Peek;
                    // Only == and != are accepted, so a condition such as Id>? fails here with
                    // 'comparison expected', while iBoxDB's query language also takes the ordering
                    // comparisons.
                    if (op != "==" && op != "!=") throw Error("comparison expected");
                    pos++;
                    if (!TrySymbol("?")) throw Error("'?' expected");
                    if (arg >= args.Length) throw Error("missing parameter " + (arg + 1));
                    object value = Normalize(args[arg++]);
                    return row =>
                    {
                        object v;
                        row.TryGetValue(col, out v);
                        return (Compare(v, value) == 0) == (op == "==");
                    };
                }
            }
        }
    }
}
