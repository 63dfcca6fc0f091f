// Stand-in for SQL Server (TDS over SQLite) used to run the project here.
// Turns one parsed T-SQL statement into SQLite SQL, keeping the T-SQL type of every result column.
using System.Collections.Concurrent;
using System.Text;

namespace SqlServerStandIn;

sealed class Column
{
    public string Name; public SqlType Type; public bool Identity; public Expr Default; public bool NotNull;
}

sealed class Table
{
    public string Name; public List<Column> Cols = new();
    public Column Identity => Cols.FirstOrDefault(c => c.Identity);
    public Column Find(string n) => Cols.FirstOrDefault(c => c.Name.Equals(n, StringComparison.OrdinalIgnoreCase));
}

sealed class Catalog
{
    public readonly ConcurrentDictionary<string, Table> Tables = new(StringComparer.OrdinalIgnoreCase);
}

/// <summary>What the session runs for one statement.</summary>
sealed class Plan
{
    public List<string> Sql = new();          // run in order; the last one gives the rows / the row count
    public bool Query;                        // the last one returns rows
    public List<string> Names; public List<SqlType> Types;
    public ushort CurCmd;                     // TDS token of the statement kind (0xC1 select, 0xC3 insert, 0xC4 delete, 0xC5 update)
    public bool Count;                        // DONE carries a row count
    public Table InsertTable;                 // remember SCOPE_IDENTITY() after it
    public Action Effect;                     // SET options and the like
    public Dictionary<string, string> Params = new(StringComparer.OrdinalIgnoreCase); // T-SQL name -> SQLite name
}

readonly record struct X(string S, SqlType T, bool Col = false);

sealed class Src
{
    public string Alias;      // name the statement uses for it
    public string Emit;       // qualifier written into SQLite (null = none)
    public List<Column> Cols;
    public string TableName;
}

sealed class Scope
{
    public Scope Parent;
    public List<Src> Srcs = new();
    public List<(string Name, SqlType Type, string Sql)> Aliases;   // select-list names and what ORDER BY writes for them
}

sealed class Translator
{
    readonly Catalog _cat;
    readonly Session _s;
    readonly Plan _plan = new();

    public Translator(Catalog cat, Session s) { _cat = cat; _s = s; }

    static string Q(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    static string Lit(string s) => "'" + s.Replace("'", "''") + "'";

    Table Tab(string name) => _cat.Tables.TryGetValue(name, out var t) ? t : throw new SqlError(208, $"Invalid object name '{name}'.");

    public Plan Translate(Stmt st)
    {
        switch (st)
        {
            case Select s:
            {
                if (s.Into != null) throw new SqlError(156, "SELECT ... INTO is not supported by the stand-in.");
                var (sql, names, types) = EmitSelect(s, null);
                _plan.Sql.Add(sql); _plan.Query = true; _plan.Names = names; _plan.Types = types;
                _plan.CurCmd = 0xC1; _plan.Count = true;
                break;
            }
            case Insert i: PlanInsert(i); break;
            case Update u: PlanUpdate(u); break;
            case Delete d: PlanDelete(d); break;
            case Truncate t:
            {
                var tab = Tab(t.Table);
                _plan.Sql.Add($"DELETE FROM {Q(tab.Name)}");
                if (tab.Identity != null) _plan.Sql.Add($"DELETE FROM sqlite_sequence WHERE name = {Lit(tab.Name)}");
                break;
            }
            case SetOpt so: PlanSet(so); break;
            case CreateTable ct: PlanCreate(ct); break;
            case NoOp: break;
            default: throw new SqlError(102, "Statement not supported by the stand-in.");
        }
        return _plan;
    }

    /// <summary>SQL giving 1 or 0 for an IF condition.</summary>
    public Plan Condition(Expr cond)
    {
        var x = E(cond, new Scope());
        _plan.Sql.Add($"SELECT CASE WHEN {x.S} THEN 1 ELSE 0 END");
        _plan.Query = true;
        _plan.Names = new() { "" }; _plan.Types = new() { SqlType.Int };
        return _plan;
    }

    // ---------------- statements ----------------
    void PlanSet(SetOpt so)
    {
        if (so.Words.Count == 0) return;
        string opt = so.Words[0].S.ToUpperInvariant();
        string last = so.Words[^1].S.ToUpperInvariant();
        if (opt == "NOCOUNT") _plan.Effect = () => _s.NoCount = last == "ON";
        else if (opt == "IDENTITY_INSERT")
        {
            var names = so.Words.Skip(1).Take(so.Words.Count - 2).Where(w => w.T != TT.Op).ToList();
            var tab = Tab(names[^1].S);
            if (tab.Identity == null) throw new SqlError(8106, $"Table '{tab.Name}' does not have the identity property. Cannot perform SET operation.");
            _plan.Effect = () => _s.IdentityInsert = last == "ON" ? tab.Name : null;
        }
        // every other SET option (IMPLICIT_TRANSACTIONS OFF, ANSI_*, DATEFORMAT, TRANSACTION ISOLATION LEVEL...) changes nothing here
    }

    void PlanCreate(CreateTable ct)
    {
        var t = new Table { Name = ct.Name };
        var defs = new List<string>();
        bool hasIdentity = ct.Cols.Any(c => c.Identity);
        bool onePk = ct.Pk.Count == 0 && ct.Cols.Count(x => x.Pk) == 1;
        foreach (var c in ct.Cols)
        {
            t.Cols.Add(new Column { Name = c.Name, Type = c.Type, Identity = c.Identity, Default = c.Default, NotNull = c.NotNull });
            if (c.Identity) { defs.Add($"{Q(c.Name)} INTEGER PRIMARY KEY AUTOINCREMENT"); continue; }
            string decl = c.Type.Kind switch
            {
                Kind.Int or Kind.BigInt or Kind.SmallInt or Kind.TinyInt or Kind.Bit => "INTEGER",
                Kind.Decimal or Kind.Float or Kind.Real => "NUMERIC",
                Kind.NVarChar => "TEXT COLLATE SSCI",
                Kind.Guid => "TEXT COLLATE NOCASE",
                Kind.VarBinary => "BLOB",
                _ => "TEXT COLLATE SSDATE"
            };
            var sb = new StringBuilder($"{Q(c.Name)} {decl}");
            if (c.NotNull) sb.Append(" NOT NULL");
            if (c.Pk && onePk) sb.Append(hasIdentity ? " UNIQUE" : " PRIMARY KEY");
            else if (c.Unique) sb.Append(" UNIQUE");
            defs.Add(sb.ToString());
        }
        var pk = ct.Pk.Count > 0 ? ct.Pk : ct.Cols.Count(x => x.Pk) > 1 ? ct.Cols.Where(x => x.Pk).Select(x => x.Name).ToList() : null;
        if (pk != null) defs.Add((hasIdentity ? "UNIQUE (" : "PRIMARY KEY (") + string.Join(", ", pk.Select(Q)) + ")");
        _plan.Sql.Add($"CREATE TABLE {Q(ct.Name)} (\n  " + string.Join(",\n  ", defs) + "\n)");
        var idc = ct.Cols.FirstOrDefault(c => c.Identity);
        if (idc != null && idc.Seed != 1) _plan.Sql.Add($"INSERT INTO sqlite_sequence (name, seq) VALUES ({Lit(ct.Name)}, {idc.Seed - 1})");
        _plan.Effect = () => _cat.Tables[t.Name] = t;
    }

    string Store(X x, SqlType to)
    {
        if (x.S == "NULL") return "NULL";
        if (to.IsText && (!x.T.Known || x.T.IsText)) return x.S;
        var target = to.IsText ? SqlType.NVarCharMax : to;
        return $"tsql_convert('{target.Code}', {x.S}, NULL, '{x.T.Code}', 2)";
    }

    void PlanInsert(Insert ins)
    {
        var t = Tab(ins.Table);
        bool idIns = string.Equals(_s.IdentityInsert, t.Name, StringComparison.OrdinalIgnoreCase);
        List<Column> cols;
        if (ins.Cols != null)
        {
            cols = ins.Cols.Select(n => t.Find(n) ?? throw new SqlError(207, $"Invalid column name '{n}'.")).ToList();
            var idc = cols.FirstOrDefault(c => c.Identity);
            if (idc != null && !idIns)
                throw new SqlError(544, $"Cannot insert explicit value for identity column in table '{t.Name}' when IDENTITY_INSERT is set to OFF.");
        }
        else
        {
            if (idIns) throw new SqlError(8101, $"An explicit value for the identity column in table '{t.Name}' can only be specified when a column list is used and IDENTITY_INSERT is ON.");
            cols = t.Cols.Where(c => !c.Identity).ToList();
        }
        if (idIns && !cols.Any(c => c.Identity))
            throw new SqlError(545, $"Explicit value must be specified for identity column in table '{t.Name}' either when IDENTITY_INSERT is set to ON or when a replication user is inserting into a NOT FOR REPLICATION identity column.");
        var defaults = t.Cols.Where(c => c.Default != null && !c.Identity && !cols.Contains(c)).ToList();
        var allCols = cols.Concat(defaults).ToList();
        var empty = new Scope();
        string colList = allCols.Count == 0 ? "" : "(" + string.Join(", ", allCols.Select(c => Q(c.Name))) + ")";
        var sb = new StringBuilder($"INSERT INTO {Q(t.Name)} {colList} ");
        if (ins.Rows != null)
        {
            var rows = new List<string>();
            foreach (var row in ins.Rows)
            {
                if (row.Count < cols.Count)
                    throw ins.Cols != null
                        ? new SqlError(109, "There are more columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.")
                        : new SqlError(213, "Column name or number of supplied values does not match table definition.");
                if (row.Count > cols.Count)
                    throw ins.Cols != null
                        ? new SqlError(110, "There are fewer columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.")
                        : new SqlError(213, "Column name or number of supplied values does not match table definition.");
                var vals = row.Select((e, k) => Store(E(e, empty), cols[k].Type))
                              .Concat(defaults.Select(c => Store(E(c.Default, empty), c.Type)));
                rows.Add("(" + string.Join(", ", vals) + ")");
            }
            sb.Append("VALUES " + string.Join(", ", rows));
        }
        else if (ins.Source != null)
        {
            var (sql, _, types) = EmitSelect(ins.Source, null);
            if (types.Count != cols.Count) throw new SqlError(120, "The select list for the INSERT statement contains fewer items than the insert list. The number of SELECT values must match the number of INSERT columns.");
            var items = cols.Select((c, k) => Store(new X($"\"s\".\"c{k}\"", types[k]), c.Type))
                            .Concat(defaults.Select(c => Store(E(c.Default, empty), c.Type)));
            // name the inner columns c0, c1... so they can be picked by position
            string names = string.Join(", ", types.Select((_, k) => $"NULL AS \"c{k}\""));
            sb.Append($"SELECT {string.Join(", ", items)} FROM (SELECT {names} WHERE 0 UNION ALL SELECT * FROM ({sql})) AS \"s\"");
        }
        else
        {
            sb.Append(allCols.Count == 0 ? "DEFAULT VALUES" : "VALUES (" + string.Join(", ", defaults.Select(c => Store(E(c.Default, empty), c.Type))) + ")");
        }
        Returning(sb, ins.Output, t);
        _plan.Sql.Add(sb.ToString());
        _plan.CurCmd = 0xC3; _plan.Count = true; _plan.InsertTable = t;
    }

    void Returning(StringBuilder sb, List<SelItem> output, Table t)
    {
        if (output == null) return;
        var sc = new Scope();
        var cols = t.Cols;
        sc.Srcs.Add(new Src { Alias = "INSERTED", Emit = null, Cols = cols, TableName = t.Name });
        sc.Srcs.Add(new Src { Alias = "DELETED", Emit = null, Cols = cols, TableName = t.Name });
        var (items, names, types) = Items(output, sc);
        sb.Append(" RETURNING " + string.Join(", ", items));
        _plan.Query = true; _plan.Names = names; _plan.Types = types;
    }

    (Table t, string alias, From rest) UpdateTarget(string target, From from)
    {
        if (from == null) return (Tab(target), null, null);
        if (from is FTable ft && (Eq(ft.Alias, target) || Eq(ft.Name, target))) return (Tab(ft.Name), ft.Alias ?? ft.Name, null);
        var found = FindTable(from, target) ?? throw new SqlError(4104, $"The multi-part identifier \"{target}\" could not be bound.");
        return (Tab(found.Name), found.Alias ?? found.Name, from);
    }

    static FTable FindTable(From f, string name) => f switch
    {
        FTable t when Eq(t.Alias, name) || (t.Alias == null && Eq(t.Name, name)) => t,
        FJoin j => FindTable(j.L, name) ?? FindTable(j.R, name),
        FParen p => FindTable(p.F, name),
        _ => null
    };

    static bool Eq(string a, string b) => a != null && b != null && a.Equals(b, StringComparison.OrdinalIgnoreCase);

    void PlanUpdate(Update u)
    {
        if (u.Top != null) throw new SqlError(102, "UPDATE TOP is not supported by the stand-in.");
        var (t, alias, joined) = UpdateTarget(u.Target, u.From);
        var sc = new Scope();
        string where;
        var sb = new StringBuilder($"UPDATE {Q(t.Name)}");
        if (joined == null)
        {
            if (alias != null && !Eq(alias, t.Name)) sb.Append(" AS " + Q(alias));
            sc.Srcs.Add(new Src { Alias = alias ?? t.Name, Emit = alias ?? t.Name, Cols = t.Cols, TableName = t.Name });
            where = u.Where != null ? E(u.Where, sc).S : null;
        }
        else
        {
            // UPDATE a SET ... FROM t a JOIN ...: each target row takes its values from the joined row
            string from = EmitFrom(joined, sc);
            string w = u.Where != null ? " WHERE " + E(u.Where, sc).S : "";
            var set = u.Sets.Select(p => SetPart(t, p, sc, e => $"(SELECT {e} FROM {from}{(w == "" ? " WHERE " : w + " AND ")}{Q(alias)}.rowid = {Q(t.Name)}.rowid LIMIT 1)"));
            sb.Append(" SET " + string.Join(", ", set));
            sb.Append($" WHERE rowid IN (SELECT {Q(alias)}.rowid FROM {from}{w})");
            Returning(sb, u.Output, t);
            _plan.Sql.Add(sb.ToString()); _plan.CurCmd = 0xC5; _plan.Count = true;
            return;
        }
        sb.Append(" SET " + string.Join(", ", u.Sets.Select(p => SetPart(t, p, sc, e => e))));
        if (where != null) sb.Append(" WHERE " + where);
        Returning(sb, u.Output, t);
        _plan.Sql.Add(sb.ToString());
        _plan.CurCmd = 0xC5; _plan.Count = true;
    }

    string SetPart(Table t, (ECol Col, Expr E) p, Scope sc, Func<string, string> wrap)
    {
        var col = t.Find(p.Col.Name) ?? throw new SqlError(207, $"Invalid column name '{p.Col.Name}'.");
        if (col.Identity) throw new SqlError(8102, $"Cannot update identity column '{col.Name}'.");
        var x = E(p.E, sc);
        return $"{Q(col.Name)} = {wrap(Store(x, col.Type))}";
    }

    void PlanDelete(Delete d)
    {
        if (d.Top != null) throw new SqlError(102, "DELETE TOP is not supported by the stand-in.");
        var (t, alias, joined) = UpdateTarget(d.Target, d.From);
        var sc = new Scope();
        var sb = new StringBuilder($"DELETE FROM {Q(t.Name)}");
        if (joined == null)
        {
            if (alias != null && !Eq(alias, t.Name)) sb.Append(" AS " + Q(alias));
            sc.Srcs.Add(new Src { Alias = alias ?? t.Name, Emit = alias ?? t.Name, Cols = t.Cols, TableName = t.Name });
            if (d.Where != null) sb.Append(" WHERE " + E(d.Where, sc).S);
        }
        else
        {
            string from = EmitFrom(joined, sc);
            string w = d.Where != null ? " WHERE " + E(d.Where, sc).S : "";
            sb.Append($" WHERE rowid IN (SELECT {Q(alias)}.rowid FROM {from}{w})");
        }
        Returning(sb, d.Output, t);
        _plan.Sql.Add(sb.ToString());
        _plan.CurCmd = 0xC4; _plan.Count = true;
    }

    // ---------------- SELECT ----------------
    (string sql, List<string> names, List<SqlType> types) EmitSelect(Select s, Scope parent)
    {
        var sc = new Scope { Parent = parent };
        var sb = new StringBuilder("SELECT ");
        if (s.Distinct) sb.Append("DISTINCT ");
        string from = s.From != null ? EmitFrom(s.From, sc) : null;
        var (items, names, types) = Items(s.Items, sc);
        sb.Append(string.Join(", ", items));
        if (from != null) sb.Append(" FROM " + from);
        if (s.Where != null) sb.Append(" WHERE " + E(s.Where, sc).S);
        if (s.GroupBy.Count > 0) sb.Append(" GROUP BY " + string.Join(", ", s.GroupBy.Select(g => E(g, sc).S)));
        if (s.Having != null) sb.Append(" HAVING " + E(s.Having, sc).S);
        if (s.Union != null)
        {
            var (usql, _, utypes) = EmitSelect(s.Union, parent);
            sb.Append($" {s.UnionOp} {usql}");
            for (int k = 0; k < types.Count && k < utypes.Count; k++) if (!types[k].Known) types[k] = utypes[k];
        }
        if (s.OrderBy.Count > 0)
        {
            sc.Aliases = names.Select((n, k) => (n, types[k], s.Items[k].Alias != null ? Q(s.Items[k].Alias) : items[k])).ToList();
            sb.Append(" ORDER BY " + string.Join(", ", s.OrderBy.Select(o => OrderItem(o, sc))));
        }
        if (s.Top != null)
        {
            if (s.Percent) throw new SqlError(102, "TOP ... PERCENT is not supported by the stand-in.");
            sb.Append(" LIMIT " + E(s.Top, sc).S);
        }
        else if (s.Fetch != null || s.Offset != null)
        {
            sb.Append(" LIMIT " + (s.Fetch != null ? E(s.Fetch, sc).S : "-1"));
            if (s.Offset != null) sb.Append(" OFFSET " + E(s.Offset, sc).S);
        }
        return (sb.ToString(), names, types);
    }

    string OrderItem(OrderItem o, Scope sc)
    {
        X x;
        var item = o.E is ECol { Qual: null } c ? sc.Aliases.FirstOrDefault(a => Eq(a.Name, c.Name)) : default;
        if (item.Name != null) x = new X(item.Sql, item.Type);
        else if (o.E is ELit { Value: long n } && n >= 1 && n <= sc.Aliases.Count) x = new X(n.ToString(), SqlType.Unknown);
        else x = E(o.E, sc);
        return x.S + (o.Desc ? " DESC" : "");
    }

    (List<string> items, List<string> names, List<SqlType> types) Items(List<SelItem> list, Scope sc)
    {
        var items = new List<string>(); var names = new List<string>(); var types = new List<SqlType>();
        foreach (var it in list)
        {
            if (it.E is EStar st)
            {
                var srcs = st.Qual == null ? sc.Srcs : sc.Srcs.Where(s => Eq(s.Alias, st.Qual)).ToList();
                if (srcs.Count == 0) throw new SqlError(4104, $"The multi-part identifier \"{st.Qual}\" could not be bound.");
                foreach (var src in srcs.Where(s => st.Qual != null || !Eq(s.Alias, "DELETED")))
                    foreach (var c in src.Cols)
                    {
                        items.Add((src.Emit != null ? Q(src.Emit) + "." : "") + Q(c.Name));
                        names.Add(c.Name); types.Add(c.Type);
                    }
                continue;
            }
            var x = E(it.E, sc);
            items.Add(it.Alias != null ? $"{x.S} AS {Q(it.Alias)}" : x.S);
            names.Add(it.Alias ?? (it.E is ECol c2 ? c2.Name : ""));
            types.Add(x.T);
        }
        return (items, names, types);
    }

    string EmitFrom(From f, Scope sc)
    {
        switch (f)
        {
            case FTable t:
            {
                var tab = Tab(t.Name);
                string alias = t.Alias ?? tab.Name;
                sc.Srcs.Add(new Src { Alias = alias, Emit = alias, Cols = tab.Cols, TableName = tab.Name });
                return Q(tab.Name) + (t.Alias != null ? " AS " + Q(t.Alias) : "");
            }
            case FSub fs:
            {
                var (sql, names, types) = EmitSelect(fs.S, sc.Parent);
                if (fs.Alias == null) throw new SqlError(102, "Incorrect syntax near ')'.");
                var cols = names.Select((n, k) => new Column { Name = n, Type = types[k] }).ToList();
                sc.Srcs.Add(new Src { Alias = fs.Alias, Emit = fs.Alias, Cols = cols });
                return $"({sql}) AS {Q(fs.Alias)}";
            }
            case FParen p: return "(" + EmitFrom(p.F, sc) + ")";
            case FJoin j:
            {
                string l = EmitFrom(j.L, sc), r = EmitFrom(j.R, sc);
                if (j.Kind == ",") return $"{l}, {r}";
                if (j.Kind == "CROSS") return $"{l} CROSS JOIN {r}";
                string kind = j.Kind == "INNER" ? "INNER" : j.Kind + " OUTER";
                return $"{l} {kind} JOIN {r} ON {E(j.On, sc).S}";
            }
        }
        throw new SqlError(102, "Unsupported FROM clause.");
    }

    // ---------------- expressions ----------------
    X E(Expr e, Scope sc)
    {
        switch (e)
        {
            case ELit l: return Literal(l);
            case EParam p: return Param(p.Name);
            case EVar v: return Var(v.Name);
            case ECol c: return Col(c, sc);
            case EParen p: { var x = E(p.E, sc); return new X("(" + x.S + ")", x.T, x.Col); }
            case EFunc f: return Func(f, sc);
            case ECast c: return Cast(c, sc);
            case EBin b: return Bin(b, sc);
            case EUn u:
            {
                var x = E(u.E, sc);
                return u.Op == "NOT" ? new X($"(NOT {x.S})", SqlType.Bit) : new X($"({u.Op}{x.S})", x.T);
            }
            case ECase c: return Case(c, sc);
            case ESub s:
            {
                var (sql, _, types) = EmitSelect(s.S, sc);
                return new X("(" + sql + ")", types.Count > 0 ? types[0] : SqlType.Unknown);
            }
            case EExists ex: return new X("(EXISTS (" + EmitSelect(ex.S, sc).sql + "))", SqlType.Bit);
            case EIn i:
            {
                var x = E(i.E, sc);
                string not = i.Not ? "NOT " : "";
                if (i.Sub != null)
                {
                    var (sql, _, types) = EmitSelect(i.Sub, sc);
                    var (l, _) = Coerce(x, new X("", types.Count > 0 ? types[0] : SqlType.Unknown));
                    return new X($"({l.S}{Collate(x, new X("", types[0]))} {not}IN ({sql}))", SqlType.Bit);
                }
                var items = i.List.Select(v => E(v, sc)).ToList();
                var (lx, _) = Coerce(x, items[0]);
                return new X($"({lx.S}{Collate(lx, items[0])} {not}IN ({string.Join(", ", items.Select(v => v.S))}))", SqlType.Bit);
            }
            case EBetween b:
            {
                var x = E(b.E, sc); var lo = E(b.Lo, sc); var hi = E(b.Hi, sc);
                var (lx, _) = Coerce(x, lo);
                return new X($"({lx.S}{Collate(lx, lo)} {(b.Not ? "NOT " : "")}BETWEEN {lo.S} AND {hi.S})", SqlType.Bit);
            }
            case ELike lk:
            {
                var x = E(lk.E, sc); var p = E(lk.Pat, sc);
                string s = $"({TextOf(x)} {(lk.Not ? "NOT " : "")}LIKE {p.S}";
                if (lk.Escape != null) s += " ESCAPE " + E(lk.Escape, sc).S;
                return new X(s + ")", SqlType.Bit);
            }
            case EIsNull n: { var x = E(n.E, sc); return new X($"({x.S} IS {(n.Not ? "NOT " : "")}NULL)", SqlType.Bit); }
            case EStar: throw new SqlError(102, "Incorrect syntax near '*'.");
        }
        throw new SqlError(102, "Unsupported expression.");
    }

    static X Literal(ELit l)
    {
        switch (l.Value)
        {
            case null: return new X("NULL", SqlType.Unknown);
            case long n: return new X(n.ToString(), n > int.MaxValue || n < int.MinValue ? SqlType.BigInt : SqlType.Int);
            case byte[] b: return new X("X'" + Convert.ToHexString(b) + "'", SqlType.VarBinaryMax);
            case string s when !l.Number:
                return new X(Lit(s), new SqlType(Kind.NVarChar, Math.Max(1, s.Length)));
            case string num:
                if (num.Contains('e') || num.Contains('E')) return new X(num, SqlType.Float);
                int dot = num.IndexOf('.');
                byte scale = (byte)(num.Length - dot - 1);
                byte prec = (byte)Math.Max(scale, num.Replace(".", "").TrimStart('0').Length);
                return new X(num, new SqlType(Kind.Decimal, 0, Math.Max(prec, (byte)1), scale));
        }
        return new X("NULL", SqlType.Unknown);
    }

    X Param(string name)
    {
        var t = _s.ParamType(name) ?? throw _s.MissingParam(name);
        if (!_plan.Params.TryGetValue(name, out var sn)) { sn = "@p" + _plan.Params.Count; _plan.Params[name] = sn; }
        return new X(sn, t);
    }

    X Var(string name) => name switch
    {
        "@@IDENTITY" => new X(_s.LastIdentity?.ToString() ?? "NULL", SqlType.Identity),
        "@@ROWCOUNT" => new X(_s.LastRowCount.ToString(), SqlType.Int),
        "@@TRANCOUNT" => new X(_s.TranCount.ToString(), SqlType.Int),
        "@@SPID" => new X(_s.Spid.ToString(), SqlType.Int),
        "@@VERSION" => new X(Lit("Microsoft SQL Server 2022 (stand-in over SQLite)"), SqlType.NVarChar),
        "@@ERROR" => new X("0", SqlType.Int),
        _ => new X("NULL", SqlType.Unknown)
    };

    X Col(ECol c, Scope sc)
    {
        for (var s = sc; s != null; s = s.Parent)
        {
            if (c.Qual != null)
            {
                var src = s.Srcs.FirstOrDefault(x => Eq(x.Alias, c.Qual)) ?? s.Srcs.FirstOrDefault(x => Eq(x.TableName, c.Qual));
                if (src == null) continue;
                var col = src.Cols.FirstOrDefault(k => Eq(k.Name, c.Name)) ?? throw new SqlError(207, $"Invalid column name '{c.Name}'.");
                return new X((src.Emit != null ? Q(src.Emit) + "." : "") + Q(col.Name), col.Type, true);
            }
            var found = s.Srcs.Where(src => !Eq(src.Alias, "DELETED"))
                             .Select(src => (src, col: src.Cols.FirstOrDefault(k => Eq(k.Name, c.Name))))
                             .Where(p => p.col != null).ToList();
            if (found.Count > 1) throw new SqlError(209, $"Ambiguous column name '{c.Name}'.");
            if (found.Count == 1)
                return new X((found[0].src.Emit != null ? Q(found[0].src.Emit) + "." : "") + Q(found[0].col.Name), found[0].col.Type, true);
            if (s.Aliases != null)
            {
                var a = s.Aliases.FirstOrDefault(x => Eq(x.Name, c.Name));
                if (a.Name != null) return new X(a.Sql, a.Type);
            }
        }
        if (c.Qual != null) throw new SqlError(4104, $"The multi-part identifier \"{c.Qual}.{c.Name}\" could not be bound.");
        throw new SqlError(207, $"Invalid column name '{c.Name}'.");
    }

    /// <summary>Expression as text (for CONCAT, + and LIKE), converted the way SQL Server converts its type.</summary>
    static string TextOf(X x) => !x.T.Known || x.T.IsText ? x.S : $"tsql_convert('nvarchar(max)', {x.S}, NULL, '{x.T.Code}', 0)";

    /// <summary>SQL Server compares a text with a number as numbers: convert the text side.</summary>
    static (X, X) Coerce(X l, X r)
    {
        static X Num(X x, SqlType other)
        {
            var to = other.IsInteger ? SqlType.BigInt : other.Kind == Kind.Bit ? SqlType.Bit : SqlType.Float;
            return new X($"tsql_convert('{to.Code}', {x.S}, NULL, '{x.T.Code}', 1)", to);
        }
        if (l.T.IsText && r.T.IsNumber) return (Num(l, r.T), r);
        if (r.T.IsText && l.T.IsNumber) return (l, Num(r, l.T));
        return (l, r);
    }

    /// <summary>The collation a comparison between l and r needs (dates compare as dates, text case-insensitively).</summary>
    static string Collate(X l, X r)
    {
        if ((l.T.IsDate || r.T.IsDate) && !l.T.IsNumber && !r.T.IsNumber) return " COLLATE SSDATE";
        if (l.Col || r.Col) return "";
        if (l.T.IsText || r.T.IsText) return " COLLATE SSCI";
        return "";
    }

    X Bin(EBin b, Scope sc)
    {
        var l = E(b.L, sc); var r = E(b.R, sc);
        switch (b.Op)
        {
            case "AND": case "OR": return new X($"({l.S} {b.Op} {r.S})", SqlType.Bit);
            case "=": case "<>": case "!=": case "<": case ">": case "<=": case ">=": case "!<": case "!>":
            {
                string op = b.Op switch { "!=" => "<>", "!<" => ">=", "!>" => "<=", _ => b.Op };
                (l, r) = Coerce(l, r);
                return new X($"({l.S}{Collate(l, r)} {op} {r.S})", SqlType.Bit);
            }
            case "+":
                if (l.T.IsText && r.T.IsText) return new X($"({l.S} || {r.S})", new SqlType(Kind.NVarChar, l.T.Length < 0 || r.T.Length < 0 ? -1 : Math.Min(4000, l.T.Length + r.T.Length)));
                if (l.T.IsNumber && r.T.IsNumber) return new X($"({l.S} + {r.S})", SqlType.Wider(l.T, r.T));
                if (l.T.IsDate && r.T.IsNumber) return new X($"tsql_dateadd('day', {r.S}, {l.S})", l.T);
                if (r.T.IsDate && l.T.IsNumber) return new X($"tsql_dateadd('day', {l.S}, {r.S})", r.T);
                if ((l.T.IsText && r.T.IsNumber) || (r.T.IsText && l.T.IsNumber)) return new X($"({l.S} + {r.S})", l.T.IsNumber ? l.T : r.T);
                return new X($"tsql_add({l.S}, {r.S})", l.T.IsText || r.T.IsText ? SqlType.NVarChar : SqlType.Wider(l.T, r.T));
            case "-" or "*" or "/" or "%" when l.T.IsText && r.T.IsText:
                string name = b.Op switch { "-" => "subtract", "*" => "multiply", "/" => "divide", _ => "modulo" };
                throw new SqlError(8117, $"Operand data type nvarchar is invalid for {name} operator.");
            case "-":
                if (l.T.IsDate && r.T.IsNumber) return new X($"tsql_dateadd('day', -({r.S}), {l.S})", l.T);
                return new X($"({l.S} - {r.S})", SqlType.Wider(l.T, r.T));
            case "^": return new X($"(({l.S} | {r.S}) - ({l.S} & {r.S}))", SqlType.Wider(l.T, r.T));
            default: return new X($"({l.S} {b.Op} {r.S})", SqlType.Wider(l.T, r.T));
        }
    }

    X Case(ECase c, Scope sc)
    {
        var sb = new StringBuilder("CASE");
        X operand = c.Operand != null ? E(c.Operand, sc) : default;
        var types = new List<SqlType>();
        foreach (var (w, t) in c.Whens)
        {
            string cond;
            if (c.Operand != null)
            {
                var wx = E(w, sc);
                var (l, r) = Coerce(operand, wx);
                cond = $"({l.S}{Collate(l, r)} = {r.S})";
            }
            else cond = E(w, sc).S;
            var tx = E(t, sc);
            types.Add(tx.T);
            sb.Append($" WHEN {cond} THEN {tx.S}");
        }
        if (c.Else != null) { var ex = E(c.Else, sc); types.Add(ex.T); sb.Append(" ELSE " + ex.S); }
        sb.Append(" END");
        var known = types.Where(t => t.Known).ToList();
        SqlType type = known.Count == 0 ? SqlType.Unknown
            : known.All(t => t.IsText) ? new SqlType(Kind.NVarChar, known.Any(t => t.Length < 0) ? -1 : known.Max(t => t.Length))
            : known.Where(t => !t.IsText).Aggregate(SqlType.Wider);
        return new X(sb.ToString(), type);
    }

    X Cast(ECast c, Scope sc)
    {
        var x = E(c.E, sc);
        string style = c.Style != null ? E(c.Style, sc).S : "NULL";
        return new X($"tsql_convert('{c.To.Code}', {x.S}, {style}, '{x.T.Code}', {(c.Try ? 1 : 0)})", c.To);
    }

    X Func(EFunc f, Scope sc)
    {
        var a = f.Args.Select(x => E(x, sc)).ToList();
        string args = string.Join(", ", a.Select(x => x.S));
        string over = "";
        if (f.Over != null)
        {
            var parts = new List<string>();
            if (f.Over.Partition.Count > 0) parts.Add("PARTITION BY " + string.Join(", ", f.Over.Partition.Select(p => E(p, sc).S)));
            if (f.Over.Order.Count > 0) parts.Add("ORDER BY " + string.Join(", ", f.Over.Order.Select(o => E(o.E, sc).S + (o.Desc ? " DESC" : ""))));
            over = " OVER (" + string.Join(" ", parts) + ")";
        }
        void Need(int min, int max = -1)
        {
            if (a.Count < min || a.Count > (max < 0 ? min : max))
                throw new SqlError(174, $"The {f.Name.ToLowerInvariant()} function requires {min} argument(s).");
        }
        string part = a.Count > 0 ? a[0].S : "";
        switch (f.Name)
        {
            case "ISNULL": Need(2); return new X($"ifnull({a[0].S}, {a[1].S})", a[0].T.Known ? a[0].T : a[1].T);
            case "COALESCE": return new X($"coalesce({args})", a.Select(x => x.T).FirstOrDefault(t => t.Known) ?? SqlType.Unknown);
            case "NULLIF": Need(2); return new X($"nullif({a[0].S}, {a[1].S})", a[0].T);
            case "IIF": Need(3); return new X($"(CASE WHEN {a[0].S} THEN {a[1].S} ELSE {a[2].S} END)", a[1].T.Known ? a[1].T : a[2].T);
            case "GETDATE": return new X("tsql_now(0)", SqlType.DateTime);
            case "GETUTCDATE": return new X("tsql_now(1)", SqlType.DateTime);
            case "SYSDATETIME": case "SYSDATETIMEOFFSET": return new X("tsql_now(0)", SqlType.DateTime2);
            case "SYSUTCDATETIME": return new X("tsql_now(1)", SqlType.DateTime2);
            case "FORMAT":
                Need(2, 3);
                if (a[0].T.IsText) throw new SqlError(8116, "Argument data type nvarchar is invalid for argument 1 of format function.");
                return new X($"tsql_format({a[0].S}, {a[1].S}, '{a[0].T.Code}'{(a.Count > 2 ? ", " + a[2].S : "")})", SqlType.NVarChar);
            case "CONCAT":
                if (a.Count < 2) throw new SqlError(189, "The concat function requires 2 to 254 arguments.");
                return new X($"tsql_concat({string.Join(", ", a.Select(TextOf))})", a.Any(x => x.T.Length < 0) ? SqlType.NVarCharMax : SqlType.NVarChar);
            case "CONCAT_WS":
                return new X($"tsql_concat_ws({string.Join(", ", a.Select(TextOf))})", SqlType.NVarChar);
            case "DATEADD":
                Need(3);
                return new X($"tsql_dateadd({part}, {a[1].S}, {a[2].S})", a[2].T.IsDate ? a[2].T : SqlType.DateTime);
            case "DATEDIFF": Need(3); return new X($"tsql_datediff({part}, {a[1].S}, {a[2].S})", SqlType.Int);
            case "DATEDIFF_BIG": Need(3); return new X($"tsql_datediff({part}, {a[1].S}, {a[2].S})", SqlType.BigInt);
            case "DATEPART": Need(2); return new X($"tsql_datepart({part}, {a[1].S})", SqlType.Int);
            case "DATENAME": Need(2); return new X($"tsql_datename({part}, {a[1].S})", SqlType.NVarChar);
            case "YEAR": case "MONTH": case "DAY":
                Need(1); return new X($"tsql_datepart('{f.Name.ToLowerInvariant()}', {a[0].S})", SqlType.Int);
            case "EOMONTH": Need(1, 2); return new X($"tsql_eomonth({args})", SqlType.Date);
            case "LEN": Need(1); return new X($"tsql_len({TextOf(a[0])})", SqlType.Int);
            case "DATALENGTH": Need(1); return new X($"tsql_datalength({a[0].S}, '{a[0].T.Code}')", SqlType.Int);
            case "SUBSTRING": Need(3); return new X($"substr({TextOf(a[0])}, {a[1].S}, {a[2].S})", a[0].T.IsText ? a[0].T : SqlType.NVarChar);
            case "LEFT": Need(2); return new X($"substr({TextOf(a[0])}, 1, {a[1].S})", SqlType.NVarChar);
            case "RIGHT": Need(2); return new X($"tsql_right({TextOf(a[0])}, {a[1].S})", SqlType.NVarChar);
            case "UPPER": case "LOWER": Need(1); return new X($"{f.Name.ToLowerInvariant()}({TextOf(a[0])})", SqlType.NVarChar);
            case "LTRIM": case "RTRIM": case "TRIM":
                Need(1); return new X($"{f.Name.ToLowerInvariant()}({TextOf(a[0])}, ' ')", SqlType.NVarChar);
            case "REPLACE": Need(3); return new X($"tsql_replace({TextOf(a[0])}, {TextOf(a[1])}, {TextOf(a[2])})", a[0].T.Length < 0 ? SqlType.NVarCharMax : SqlType.NVarChar);
            case "CHARINDEX": Need(2, 3); return new X($"tsql_charindex({args})", SqlType.Int);
            case "REPLICATE": Need(2); return new X($"tsql_replicate({TextOf(a[0])}, {a[1].S})", SqlType.NVarChar);
            case "SPACE": Need(1); return new X($"tsql_replicate(' ', {a[0].S})", SqlType.NVarChar);
            case "ABS": Need(1); return new X($"abs({a[0].S})", a[0].T);
            case "ROUND": Need(2, 3); return new X($"round({a[0].S}, {a[1].S})", a[0].T);
            case "FLOOR": case "CEILING":
                Need(1); return new X($"tsql_{f.Name.ToLowerInvariant()}({a[0].S})", a[0].T.IsInteger ? a[0].T : a[0].T.Kind == Kind.Decimal ? new SqlType(Kind.Decimal, 0, a[0].T.Precision, 0) : SqlType.Float);
            case "NEWID": return new X("tsql_newid()", SqlType.Guid);
            case "COUNT": return new X(f.Star ? "count(*)" + over : $"count({(f.Distinct ? "DISTINCT " : "")}{args}){over}", SqlType.Int);
            case "COUNT_BIG": return new X(f.Star ? "count(*)" + over : $"count({(f.Distinct ? "DISTINCT " : "")}{args}){over}", SqlType.BigInt);
            case "SUM": case "AVG":
            {
                Need(1);
                var t = a[0].T;
                SqlType rt = t.Kind switch
                {
                    Kind.Int or Kind.SmallInt or Kind.TinyInt => SqlType.Int,
                    Kind.BigInt => SqlType.BigInt,
                    Kind.Decimal => new SqlType(Kind.Decimal, 0, 38, f.Name == "AVG" ? Math.Max(t.Scale, (byte)6) : t.Scale),
                    Kind.Float or Kind.Real => SqlType.Float,
                    Kind.NVarChar => throw new SqlError(8117, $"Operand data type nvarchar is invalid for {f.Name.ToLowerInvariant()} operator."),
                    _ => SqlType.Unknown
                };
                string fn = f.Name == "SUM" ? "sum" : "avg";
                return new X($"{fn}({(f.Distinct ? "DISTINCT " : "")}{args}){over}", rt);
            }
            case "MIN": case "MAX":
                Need(1);
                return new X($"{f.Name.ToLowerInvariant()}({(f.Distinct ? "DISTINCT " : "")}{args}){over}", a[0].T);
            case "ROW_NUMBER": case "RANK": case "DENSE_RANK":
                if (f.Over == null) throw new SqlError(10753, $"The function '{f.Name.ToLowerInvariant()}' must have an OVER clause.");
                return new X($"{f.Name.ToLowerInvariant()}(){over}", SqlType.BigInt);
            case "SCOPE_IDENTITY": return new X(_s.LastIdentity?.ToString() ?? "NULL", SqlType.Identity);
            case "IDENT_CURRENT":
                Need(1);
                return new X($"(SELECT seq FROM sqlite_sequence WHERE name = {a[0].S} COLLATE NOCASE)", SqlType.Identity);
            case "OBJECT_ID":
            {
                Need(1, 2);
                string n = f.Args[0] is ELit { Value: string s } ? s.Split('.').Last().Trim('[', ']') : null;
                return new X(n != null && _cat.Tables.ContainsKey(n) ? "1" : "NULL", SqlType.Int);
            }
            case "DB_NAME": return new X("'hospital'", SqlType.NVarChar);
            case "USER_NAME": case "SUSER_SNAME": case "SUSER_NAME": return new X("'dbo'", SqlType.NVarChar);
        }
        if (f.Over != null) return new X($"{f.Name.ToLowerInvariant()}({args}){over}", SqlType.Unknown);
        throw new SqlError(195, $"'{f.Name}' is not a recognized built-in function name.");
    }
}
