// Stand-in for SQL Server: runs T-SQL batches on one SQLite file per database name.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

enum ColType { Int, BigInt, Bit, Float, Decimal, NVarChar, VarBinary, DateTime, Guid }
class Column { public string Name; public ColType Type; public bool Max; public byte Scale; }
class ResultSet { public List<Column> Columns = new(); public List<object[]> Rows = new(); }
class StmtResult { public ResultSet Set; public long? Count; public byte CurCmd; public string Error; public int ErrorNumber; public string NewDatabase; }

class Database : IDisposable
{
    public static string DataDir = "sqlserver-data";
    public static bool Verbose;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public string Name;
    public long RowCount;       // @@ROWCOUNT
    SqliteConnection conn;

    public Database(string name) { Name = name; conn = Open(name); }
    public void Dispose() => conn.Dispose();

    static string FileFor(string name) =>
        Path.Combine(DataDir, string.Concat(name.ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) || c is '_' or '-' ? c : '_')) + ".db");

    static SqliteConnection Open(string name)
    {
        Directory.CreateDirectory(DataDir);
        var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = FileFor(name), Pooling = false }.ToString());
        c.Open();
        c.CreateFunction("serverproperty", (string p) => ServerProperty(p));
        // db_name takes no argument here, so DB_NAME(id) fails, while SQL Server also accepts a
        // database id.
        c.CreateFunction("db_name", () => name);
        c.CreateFunction("db_id", (string n) => DbId(n ?? name));
        Run(c, @"PRAGMA journal_mode=WAL; PRAGMA busy_timeout=10000;
CREATE TEMP TABLE sys_databases (name TEXT COLLATE NOCASE, database_id INTEGER);
CREATE TEMP VIEW information_schema_tables AS SELECT db_name() AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME,
  CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM main.sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%';");
        return c;
    }

    /// <summary>
    /// Any other property gives null here, while SQL Server returns values for many more, such as
    /// ServerName.
    /// </summary>
    static object ServerProperty(string p) => p?.ToLowerInvariant() switch
    {
        "engineedition" => 3, "productversion" => Tds.VersionString, _ => null
    };

    /// <summary>
    /// Ids are positions in an ordinal sort of the file names, so creating a database can shift
    /// them, while SQL Server keeps a database's id fixed.
    /// </summary>
    static object DbId(string n) { int i = Databases().IndexOf(Path.GetFileNameWithoutExtension(FileFor(n))); return i < 0 ? null : i + 1L; }

    static List<string> Databases() =>
        Directory.GetFiles(DataDir, "*.db").Select(f => Path.GetFileNameWithoutExtension(f)).OrderBy(f => f, StringComparer.Ordinal).ToList();

    static void Run(SqliteConnection c, string sql) { using var cmd = c.CreateCommand(); cmd.CommandText = sql; cmd.ExecuteNonQuery(); }

    public bool InTransaction => SQLitePCL.raw.sqlite3_get_autocommit(conn.Handle) == 0;

    /// <summary>Begin/commit/rollback as asked by TDS transaction manager requests; returns an error text or null.</summary>
    public string Transaction(string verb)
    {
        try { Run(conn, verb); return null; }
        catch (SqliteException e) { Console.Error.WriteLine($"statement failed: {verb}\n  {e.Message}"); return e.Message; }
    }

    public List<StmtResult> ExecuteBatch(string sql, List<KeyValuePair<string, object>> prms)
    {
        if (Verbose) Console.Error.WriteLine($"[{Name}] batch: {sql}" + string.Concat(prms.Select(p => $"\n    {p.Key} = {(p.Value is string v && v.Length > 100 ? v[..100] + "..." : p.Value)}")));
        var results = new List<StmtResult>();
        var p = prms.Select(x => new KeyValuePair<string, object>(x.Key, ToSqlite(x.Value))).ToList();
        foreach (var s in TSql.Parse(TSql.Tokenize(sql)))
            if (!Exec(s, p, results)) break;
        return results;
    }

    static object ToSqlite(object v) => v switch
    {
        null => DBNull.Value,
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", Inv),
        Guid g => g.ToString(),
        bool b => b ? 1L : 0L,
        _ => v
    };

    bool Exec(Stmt s, List<KeyValuePair<string, object>> prms, List<StmtResult> results)
    {
        switch (s)
        {
            case Block b:
                foreach (var x in b.Body) if (!Exec(x, prms, results)) return false;
                return true;
            case IfStmt f:
                var cond = "SELECT CASE WHEN (" + TSql.Rewrite(f.Cond, RowCount) + ") THEN 1 ELSE 0 END";
                object v;
                try { v = Command(cond, f.Cond, prms).ExecuteScalar(); }
                catch (Exception e) { results.Add(Fail(cond, e)); return false; }
                var branch = Convert.ToInt64(v) == 1 ? f.Then : f.Else;
                return branch == null || Exec(branch, prms, results);
            default:
                return ExecSimple(((Simple)s).Toks, prms, results);
        }
    }

    SqliteCommand Command(string sql, List<Tok> toks, List<KeyValuePair<string, object>> prms)
    {
        var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        var used = toks.Where(t => t.Kind == K.Var).Select(t => t.Text).ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var p in prms)
            if (used.Contains(p.Key)) cmd.Parameters.AddWithValue(p.Key, p.Value);
        return cmd;
    }

    StmtResult Fail(string sql, Exception e)
    {
        Console.Error.WriteLine($"statement failed: {sql}\n  {e.Message}");
        var m = e.Message;
        // Only these SQLite messages map to SQL Server error numbers, and every other failure is
        // reported as 50000.
        int number = m.Contains("no such table") ? 208 : m.Contains("no such column") ? 207 : m.Contains("UNIQUE constraint") ? 2627
                   : m.Contains("syntax error") ? 102 : m.Contains("already exists") ? 2714 : 50000;
        return new StmtResult { Error = m, ErrorNumber = number };
    }

    bool ExecSimple(List<Tok> t, List<KeyValuePair<string, object>> prms, List<StmtResult> results)
    {
        string first = t[0].Text.ToUpperInvariant(), second = t.Count > 1 ? t[1].Text.ToUpperInvariant() : "";
        string sql = null;
        try
        {
            if (first == "USE")
            {
                var name = t[1].Name;
                // Open creates a missing file, so USE of an unknown name makes a new empty
                // database instead of failing as SQL Server does.
                conn.Dispose(); conn = Open(name); Name = name;
                results.Add(new StmtResult { NewDatabase = name });
                return true;
            }
            if (first == "CREATE" && second == "DATABASE")
            {
                var name = t[2].Name;
                if (File.Exists(FileFor(name))) throw new InvalidOperationException($"Database '{name}' already exists. Choose a different database name.");
                Open(name).Dispose();
                results.Add(new StmtResult());
                return true;
            }
            // SQL Server applies these options and sends PRINT text to the client as a message,
            // while here they are accepted and have no effect.
            if (first is "SET" or "PRINT" || (first == "ALTER" && second == "DATABASE")) { results.Add(new StmtResult()); return true; } // session options: nothing to do on SQLite
            sql = first switch
            {
                "BEGIN" => "BEGIN",
                "COMMIT" => "COMMIT",
                "ROLLBACK" => "ROLLBACK",
                _ => TSql.Rewrite(t, RowCount)
            };
            if (Verbose) Console.Error.WriteLine($"[{Name}]   sqlite: {sql}");
            if (sql.Contains("sys_databases"))
            {
                Run(conn, "DELETE FROM temp.sys_databases");
                var names = Databases();
                for (int i = 0; i < names.Count; i++)
                {
                    using var ins = conn.CreateCommand();
                    ins.CommandText = "INSERT INTO temp.sys_databases VALUES ($n, $i)";
                    ins.Parameters.AddWithValue("$n", names[i]); ins.Parameters.AddWithValue("$i", i + 1);
                    ins.ExecuteNonQuery();
                }
            }
            using var cmd = Command(sql, t, prms);
            using var r = cmd.ExecuteReader();
            if (r.FieldCount > 0)
            {
                var set = ReadSet(r, t);
                RowCount = set.Rows.Count;
                results.Add(new StmtResult { Set = set, Count = RowCount, CurCmd = 0xC1 });
            }
            else if (first is "INSERT" or "UPDATE" or "DELETE")
            {
                RowCount = r.RecordsAffected;
                results.Add(new StmtResult { Count = RowCount, CurCmd = (byte)(first == "INSERT" ? 0xC3 : first == "DELETE" ? 0xC4 : 0xC5) });
            }
            else { RowCount = 0; results.Add(new StmtResult()); }
            return true;
        }
        catch (Exception e)
        {
            results.Add(Fail(sql ?? string.Join(" ", t), e));
            return false;
        }
    }

    ResultSet ReadSet(SqliteDataReader r, List<Tok> toks)
    {
        int n = r.FieldCount;
        var set = new ResultSet();
        var decl = new string[n];
        while (r.Read())
        {
            var row = new object[n];
            for (int i = 0; i < n; i++)
            {
                if (set.Rows.Count == 0) decl[i] = r.GetDataTypeName(i);
                row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
            }
            set.Rows.Add(row);
        }
        if (set.Rows.Count == 0)
            for (int i = 0; i < n; i++) try { decl[i] = r.GetDataTypeName(i); } catch (InvalidOperationException) { }
        var items = TSql.SelectItems(toks);
        if (items.Count != n) items = null;
        for (int i = 0; i < n; i++)
        {
            var values = set.Rows.Select(row => row[i]).Where(v => v != null).ToList();
            var col = new Column { Name = r.GetName(i) };
            string d = (decl[i] ?? "").ToLowerInvariant();
            var item = items?[i];
            // SQLite reports only a generic type here, so the column type is guessed from the
            // values. An empty result gives Int and mixed value types give NVarChar, where SQL
            // Server would report the column's declared type.
            if (d is "" or "integer" or "real" or "text" or "blob")
            {
                if (item != null && item.Where((x, k) => x.Is("as") && k + 1 < item.Count && item[k + 1].Is("bit")).Any()) col.Type = ColType.Bit;
                else if (item != null && item.Any(x => x.Is("scope_identity") || x.Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase))) col.Type = ColType.Decimal;
                else col.Type = values.Count == 0 ? ColType.Int : values.Select(v => v.GetType()).Distinct().Count() > 1 ? ColType.NVarChar
                    : values[0] switch { long => ColType.Int, double => ColType.Float, byte[] => ColType.VarBinary, _ => ColType.NVarChar };
            }
            else col.Type = d.Contains("bigint") ? ColType.BigInt : d.Contains("int") ? ColType.Int : d == "bit" ? ColType.Bit
                : d.Contains("uniqueidentifier") ? ColType.Guid : d.Contains("date") || d.Contains("time") && !d.Contains("stamp") ? ColType.DateTime
                : d.Contains("binary") || d is "image" or "rowversion" or "timestamp" ? ColType.VarBinary
                : d is "decimal" or "numeric" or "money" or "smallmoney" ? ColType.Decimal : d is "float" or "double" ? ColType.Float : ColType.NVarChar;
            if (col.Type == ColType.Int && values.Any(v => v is long l && (l < int.MinValue || l > int.MaxValue))) col.Type = ColType.BigInt;
            foreach (var row in set.Rows) if (row[i] != null) row[i] = ConvertTo(col.Type, row[i]);
            if (col.Type == ColType.Decimal) col.Scale = (byte)set.Rows.Select(row => row[i] is decimal m ? m.Scale : 0).DefaultIfEmpty(0).Max();
            col.Max = col.Type == ColType.NVarChar ? set.Rows.Any(row => row[i] is string s && s.Length > 4000)
                    : col.Type == ColType.VarBinary && set.Rows.Any(row => row[i] is byte[] b && b.Length > 8000);
            set.Columns.Add(col);
        }
        return set;
    }

    static object ConvertTo(ColType type, object v) => type switch
    {
        ColType.Int => Convert.ToInt32(v, Inv),
        ColType.BigInt => Convert.ToInt64(v, Inv),
        ColType.Bit => v is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToDouble(v, Inv) != 0,
        ColType.Float => Convert.ToDouble(v, Inv),
        ColType.Decimal => v is string s ? decimal.Parse(s, NumberStyles.Float, Inv) : Convert.ToDecimal(v, Inv),
        ColType.NVarChar => v is byte[] b ? Encoding.UTF8.GetString(b) : Convert.ToString(v, Inv),
        ColType.VarBinary => v is byte[] ? v : Encoding.UTF8.GetBytes(Convert.ToString(v, Inv)),
        ColType.DateTime => DateTime.Parse((string)v, Inv),
        ColType.Guid => v is byte[] g ? new Guid(g) : Guid.Parse((string)v),
        _ => v
    };
}
