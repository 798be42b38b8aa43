// Stands in for SQL Server, speaking TDS in front of PostgreSQL: one client connection's requests (PRELOGIN, LOGIN7, batches, RPC, transactions).
using System.Text;
using Npgsql;

class Session : IDisposable
{
    const string Server = "SQLSTANDIN";
    readonly Connection conn; readonly Config cfg;
    Backend be; string loginDb; long txId, txCount;

    public Session(Connection c, Config cfg) { conn = c; this.cfg = cfg; }
    public void Dispose() => be?.Dispose();
    public void Cancel() => be?.Cancel();

    public void Handle(Channel ch, byte type, byte status, byte[] data)
    {
        var w = new TdsWriter();
        try
        {
            switch (type)
            {
                case 0x12: ch.Send(PreLogin(data)); return;
                case 0x10: Login(ch, data); return;
                case 0x06: w.Done(0xFD, TdsWriter.DONE_ATTN, 0, 0); break;
                case 0x01:
                    {
                        Reset(w, status);
                        var r = new TdsReader(data); r.SkipAllHeaders();
                        Batch(w, r.Chars((data.Length - r.Pos) / 2), new List<RpcParam>(), false);
                        break;
                    }
                case 0x03: Reset(w, status); Rpc(w, data); break;
                case 0x0E: Reset(w, status); Tm(w, data); break;
                // Message types not handled above, such as bulk load, are refused with an error,
                // where SQL Server would carry them out.
                default: throw new NotSupportedException($"TDS message type {type}");
            }
        }
        catch (Exception e)
        {
            cfg.Log($"request failed: {e}");
            // Every failure is reported with severity 16, where SQL Server's severity depends on
            // the error.
            w.Message(true, Number(e), 16, Text(e), Server);
            w.Done(0xFD, TdsWriter.DONE_ERROR, 0, 0);
        }
        ch.Send(w.ToArray());
    }

    static byte[] PreLogin(byte[] req)
    {
        byte mars = 0;
        for (int i = 0; req[i] != 0xFF; i += 5)
            if (req[i] == 4) mars = req[(req[i + 1] << 8) | req[i + 2]];
        var opts = new (byte id, byte[] val)[] { (0, new byte[] { 11, 0, 0x08, 0x34, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (4, new byte[] { mars }) };
        var w = new TdsWriter(); int off = opts.Length * 5 + 1;
        foreach (var (id, val) in opts) { w.U8(id); w.U8((byte)(off >> 8)); w.U8((byte)off); w.U8(0); w.U8((byte)val.Length); off += val.Length; }
        w.U8(0xFF);
        foreach (var (_, val) in opts) w.Bytes(val);
        return w.ToArray();
    }

    void Login(Channel ch, byte[] d)
    {
        int packet = BitConverter.ToInt32(d, 8);
        string Field(int at, bool pwd = false)
        {
            int ib = BitConverter.ToUInt16(d, at), cch = BitConverter.ToUInt16(d, at + 2);
            var b = new byte[cch * 2]; Array.Copy(d, ib, b, 0, b.Length);
            if (pwd) for (int i = 0; i < b.Length; i++) { int x = b[i] ^ 0xA5; b[i] = (byte)((x << 4 | x >> 4) & 0xFF); }
            return Encoding.Unicode.GetString(b);
        }
        string user = Field(40), pwd = Field(44, true), db = Field(68);
        var w = new TdsWriter();
        try
        {
            // The LOGIN7 user name and password are tried as a PostgreSQL role, so the logins are
            // PostgreSQL's; integrated (SSPI) authentication is not read.
            be = new Backend(cfg, user, pwd);
            be.Open(db);
        }
        catch (Exception e)
        {
            cfg.Log($"login of {user} to {db} failed: {e.Message}");
            // The PostgreSQL reason is added to the message the client sees, whereas SQL Server
            // sends only the plain login-failed text and keeps the reason for its error log.
            w.Message(true, 18456, 14, $"Login failed for user '{user}'. ({e.Message})", Server);
            w.Done(0xFD, TdsWriter.DONE_ERROR, 0, 0);
            ch.Send(w.ToArray());
            return;
        }
        loginDb = be.Database;
        if (packet < 512 || packet > 32767) packet = 4096;
        w.EnvChange(1, be.Database, "master");
        w.EnvChangeBin(7, ColType.DefaultCollation, Array.Empty<byte>());
        w.EnvChange(2, "us_english", "");
        w.LoginAck(new byte[] { 0x74, 0, 0, 4 }, "Microsoft SQL Server", new byte[] { 11, 0, 0x08, 0x34 });
        w.EnvChange(4, packet.ToString(), "4096");
        w.Done(0xFD, 0, 0, 0);
        ch.Send(w.ToArray());
        conn.PacketSize = packet;
    }

    // Reset-connection flag on a pooled connection's first request: back to the login state
    void Reset(TdsWriter w, byte status)
    {
        // Only the open transaction and the current database are put back; SQL Server's reset also
        // drops temporary tables and restores session settings such as SET options.
        if ((status & 0x18) == 0) return;
        if ((status & 0x08) != 0 && txId != 0) { be.Exec("ROLLBACK"); w.EnvChangeBin(10, Array.Empty<byte>(), Desc(txId)); txId = 0; }
        if (be.Database != loginDb) { string old = be.Database; be.Open(loginDb); w.EnvChange(1, loginDb, old); }
        w.EnvChangeBin(18, Array.Empty<byte>(), Array.Empty<byte>());
    }

    static byte[] Desc(long id) => BitConverter.GetBytes(id);

    // Transaction manager request: begin, commit, rollback, save
    void Tm(TdsWriter w, byte[] d)
    {
        var r = new TdsReader(d); r.SkipAllHeaders();
        int req = r.U16();
        switch (req)
        {
            case 5: Begin(w); break;
            case 7: case 8:
                {
                    string name = r.BVarChar(); byte flags = r.U8();
                    if (req == 8 && name != "") { be.Exec($"ROLLBACK TO SAVEPOINT \"{name}\""); break; }
                    End(w, req == 7);
                    if ((flags & 1) != 0) Begin(w);
                    break;
                }
            case 9: be.Exec($"SAVEPOINT \"{r.BVarChar()}\""); break;
            default: throw new NotSupportedException($"transaction manager request {req} (distributed transactions are not supported)");
        }
        w.Done(0xFD, 0, TdsWriter.CMD_TRAN, 0);
    }

    void Begin(TdsWriter w)
    {
        be.Exec("BEGIN");
        txId = ++txCount;
        w.EnvChangeBin(8, Desc(txId), Array.Empty<byte>());
    }

    void End(TdsWriter w, bool commit)
    {
        if (txId == 0) throw new PostgresLikeException(commit ? 3902 : 3903, "The " + (commit ? "COMMIT" : "ROLLBACK") + " TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        long id = txId; txId = 0;
        try { be.Exec(commit ? "COMMIT" : "ROLLBACK"); w.EnvChangeBin(commit ? (byte)9 : (byte)10, Array.Empty<byte>(), Desc(id)); }
        catch { w.EnvChangeBin(10, Array.Empty<byte>(), Desc(id)); throw; } // a failed COMMIT (deferred constraint) rolls back
    }

    void Rpc(TdsWriter w, byte[] d)
    {
        var r = new TdsReader(d); r.SkipAllHeaders();
        while (!r.End)
        {
            int nameLen = r.U16();
            // Of the procedures named by id, only sp_executesql is recognized; sp_prepare,
            // sp_execute and the like are not run as SQL Server runs them.
            string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "sp_?") : r.Chars(nameLen);
            r.U16(); // option flags
            var ps = new List<RpcParam>();
            while (!r.End && r.Peek != 0xFF && r.Peek != 0x80) ps.Add(ParamReader.Read(r));
            bool more = !r.End; if (more) r.U8();
            var outs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            bool ok;
            if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                ok = Batch(w, (string)ps[0].Value, ps.Skip(2).ToList(), true, outs);
            else
            {
                var call = "EXEC " + proc + " " + string.Join(", ", ps.Select(p => p.Name + (p.Output ? " OUTPUT" : "")));
                ok = Batch(w, call, ps, true, outs);
            }
            if (ok)
            {
                // The return status is always 0, where SQL Server sends the procedure's RETURN
                // value.
                w.ReturnStatus(0);
                for (int i = 0; i < ps.Count; i++)
                    if (ps[i].Output) w.ReturnValue(i, ps[i].Name, ps[i].Type, outs.TryGetValue(ps[i].Name, out var v) ? v : ps[i].Value);
            }
            w.Done(0xFE, (ok ? 0 : TdsWriter.DONE_ERROR) | (more ? TdsWriter.DONE_MORE : 0), TdsWriter.CMD_EXEC, 0);
        }
    }

    // Runs T-SQL statement by statement; false after the first error (its ERROR token is written)
    bool Batch(TdsWriter w, string sql, List<RpcParam> ps, bool inProc, Dictionary<string, object> outs = null)
    {
        byte doneTok = inProc ? (byte)0xFF : (byte)0xFD;
        List<List<Tok>> parts;
        try { parts = Translator.Split(sql); }
        catch (Exception e) { return Fail(w, doneTok, sql, "", e); }
        if (parts.Count == 0 && !inProc) { w.Done(doneTok, 0, 0, 0); return true; }
        for (int n = 0; n < parts.Count; n++)
        {
            int more = inProc || n < parts.Count - 1 ? TdsWriter.DONE_MORE : 0;
            Stmt st = null;
            try
            {
                st = new Translator(be.Cat).Translate(parts[n]);
                if (cfg.Trace) cfg.Log($"[{be.Database}] {Translator.Render(parts[n], new List<string>())}\n  => {st.Kind}: {st.Sql}");
                switch (st.Kind)
                {
                    case "use":
                        { string old = be.Database; be.Open(st.Arg); w.EnvChange(1, be.Database, old); w.Done(doneTok, more, 0, 0); continue; }
                    case "noop": w.Done(doneTok, more, 0, 0); continue;
                    case "begin": Begin(w); w.Done(doneTok, more, TdsWriter.CMD_TRAN, 0); continue;
                    case "commit": case "rollback": End(w, st.Kind == "commit"); w.Done(doneTok, more, TdsWriter.CMD_TRAN, 0); continue;
                    case "backup":
                        {
                            string path = st.PathText ?? Find(ps, st.PathParam)?.Value as string;
                            be.Dump(be.DatabaseExists(st.Arg) ? st.Arg : loginDb, path);
                            w.Done(doneTok, more, 0, 0); continue;
                        }
                    case "helpfile":
                        // sp_helpfile here gives three columns, with Size in megabytes as a
                        // number; SQL Server's version gives more columns, with sizes as text in
                        // KB.
                        st.Sql = "SELECT current_database()::text AS \"Name\", current_database() || '.mdf' AS \"FileName\", pg_database_size(current_database()) / 1048576.0::float8 AS \"Size\"";
                        break;
                }
                var args = st.Params.Select(p => Find(ps, p) ?? throw new PostgresLikeException(137, $"Must declare the scalar variable \"{p}\".")).ToList();
                var res = Run(parts[n], ref st, args);
                if (st.Kind == "proc" && st.Outputs.Count > 0)
                {
                    // OUTPUT parameters come back from the function's OUT columns of the same name
                    foreach (var (col, param) in st.Outputs)
                    {
                        int i = res.Cols?.FindIndex(c => c.name.Equals(col, StringComparison.OrdinalIgnoreCase)) ?? -1;
                        if (i >= 0 && res.Rows.Count > 0 && outs != null) outs[param] = res.Rows[0][i];
                    }
                    res.Cols = null;
                }
                if (res.Cols != null)
                {
                    w.ColMetadata(res.Cols);
                    foreach (var row in res.Rows) w.Row(res.Cols, row);
                    w.Done(doneTok, more | TdsWriter.DONE_COUNT, TdsWriter.CMD_SELECT, res.Rows.Count);
                }
                else if (st.Kind == "proc") w.Done(doneTok, more, st.CurCmd, 0);
                else w.Done(doneTok, more | TdsWriter.DONE_COUNT, st.CurCmd, Math.Max(0, res.Affected));
            }
            catch (Exception e) { return Fail(w, doneTok, sql, st?.Sql, e); }
        }
        return true;
    }

    static RpcParam Find(List<RpcParam> ps, string name) => ps.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

    // Runs one statement; in a transaction a savepoint keeps a failed statement from spoiling it (as in SQL Server).
    // A missing name reloads the catalog and translates again; a type clash retries with untyped parameters.
    Result Run(List<Tok> src, ref Stmt st, List<RpcParam> args)
    {
        for (int attempt = 0; ; attempt++)
        {
            bool sp = txId != 0;
            if (sp) be.Exec("SAVEPOINT tds_stmt");
            try
            {
                var res = be.Run(st.Sql, args, attempt != 1 || !st.Retyped);
                if (sp) be.Exec("RELEASE SAVEPOINT tds_stmt");
                return res;
            }
            catch (Exception e)
            {
                if (sp) be.Exec("ROLLBACK TO SAVEPOINT tds_stmt");
                if (attempt > 0 || e is not PostgresException pe || pe.SqlState is not ("42P01" or "42703" or "42883" or "42804" or "42725")) throw;
                if (pe.SqlState is "42P01" or "42703") { be.Reload(); var kind = st.Kind; st = new Translator(be.Cat).Translate(src); if (kind == "helpfile") throw; }
                else st.Retyped = true;
                args = st.Params.Select(p => args.FirstOrDefault(a => a.Name.Equals(p, StringComparison.OrdinalIgnoreCase)) ?? new RpcParam { Name = p }).ToList();
            }
        }
    }

    bool Fail(TdsWriter w, byte doneTok, string original, string translated, Exception e)
    {
        cfg.Log($"FAILED: {Text(e)}\n  T-SQL: {original}\n  PgSQL: {translated}");
        w.Message(true, Number(e), 16, Text(e), Server);
        w.Done(doneTok, TdsWriter.DONE_ERROR | (doneTok == 0xFF ? TdsWriter.DONE_MORE : 0), 0, 0);
        return false;
    }

    static string Text(Exception e) => e is PostgresException pe ? pe.MessageText + (pe.Detail != null ? " " + pe.Detail : "") : e.Message;

    // SQL Server's error number for a PostgreSQL error, where the code may look at it
    static int Number(Exception e) => e switch
    {
        PostgresLikeException le => le.Number,
        PostgresException pe => pe.SqlState switch
        {
            "42P01" => 208, "42703" => 207, "42883" => 195, "42601" => 102, "23505" => 2627, "23503" => 547,
            "23502" => 515, "22012" => 8134, "40001" or "40P01" => 1205, "22001" => 8152, "57014" => 3617, "3D000" => 911, _ => 50000
        },
        OperationCanceledException => 3617,
        _ => 50000
    };
}

class PostgresLikeException : Exception
{
    public int Number;
    public PostgresLikeException(int number, string msg) : base(msg) { Number = number; }
}
