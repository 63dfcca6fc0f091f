// Stand-in for SQL Server (TDS over SQLite) used to run the project here.
// One client connection: login, SQL batches, RPC sp_executesql, transactions, results.
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

sealed class Session : IDisposable
{
    static int _nextSpid = 51;
    static long _nextTran;

    readonly Catalog _cat;
    readonly SqliteConnection _db;
    TdsStream _tds;
    Dictionary<string, (object Value, SqlType Type)> _params = new(StringComparer.OrdinalIgnoreCase);

    public bool NoCount;
    public string IdentityInsert;
    public object LastIdentity;
    public long LastRowCount;
    public int TranCount;
    public readonly int Spid = Interlocked.Increment(ref _nextSpid);
    byte[] _tranId;
    string _declared = "", _statement = "";   // sp_executesql's parameter list and statement, for messages

    public Session(Catalog cat, string databaseFile)
    {
        _cat = cat;
        _db = new SqliteConnection(new SqliteConnectionStringBuilder
        {
            DataSource = databaseFile, Pooling = false, DefaultTimeout = 60
        }.ToString());
        Functions.Register(_db);
        _db.Open();
    }

    public void Dispose()
    {
        try { _db.Dispose(); } catch { }
    }

    public SqlType ParamType(string name) => _params.TryGetValue(name, out var p) ? p.Type : null;

    /// <summary>The error SQL Server gives for a parameter that has no value.</summary>
    public SqlError MissingParam(string name) =>
        Regex.IsMatch(_declared, "(^|[^@\\w])" + Regex.Escape(name) + "(?![\\w@$#])", RegexOptions.IgnoreCase)
            ? new SqlError(8178, $"The parameterized query '({_declared}){_statement}' expects the parameter '{name}', which was not supplied.")
            : new SqlError(137, $"Must declare the scalar variable \"{name}\".");

    // ---------------- the connection ----------------
    public void Serve(TcpClient client)
    {
        client.NoDelay = true;
        _tds = new TdsStream(client.GetStream()) { Spid = (ushort)Spid };
        try
        {
            while (true)
            {
                var msg = _tds.Read();
                if (msg == null) break;
                var w = new TokenWriter { PacketData = _tds.PacketSize - 8 };
                if ((msg.Status & 0x18) != 0) ResetConnection(w, (msg.Status & 0x10) != 0);
                switch (msg.Type)
                {
                    case 0x12: _tds.Write(0x04, PreLoginResponse()); continue;
                    case 0x10:
                    {
                        int size = Login(msg.Data, w);
                        _tds.Write(0x04, w.ToArray());
                        _tds.PacketSize = size;
                        continue;
                    }
                    case 0x01:
                    {
                        var r = new TdsReader(msg.Data);
                        r.SkipAllHeaders();
                        _params = new(StringComparer.OrdinalIgnoreCase);
                        _declared = "";
                        RunBatch(Encoding.Unicode.GetString(msg.Data, r.Pos, msg.Data.Length - r.Pos), w, false);
                        w.FinishBatch();
                        break;
                    }
                    case 0x03: Rpc(msg.Data, w); break;
                    case 0x0E: TransactionRequest(msg.Data, w); break;
                    case 0x06: w.Done(0xFD, TokenWriter.DoneAttn, 0, 0); break;
                    default:
                        w.Error(4002, $"The incoming tabular data stream (TDS) protocol stream is incorrect (packet type {msg.Type}).");
                        w.Done(0xFD, TokenWriter.DoneError, 0, 0);
                        break;
                }
                _tds.Write(0x04, w.ToArray());
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        finally
        {
            if (TranCount > 0) { try { Exec("ROLLBACK"); } catch { } }
            client.Close();
        }
    }

    static byte[] PreLoginResponse()
    {
        // options: VERSION, ENCRYPTION (not supported: the client stays in clear text), INSTOPT, MARS (off)
        var opts = new (byte Token, byte[] Data)[]
        {
            (0x00, new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }),
            (0x01, new byte[] { 0x02 }),
            (0x02, new byte[] { 0x00 }),
            (0x04, new byte[] { 0x00 }),
        };
        var ms = new MemoryStream();
        int offset = opts.Length * 5 + 1;
        foreach (var (token, data) in opts)
        {
            ms.WriteByte(token);
            ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
            ms.WriteByte((byte)(data.Length >> 8)); ms.WriteByte((byte)data.Length);
            offset += data.Length;
        }
        ms.WriteByte(0xFF);
        foreach (var (_, data) in opts) ms.Write(data);
        return ms.ToArray();
    }

    /// <summary>Accepts any login; returns the packet size agreed on.</summary>
    static int Login(byte[] d, TokenWriter w)
    {
        var r = new TdsReader(d, 8);
        int packetSize = (int)r.U32();
        if (packetSize < 512 || packetSize > 32767) packetSize = 4096;
        w.EnvChange(1, "hospital", "master");
        w.Info(5701, "Changed database context to 'hospital'.");
        w.EnvChangeBytes(7, TokenWriter.Collation, null);
        w.EnvChange(2, "us_english", "");
        w.EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
        w.LoginAck();
        w.Done(0xFD, 0, 0, 0);
        return packetSize;
    }

    void ResetConnection(TokenWriter w, bool keepTran = false)
    {
        if (TranCount > 0 && !keepTran) { try { Exec("ROLLBACK"); } catch { } TranCount = 0; _tranId = null; }
        NoCount = false; IdentityInsert = null; LastIdentity = null; LastRowCount = 0;
        w.EnvChangeBytes(18, null, null);
    }

    // ---------------- requests ----------------
    void Rpc(byte[] d, TokenWriter w)
    {
        var r = new TdsReader(d);
        r.SkipAllHeaders();
        while (r.More)
        {
            ushort nameLen = r.U16();
            string proc; int procId = 0;
            if (nameLen == 0xFFFF) { procId = r.U16(); proc = procId == 10 ? "sp_executesql" : "#" + procId; }
            else proc = r.Ucs2(nameLen);
            r.U16();   // option flags
            var args = new List<(string Name, object Value, SqlType Type, bool Default)>();
            SqlError bad = null;
            try
            {
                while (r.More && r.Peek != 0x80 && r.Peek != 0xFF && r.Peek != 0xFE)
                {
                    string name = r.BVarChar();
                    byte flags = r.U8();
                    var (v, t) = r.ParamValue();
                    args.Add((name, v, t, (flags & 0x02) != 0));
                }
            }
            catch (SqlError e) { bad = e; r.Pos = d.Length; }
            if (r.More) r.U8();   // batch separator

            if (bad != null) { w.Error(bad.Number, bad.Message); }
            else if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                _params = new(StringComparer.OrdinalIgnoreCase);
                for (int i = 2; i < args.Count; i++)
                    if (!args[i].Default) _params[args[i].Name] = (args[i].Value, args[i].Type);
                _declared = args.Count > 1 ? args[1].Value as string ?? "" : "";
                _statement = args.Count > 0 ? args[0].Value as string ?? "" : "";
                if (args.Count > 0 && args[0].Value is string sql) RunBatch(sql, w, true);
            }
            else if (proc.Equals("sp_reset_connection", StringComparison.OrdinalIgnoreCase)) ResetConnection(w);
            else w.Error(2812, $"Could not find stored procedure '{proc}'.");
            w.ReturnStatus(0);
            w.Done(0xFE, r.More ? TokenWriter.DoneMore : (ushort)0, 0, 0);
        }
    }

    void TransactionRequest(byte[] d, TokenWriter w)
    {
        var r = new TdsReader(d);
        r.SkipAllHeaders();
        ushort type = r.U16();
        try
        {
            switch (type)
            {
                case 5: Begin(w); break;                                         // TM_BEGIN_XACT
                case 7:                                                            // TM_COMMIT_XACT
                {
                    r.BVarChar();
                    byte flags = r.More ? r.U8() : (byte)0;
                    Commit(w);
                    if ((flags & 1) != 0) Begin(w);
                    break;
                }
                case 8:                                                            // TM_ROLLBACK_XACT
                {
                    string name = r.BVarChar();
                    byte flags = r.More ? r.U8() : (byte)0;
                    if (name.Length > 0 && TranCount > 0) { Exec($"ROLLBACK TO \"{name}\""); break; }
                    Rollback(w);
                    if ((flags & 1) != 0) Begin(w);
                    break;
                }
                case 9: { string name = r.BVarChar(); if (TranCount > 0) Exec($"SAVEPOINT \"{name}\""); break; }  // TM_SAVE_XACT
                default: break;                                                    // DTC requests: nothing to do
            }
            w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e)
        {
            var (num, msg) = Map(e);
            w.Error(num, msg);
            w.Done(0xFD, TokenWriter.DoneError, 0, 0);
        }
    }

    void Begin(TokenWriter w)
    {
        if (TranCount == 0)
        {
            Exec("BEGIN IMMEDIATE");
            _tranId = BitConverter.GetBytes(Interlocked.Increment(ref _nextTran));
            w?.EnvChangeBytes(8, _tranId, null);
        }
        TranCount++;
    }

    void Commit(TokenWriter w)
    {
        if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--TranCount > 0) return;
        Exec("COMMIT");
        w?.EnvChangeBytes(9, null, _tranId);
        _tranId = null;
    }

    void Rollback(TokenWriter w)
    {
        if (TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        Exec("ROLLBACK");
        TranCount = 0;
        w?.EnvChangeBytes(10, null, _tranId);
        _tranId = null;
    }

    void Exec(string sql)
    {
        using var cmd = _db.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    /// <summary>Runs a script (schema.sql, seed.sql) in one transaction; throws on the first error.</summary>
    public void RunScript(string sql, string what)
    {
        var w = new TokenWriter();
        Exec("BEGIN");
        try
        {
            foreach (var st in new Parser(sql).ParseBatch()) Run(st, w, 0xFD);
            Exec("COMMIT");
        }
        catch (Exception e)
        {
            try { Exec("ROLLBACK"); } catch { }
            var (num, msg) = Map(e);
            throw new InvalidOperationException($"{what}: error {num}: {msg}", e);
        }
    }

    // ---------------- batches ----------------
    /// <summary>Runs a batch; errors stop it and go out as ERROR tokens. Returns false when it failed.</summary>
    public bool RunBatch(string sql, TokenWriter w, bool inProc)
    {
        byte done = inProc ? (byte)0xFF : (byte)0xFD;
        List<Stmt> stmts;
        try { stmts = new Parser(sql).ParseBatch(); }
        catch (SqlError e)
        {
            w.Error(e.Number, e.Message);
            w.Done(done, TokenWriter.DoneError | TokenWriter.DoneMore, 0, 0);
            return false;
        }
        foreach (var st in stmts)
        {
            try { Run(st, w, done); }
            catch (Exception e) when (e is not IOException)
            {
                var (num, msg) = Map(e);
                w.Error(num, msg);
                w.Done(done, TokenWriter.DoneError | TokenWriter.DoneMore, 0, 0);
                return false;
            }
        }
        return true;
    }

    void Run(Stmt st, TokenWriter w, byte done)
    {
        switch (st)
        {
            case Block b: foreach (var s in b.Body) Run(s, w, done); return;
            case IfStmt i:
            {
                var plan = new Translator(_cat, this).Condition(i.Cond);
                var rows = Query(plan, out _);
                bool yes = rows.Count > 0 && Convert.ToInt64(rows[0][0]) == 1;
                var branch = yes ? i.Then : i.Else;
                if (branch != null) Run(branch, w, done);
                return;
            }
            case TranStmt t:
                switch (t.Op)
                {
                    case "BEGIN": Begin(w); break;
                    case "COMMIT": Commit(w); break;
                    case "ROLLBACK": Rollback(w); break;
                }
                w.Done(done, TokenWriter.DoneMore, 0, 0);
                return;
        }
        RunPlan(new Translator(_cat, this).Translate(st), w, done);
    }

    void Bind(SqliteCommand cmd, Plan plan)
    {
        foreach (var (name, sqliteName) in plan.Params)
        {
            var v = _params[name].Value;
            object sv = v switch
            {
                null => DBNull.Value,
                bool b => b ? 1L : 0L,
                decimal m => m == Math.Truncate(m) && Math.Abs(m) < long.MaxValue ? (long)m : (double)m,
                float f => (double)f,
                DateTime dt => Conv.CanonicalText(dt),
                Guid g => g.ToString().ToUpperInvariant(),
                _ => v
            };
            cmd.Parameters.AddWithValue(sqliteName, sv);
        }
    }

    List<object[]> Query(Plan plan, out int fieldCount)
    {
        using var cmd = _db.CreateCommand();
        for (int i = 0; i < plan.Sql.Count - 1; i++) { cmd.CommandText = plan.Sql[i]; cmd.ExecuteNonQuery(); }
        cmd.CommandText = plan.Sql[^1];
        Bind(cmd, plan);
        using var rdr = cmd.ExecuteReader();
        fieldCount = rdr.FieldCount;
        var rows = new List<object[]>();
        while (rdr.Read())
        {
            var row = new object[rdr.FieldCount];
            for (int k = 0; k < row.Length; k++) { var v = rdr.GetValue(k); row[k] = v is DBNull ? null : v; }
            rows.Add(row);
        }
        return rows;
    }

    void RunPlan(Plan plan, TokenWriter w, byte done)
    {
        if (plan.Sql.Count == 0) { plan.Effect?.Invoke(); w.Done(done, TokenWriter.DoneMore, 0, 0); return; }
        long count;
        if (plan.Query)
        {
            var rows = Query(plan, out _);
            count = rows.Count;
            WriteResult(plan.Names, plan.Types, rows, w);
        }
        else
        {
            using var cmd = _db.CreateCommand();
            int n = 0;
            foreach (var sql in plan.Sql)
            {
                cmd.CommandText = sql;
                cmd.Parameters.Clear();
                Bind(cmd, plan);
                n = cmd.ExecuteNonQuery();
            }
            count = n;
        }
        plan.Effect?.Invoke();
        if (plan.InsertTable?.Identity != null && count > 0)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT last_insert_rowid()";
            LastIdentity = cmd.ExecuteScalar();
        }
        LastRowCount = count;
        ushort status = TokenWriter.DoneMore;
        if (plan.Count && !NoCount) status |= TokenWriter.DoneCount;
        if (TranCount > 0) status |= TokenWriter.DoneInXact;
        w.Done(done, status, plan.CurCmd, plan.Count ? count : 0);
    }

    /// <summary>Sends a result set, typing each column from the statement or, failing that, from its values.</summary>
    static void WriteResult(List<string> names, List<SqlType> types, List<object[]> rows, TokenWriter w)
    {
        int n = names.Count;
        var wires = new Wire[n];
        var values = rows.Select(r => new object[n]).ToArray();
        for (int c = 0; c < n; c++)
        {
            var t = types[c].Known ? types[c] : Conv.Guess(rows.Select(r => r[c]));
            bool ok = true;
            for (int i = 0; i < rows.Count && ok; i++)
            {
                try { values[i][c] = Conv.ToClr(rows[i][c], t); }
                catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException or ArgumentException) { ok = false; }
            }
            if (!ok)
            {
                var src = t;
                t = SqlType.NVarChar;
                for (int i = 0; i < rows.Count; i++)
                    values[i][c] = rows[i][c] is string s ? s : Conv.ToText(rows[i][c], src.IsDate ? SqlType.Unknown : src);
            }
            if (t.Kind == Kind.Decimal)
            {
                int intDigits = 1;
                foreach (var r in values)
                    if (r[c] is decimal m) intDigits = Math.Max(intDigits, Math.Truncate(Math.Abs(m)).ToString(CultureInfo.InvariantCulture).Length);
                if (intDigits > t.Precision - t.Scale) t = new SqlType(Kind.Decimal, 0, 38, t.Scale);
            }
            bool max = t.IsText && (t.Length < 0 || values.Any(r => r[c] is string s && s.Length > 4000));
            wires[c] = Wire.For(t, max);
        }
        w.ColMetadata(names, wires);
        foreach (var r in values) w.Row(r, wires);
    }

    /// <summary>SQL Server's number and message for an exception.</summary>
    static (int, string) Map(Exception e)
    {
        if (e is SqlError se) return (se.Number, se.Message);
        string m = e.Message;
        int a = m.IndexOf('\u0001');
        if (a >= 0)
        {
            int b = m.IndexOf('\u0001', a + 1);
            string text = m[(b + 1)..];
            if (text.EndsWith("'.")) text = text[..^2];
            return (int.Parse(m[(a + 1)..b], CultureInfo.InvariantCulture), text);
        }
        if (e is SqliteException sq)
        {
            string inner = m;
            int q1 = m.IndexOf('\''), q2 = m.LastIndexOf('\'');
            if (q1 >= 0 && q2 > q1) inner = m[(q1 + 1)..q2];
            if (inner.StartsWith("NOT NULL constraint failed: "))
            {
                var parts = inner["NOT NULL constraint failed: ".Length..].Split('.');
                return (515, $"Cannot insert the value NULL into column '{parts[^1]}', table 'hospital.dbo.{parts[0]}'; column does not allow nulls. INSERT fails.");
            }
            if (inner.StartsWith("UNIQUE constraint failed: "))
            {
                var parts = inner["UNIQUE constraint failed: ".Length..].Split('.');
                return (2627, $"Violation of PRIMARY KEY constraint 'PK_{parts[0]}'. Cannot insert duplicate key in object 'dbo.{parts[0]}'.");
            }
            if (inner.StartsWith("no such table: ")) return (208, $"Invalid object name '{inner[15..]}'.");
            if (inner.StartsWith("no such column: ")) return (207, $"Invalid column name '{inner[16..]}'.");
            if (inner.Contains("database is locked") || sq.SqliteErrorCode == 5) return (1222, "Lock request time out period exceeded.");
            return (50000, inner);
        }
        return (50000, m);
    }
}
