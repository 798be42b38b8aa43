// Stands in for SQL Server, speaking TDS in front of PostgreSQL: the PostgreSQL connection that does the real work.
using System.Diagnostics;
using Npgsql;
using NpgsqlTypes;

class Result
{
    public List<(string name, ColType type)> Cols; // null: no result set
    public List<object[]> Rows = new();
    public long Affected;
}

class Backend : IDisposable
{
    readonly Config cfg; readonly string user, password;
    NpgsqlConnection conn;
    public string Database; // as the client names it
    public Catalog Cat;
    volatile NpgsqlCommand current;
    public void Cancel() { try { current?.Cancel(); } catch (Exception) { } }
    public Backend(Config c, string user, string password) { cfg = c; this.user = user; this.password = password; }

    /// <summary>
    /// An empty name or master is served by PostgreSQL's postgres database, while the client is
    /// still told master; in SQL Server, master is a system database of its own.
    /// </summary>
    public static string PgName(string db) => string.IsNullOrEmpty(db) || db.Equals("master", StringComparison.OrdinalIgnoreCase) ? "postgres" : db;

    public void Open(string db)
    {
        var cs = new NpgsqlConnectionStringBuilder
        {
            Host = cfg.PgHost, Port = cfg.PgPort, Username = user, Password = password, Database = PgName(db),
            Pooling = false, SearchPath = "dbo,public", CommandTimeout = 0, IncludeErrorDetail = true
        };
        var c = new NpgsqlConnection(cs.ConnectionString);
        c.Open();
        conn?.Dispose();
        conn = c; Database = string.IsNullOrEmpty(db) ? "master" : db;
        Reload();
    }

    public void Reload() => Cat = Catalog.Load(conn);

    public void Exec(string sql) { using var cmd = new NpgsqlCommand(sql, conn); cmd.ExecuteNonQuery(); }

    public Result Run(string sql, List<RpcParam> args, bool typed)
    {
        try { return RunCore(sql, args, typed); } finally { current = null; }
    }

    Result RunCore(string sql, List<RpcParam> args, bool typed)
    {
        using var cmd = new NpgsqlCommand(sql, conn);
        current = cmd;
        foreach (var a in args)
            cmd.Parameters.Add(typed
                ? new NpgsqlParameter { NpgsqlDbType = a.PgType, Value = a.Value ?? DBNull.Value }
                : new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = a.Value == null ? DBNull.Value : ColType.Text(a.Value) });
        var res = new Result();
        using (var r = cmd.ExecuteReader())
        {
            if (r.FieldCount > 0 && r.GetDataTypeName(0) != "void")
            {
                var types = Enumerable.Range(0, r.FieldCount).Select(r.GetDataTypeName).ToArray();
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    for (int i = 0; i < row.Length; i++)
                    {
                        if (r.IsDBNull(i)) continue;
                        try { row[i] = r.GetValue(i); } catch (InvalidCastException) { row[i] = r.GetFieldValue<string>(i); }
                    }
                    res.Rows.Add(row);
                }
                res.Cols = Enumerable.Range(0, r.FieldCount).Select(i =>
                {
                    string name = r.GetName(i) == "?column?" ? "" : r.GetName(i);
                    return (name, ColType.ForPg(types[i], name, Cat, res.Rows, i));
                }).ToList();
            }
            while (r.NextResult()) { }
            r.Close();
            res.Affected = r.RecordsAffected;
        }
        return res;
    }

    // BACKUP DATABASE: a pg_dump of the database to the given file
    public void Dump(string db, string path)
    {
        // The backup is a pg_dump script of the PostgreSQL database, not the native backup file
        // that SQL Server's BACKUP DATABASE writes, so SQL Server's RESTORE cannot read it.
        var psi = new ProcessStartInfo("pg_dump") { RedirectStandardError = true, UseShellExecute = false };
        foreach (var a in new[] { "-h", cfg.PgHost, "-p", cfg.PgPort.ToString(), "-U", user, "-f", path, "-d", PgName(db) }) psi.ArgumentList.Add(a);
        psi.Environment["PGPASSWORD"] = password;
        using var p = Process.Start(psi);
        string err = p.StandardError.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0) throw new ApplicationException("BACKUP DATABASE failed: " + err.Trim());
    }

    public bool DatabaseExists(string db)
    {
        using var cmd = new NpgsqlCommand("SELECT count(*) FROM pg_database WHERE datname = $1", conn);
        cmd.Parameters.Add(new NpgsqlParameter { Value = PgName(db) });
        return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
    }

    public void Dispose() => conn?.Dispose();
}
