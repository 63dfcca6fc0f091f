// Stand-in for SQL Server (TDS over SQLite) used to run the project here.
// Tokenizer and parser for the T-SQL that the project and EF Core send (and that schema.sql/seed.sql hold).
using System.Globalization;
using System.Text;

namespace SqlServerStandIn;

enum TT { Ident, QIdent, Str, Num, Hex, Param, Var, Op, End }

sealed record Tok(TT T, string S, int Pos)
{
    public bool Is(string word) => T == TT.Ident && S.Equals(word, StringComparison.OrdinalIgnoreCase);
    public bool IsOp(string op) => T == TT.Op && S == op;
    public override string ToString() => S;
}

// ---- expressions ----
abstract class Expr { }
sealed class ELit : Expr { public object Value; public string Text; public bool Number; }   // string, long, number text (Number), null
sealed class EParam : Expr { public string Name; }
sealed class EVar : Expr { public string Name; }
sealed class ECol : Expr { public string Qual; public string Name; }
sealed class EStar : Expr { public string Qual; }
sealed class EFunc : Expr { public string Name; public List<Expr> Args = new(); public bool Distinct; public bool Star; public EOver Over; }
sealed class EOver { public List<Expr> Partition = new(); public List<OrderItem> Order = new(); }
sealed class ECast : Expr { public Expr E; public SqlType To; public Expr Style; public bool Try; }
sealed class EBin : Expr { public string Op; public Expr L, R; }
sealed class EUn : Expr { public string Op; public Expr E; }
sealed class EParen : Expr { public Expr E; }
sealed class ECase : Expr { public Expr Operand; public List<(Expr When, Expr Then)> Whens = new(); public Expr Else; }
sealed class ESub : Expr { public Select S; }
sealed class EExists : Expr { public Select S; }
sealed class EIn : Expr { public Expr E; public List<Expr> List; public Select Sub; public bool Not; }
sealed class EBetween : Expr { public Expr E, Lo, Hi; public bool Not; }
sealed class ELike : Expr { public Expr E, Pat, Escape; public bool Not; }
sealed class EIsNull : Expr { public Expr E; public bool Not; }

sealed class OrderItem { public Expr E; public bool Desc; }
sealed class SelItem { public Expr E; public string Alias; }

abstract class From { }
sealed class FTable : From { public string Name; public string Alias; }
sealed class FSub : From { public Select S; public string Alias; }
sealed class FJoin : From { public From L, R; public string Kind; public Expr On; }
sealed class FParen : From { public From F; }

// ---- statements ----
abstract class Stmt { }
sealed class Select : Stmt
{
    public bool Distinct; public Expr Top; public bool Percent;
    public List<SelItem> Items = new(); public From From; public Expr Where;
    public List<Expr> GroupBy = new(); public Expr Having; public List<OrderItem> OrderBy = new();
    public Expr Offset, Fetch; public string UnionOp; public Select Union; public string Into;
}
sealed class Insert : Stmt { public string Table; public List<string> Cols; public List<List<Expr>> Rows; public Select Source; public List<SelItem> Output; public bool DefaultValues; }
sealed class Update : Stmt { public string Target; public List<(ECol Col, Expr E)> Sets = new(); public From From; public Expr Where; public List<SelItem> Output; public Expr Top; }
sealed class Delete : Stmt { public string Target; public From From; public Expr Where; public List<SelItem> Output; public Expr Top; }
sealed class Truncate : Stmt { public string Table; }
sealed class SetOpt : Stmt { public List<Tok> Words = new(); }
sealed class IfStmt : Stmt { public Expr Cond; public Stmt Then, Else; }
sealed class Block : Stmt { public List<Stmt> Body = new(); }
sealed class TranStmt : Stmt { public string Op; }   // BEGIN, COMMIT, ROLLBACK, SAVE
sealed class NoOp : Stmt { }
sealed class ColDef { public string Name; public SqlType Type; public bool Identity; public long Seed = 1; public bool NotNull; public bool Pk; public bool Unique; public Expr Default; }
sealed class CreateTable : Stmt { public string Name; public List<ColDef> Cols = new(); public List<string> Pk = new(); }

sealed class Parser
{
    readonly List<Tok> _t;
    int _i;

    public Parser(string sql) { _t = Lex(sql); }

    static readonly HashSet<string> Reserved = new(StringComparer.OrdinalIgnoreCase)
    {
        "FROM","WHERE","GROUP","ORDER","HAVING","UNION","EXCEPT","INTERSECT","INTO","JOIN","INNER","LEFT","RIGHT","FULL",
        "CROSS","OUTER","ON","AND","OR","NOT","AS","SELECT","INSERT","UPDATE","DELETE","SET","VALUES","OUTPUT","OPTION",
        "WITH","CASE","WHEN","THEN","ELSE","END","IS","NULL","LIKE","IN","BETWEEN","EXISTS","TOP","DISTINCT","BY","ASC",
        "DESC","OFFSET","FETCH","FOR","BEGIN","COMMIT","ROLLBACK","IF","DECLARE","TRUNCATE","CREATE","DROP","ALTER","EXEC",
        "EXECUTE","WHILE","RETURN","PRINT","MERGE","APPLY","GO","SAVE","USE","ALL","DEFAULT","PRIMARY","KEY","IDENTITY"
    };
    static readonly HashSet<string> StmtStart = new(StringComparer.OrdinalIgnoreCase)
    { "SELECT","INSERT","UPDATE","DELETE","SET","IF","BEGIN","COMMIT","ROLLBACK","TRUNCATE","CREATE","DECLARE","EXEC","EXECUTE","SAVE","WITH","DROP","ELSE","END","GO","USE","PRINT" };

    // ---------- lexer ----------
    static List<Tok> Lex(string s)
    {
        var list = new List<Tok>();
        int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*')
            {
                int depth = 0;
                while (i < n)
                {
                    if (i + 1 < n && s[i] == '/' && s[i + 1] == '*') { depth++; i += 2; }
                    else if (i + 1 < n && s[i] == '*' && s[i + 1] == '/') { depth--; i += 2; if (depth == 0) break; }
                    else i++;
                }
                continue;
            }
            int start = i;
            if (c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : '"';
                var sb = new StringBuilder();
                i++;
                while (true)
                {
                    if (i >= n) throw new SqlError(105, $"Unclosed quotation mark after the character string '{sb}'.");
                    if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                    sb.Append(s[i++]);
                }
                list.Add(new Tok(TT.QIdent, sb.ToString(), start));
                continue;
            }
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
            {
                if (c != '\'') i++;
                i++;
                var sb = new StringBuilder();
                while (true)
                {
                    if (i >= n) throw new SqlError(105, $"Unclosed quotation mark after the character string '{sb}'.");
                    if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                    sb.Append(s[i++]);
                }
                list.Add(new Tok(TT.Str, sb.ToString(), start));
                continue;
            }
            if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
            {
                i += 2;
                while (i < n && Uri.IsHexDigit(s[i])) i++;
                list.Add(new Tok(TT.Hex, s[(start + 2)..i], start));
                continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                {
                    i += 2;
                    while (i < n && char.IsDigit(s[i])) i++;
                }
                list.Add(new Tok(TT.Num, s[start..i], start));
                continue;
            }
            if (c == '@')
            {
                bool isVar = i + 1 < n && s[i + 1] == '@';
                i += isVar ? 2 : 1;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '$' or '#' or '@')) i++;
                list.Add(new Tok(isVar ? TT.Var : TT.Param, s[start..i], start));
                continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '#')
            {
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '$' or '#' or '@')) i++;
                list.Add(new Tok(TT.Ident, s[start..i], start));
                continue;
            }
            string two = i + 1 < n ? s.Substring(i, 2) : "";
            if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "+=" or "-=" or "*=" or "/=")
            {
                list.Add(new Tok(TT.Op, two, start)); i += 2; continue;
            }
            if ("(),.;=<>+-*/%&|^~".IndexOf(c) >= 0) { list.Add(new Tok(TT.Op, c.ToString(), start)); i++; continue; }
            throw new SqlError(102, $"Incorrect syntax near '{c}'.");
        }
        list.Add(new Tok(TT.End, "", n));
        return list;
    }

    // ---------- helpers ----------
    Tok P => _t[_i];
    Tok Peek(int k = 1) => _t[Math.Min(_i + k, _t.Count - 1)];
    Tok Next() => _t[_i++];
    bool Accept(string word) { if (P.Is(word)) { _i++; return true; } return false; }
    bool AcceptOp(string op) { if (P.IsOp(op)) { _i++; return true; } return false; }
    SqlError Err() => new(102, P.T == TT.End ? "Incorrect syntax near the end of the statement." : $"Incorrect syntax near '{P.S}'.");
    void Expect(string word) { if (!Accept(word)) throw Err(); }
    void ExpectOp(string op) { if (!AcceptOp(op)) throw Err(); }
    bool IsName(Tok t) => t.T == TT.QIdent || (t.T == TT.Ident && !Reserved.Contains(t.S));

    string Name()
    {
        if (P.T == TT.QIdent || P.T == TT.Ident) return Next().S;
        throw Err();
    }

    /// <summary>Multi-part object name; the last part (schema and database are dropped).</summary>
    string ObjectName()
    {
        string n = Name();
        while (P.IsOp(".")) { _i++; n = Name(); }
        return n;
    }

    // ---------- statements ----------
    public List<Stmt> ParseBatch()
    {
        var list = new List<Stmt>();
        while (true)
        {
            while (AcceptOp(";")) { }
            if (P.T == TT.End) break;
            if (P.Is("GO")) { _i++; continue; }
            list.Add(Statement());
        }
        return list;
    }

    Stmt Statement()
    {
        var t = P;
        if (t.IsOp("(") || t.Is("SELECT")) return SelectStmt();
        if (t.Is("INSERT")) return InsertStmt();
        if (t.Is("UPDATE")) return UpdateStmt();
        if (t.Is("DELETE")) return DeleteStmt();
        if (t.Is("TRUNCATE")) { _i++; Expect("TABLE"); return new Truncate { Table = ObjectName() }; }
        if (t.Is("SET")) return SetStmt();
        if (t.Is("IF"))
        {
            _i++;
            var s = new IfStmt { Cond = Expr() };
            s.Then = Statement();
            while (AcceptOp(";")) { }
            if (Accept("ELSE")) s.Else = Statement();
            return s;
        }
        if (t.Is("BEGIN"))
        {
            _i++;
            if (Accept("TRAN") || Accept("TRANSACTION")) { SkipTranName(); return new TranStmt { Op = "BEGIN" }; }
            var b = new Block();
            while (true)
            {
                while (AcceptOp(";")) { }
                if (Accept("END")) break;
                if (P.T == TT.End) throw Err();
                b.Body.Add(Statement());
            }
            return b;
        }
        if (t.Is("COMMIT") || t.Is("ROLLBACK") || t.Is("SAVE"))
        {
            _i++;
            if (!Accept("TRAN")) Accept("TRANSACTION");
            if (!Accept("WORK")) SkipTranName();
            return new TranStmt { Op = t.S.ToUpperInvariant() };
        }
        if (t.Is("CREATE"))
        {
            _i++;
            if (Accept("TABLE")) return CreateTableStmt();
            SkipToEnd();   // CREATE INDEX and the like: nothing the stand-in needs
            return new NoOp();
        }
        if (t.Is("EXEC") || t.Is("EXECUTE") || t.Is("USE") || t.Is("PRINT")) { _i++; SkipToEnd(); return new NoOp(); }
        throw Err();
    }

    void SkipTranName()
    {
        if (P.T is TT.Ident or TT.QIdent or TT.Param && !StmtStart.Contains(P.S)) _i++;
    }

    void SkipToEnd()
    {
        int depth = 0;
        while (P.T != TT.End && !(depth == 0 && P.IsOp(";")))
        {
            if (P.IsOp("(")) depth++;
            if (P.IsOp(")")) depth--;
            _i++;
        }
    }

    Stmt SetStmt()
    {
        _i++;
        var s = new SetOpt();
        while (P.T != TT.End && !P.IsOp(";") && !(s.Words.Count > 0 && P.T == TT.Ident && StmtStart.Contains(P.S) && !P.Is("SET")))
            s.Words.Add(Next());
        return s;
    }

    public Select SelectStmt()
    {
        Select s;
        if (P.IsOp("("))
        {
            _i++;
            s = SelectStmt();
            ExpectOp(")");
        }
        else s = SelectCore();
        if (P.Is("UNION") || P.Is("EXCEPT") || P.Is("INTERSECT"))
        {
            string op = Next().S.ToUpperInvariant();
            if (Accept("ALL")) op += " ALL";
            var last = s;
            while (last.Union != null) last = last.Union;
            last.UnionOp = op;
            last.Union = SelectStmt();
            // an ORDER BY after the last part orders the whole union
            if (last.Union.OrderBy.Count > 0 && last.Union.Union == null) { s.OrderBy = last.Union.OrderBy; last.Union.OrderBy = new(); }
        }
        return s;
    }

    Select SelectCore()
    {
        Expect("SELECT");
        var s = new Select();
        if (Accept("DISTINCT")) s.Distinct = true; else Accept("ALL");
        if (Accept("TOP"))
        {
            if (AcceptOp("(")) { s.Top = Expr(); ExpectOp(")"); } else s.Top = Primary();
            if (Accept("PERCENT")) s.Percent = true;
            if (Accept("WITH")) Expect("TIES");
        }
        do s.Items.Add(SelectItem()); while (AcceptOp(","));
        if (Accept("INTO")) s.Into = ObjectName();
        if (Accept("FROM")) s.From = FromClause();
        if (Accept("WHERE")) s.Where = Expr();
        if (Accept("GROUP")) { Expect("BY"); do s.GroupBy.Add(Expr()); while (AcceptOp(",")); }
        if (Accept("HAVING")) s.Having = Expr();
        if (P.Is("ORDER")) { s.OrderBy = OrderBy(); }
        if (Accept("OFFSET"))
        {
            s.Offset = Expr(); if (!Accept("ROWS")) Accept("ROW");
            if (Accept("FETCH")) { if (!Accept("NEXT")) Expect("FIRST"); s.Fetch = Expr(); if (!Accept("ROWS")) Accept("ROW"); Expect("ONLY"); }
        }
        if (Accept("OPTION")) { ExpectOp("("); int d = 1; while (d > 0 && P.T != TT.End) { if (P.IsOp("(")) d++; if (P.IsOp(")")) d--; _i++; } }
        return s;
    }

    List<OrderItem> OrderBy()
    {
        Expect("ORDER"); Expect("BY");
        var list = new List<OrderItem>();
        do
        {
            var o = new OrderItem { E = Expr() };
            if (Accept("DESC")) o.Desc = true; else Accept("ASC");
            list.Add(o);
        } while (AcceptOp(","));
        return list;
    }

    SelItem SelectItem()
    {
        if (P.IsOp("*")) { _i++; return new SelItem { E = new EStar() }; }
        if ((P.T is TT.Ident or TT.QIdent) && Peek().IsOp(".") && Peek(2).IsOp("*"))
        {
            string q = Next().S; _i += 2;
            return new SelItem { E = new EStar { Qual = q } };
        }
        // alias = expression
        if ((P.T == TT.QIdent || P.T == TT.Str || (P.T == TT.Ident && !Reserved.Contains(P.S))) && Peek().IsOp("=") )
        {
            string a = Next().S; _i++;
            return new SelItem { Alias = a, E = Expr() };
        }
        var item = new SelItem { E = Expr() };
        item.Alias = Alias();
        return item;
    }

    string Alias()
    {
        if (Accept("AS")) { if (P.T is TT.Str or TT.QIdent or TT.Ident) return Next().S; throw Err(); }
        if (P.T == TT.Str || P.T == TT.QIdent || (P.T == TT.Ident && !Reserved.Contains(P.S))) return Next().S;
        return null;
    }

    From FromClause()
    {
        From f = TableSource();
        while (true)
        {
            if (AcceptOp(",")) { f = new FJoin { L = f, R = TableSource(), Kind = "," }; continue; }
            string kind = null;
            if (P.Is("JOIN")) kind = "INNER";
            else if (P.Is("INNER") && Peek().Is("JOIN")) { _i++; kind = "INNER"; }
            else if ((P.Is("LEFT") || P.Is("RIGHT") || P.Is("FULL")) && (Peek().Is("JOIN") || Peek().Is("OUTER")))
            { kind = Next().S.ToUpperInvariant(); Accept("OUTER"); }
            else if (P.Is("CROSS") && Peek().Is("JOIN")) { _i++; kind = "CROSS"; }
            if (kind == null) break;
            Expect("JOIN");
            var j = new FJoin { L = f, Kind = kind, R = TableSource() };
            if (kind != "CROSS") { Expect("ON"); j.On = Expr(); }
            f = j;
        }
        return f;
    }

    From TableSource()
    {
        if (P.IsOp("("))
        {
            // a derived table or a parenthesised join tree
            int save = _i;
            _i++;
            while (P.IsOp("(")) _i++;
            bool isSelect = P.Is("SELECT");
            _i = save + 1;
            if (isSelect)
            {
                var sub = SelectStmt();
                ExpectOp(")");
                var fs = new FSub { S = sub, Alias = Alias() };
                return fs;
            }
            var inner = FromClause();
            ExpectOp(")");
            return new FParen { F = inner };
        }
        var t = new FTable { Name = ObjectName() };
        t.Alias = Alias();
        if (P.Is("WITH") && Peek().IsOp("(")) { _i += 2; while (!P.IsOp(")")) _i++; _i++; }
        return t;
    }

    Stmt InsertStmt()
    {
        Expect("INSERT");
        Accept("INTO");
        var s = new Insert { Table = ObjectName() };
        if (P.IsOp("(") && !Peek().Is("SELECT"))
        {
            _i++;
            s.Cols = new List<string>();
            do { string c = Name(); while (AcceptOp(".")) c = Name(); s.Cols.Add(c); } while (AcceptOp(","));
            ExpectOp(")");
        }
        s.Output = OutputClause();
        if (Accept("VALUES"))
        {
            s.Rows = new List<List<Expr>>();
            do
            {
                ExpectOp("(");
                var row = new List<Expr>();
                if (!P.IsOp(")")) do row.Add(Expr()); while (AcceptOp(","));
                ExpectOp(")");
                s.Rows.Add(row);
            } while (AcceptOp(","));
        }
        else if (Accept("DEFAULT")) { Expect("VALUES"); s.DefaultValues = true; }
        else s.Source = SelectStmt();
        return s;
    }

    List<SelItem> OutputClause()
    {
        if (!Accept("OUTPUT")) return null;
        var list = new List<SelItem>();
        do list.Add(SelectItem()); while (AcceptOp(","));
        if (Accept("INTO")) throw new SqlError(102, "OUTPUT INTO is not supported by the stand-in.");
        return list;
    }

    Stmt UpdateStmt()
    {
        Expect("UPDATE");
        var s = new Update();
        if (Accept("TOP")) { ExpectOp("("); s.Top = Expr(); ExpectOp(")"); }
        s.Target = ObjectName();
        if (P.Is("WITH") && Peek().IsOp("(")) { _i += 2; while (!P.IsOp(")")) _i++; _i++; }
        Expect("SET");
        do
        {
            string q = null, n = Name();
            while (AcceptOp(".")) { q = n; n = Name(); }
            var col = new ECol { Qual = q, Name = n };
            Expr e;
            if (AcceptOp("=")) e = Expr();
            else if (P.T == TT.Op && P.S is "+=" or "-=" or "*=" or "/=")
            {
                string op = Next().S[..1];
                e = new EBin { Op = op, L = col, R = Expr() };
            }
            else throw Err();
            s.Sets.Add((col, e));
        } while (AcceptOp(","));
        s.Output = OutputClause();
        if (Accept("FROM")) s.From = FromClause();
        if (Accept("WHERE")) s.Where = Expr();
        return s;
    }

    Stmt DeleteStmt()
    {
        Expect("DELETE");
        var s = new Delete();
        if (Accept("TOP")) { ExpectOp("("); s.Top = Expr(); ExpectOp(")"); }
        Accept("FROM");
        s.Target = ObjectName();
        s.Output = OutputClause();
        if (Accept("FROM")) s.From = FromClause();
        else if (IsName(P) && !P.Is("WHERE")) { Next(); }   // DELETE FROM t alias (tolerated)
        if (Accept("WHERE")) s.Where = Expr();
        return s;
    }

    Stmt CreateTableStmt()
    {
        var ct = new CreateTable { Name = ObjectName() };
        ExpectOp("(");
        do
        {
            if (P.Is("CONSTRAINT")) { _i++; Name(); }
            if (Accept("PRIMARY"))
            {
                Expect("KEY"); if (!Accept("CLUSTERED")) Accept("NONCLUSTERED");
                ExpectOp("(");
                do { ct.Pk.Add(Name()); if (!Accept("ASC")) Accept("DESC"); } while (AcceptOp(","));
                ExpectOp(")");
                continue;
            }
            if (P.Is("UNIQUE") || P.Is("FOREIGN") || P.Is("CHECK") || P.Is("INDEX"))
            {
                int d = 0;
                while (!(d == 0 && (P.IsOp(",") || P.IsOp(")"))) && P.T != TT.End) { if (P.IsOp("(")) d++; if (P.IsOp(")")) d--; _i++; }
                continue;
            }
            var c = new ColDef { Name = Name(), Type = TypeName() };
            while (true)
            {
                if (Accept("IDENTITY"))
                {
                    c.Identity = true;
                    if (AcceptOp("(")) { c.Seed = long.Parse(Next().S, CultureInfo.InvariantCulture); ExpectOp(","); Next(); ExpectOp(")"); }
                }
                else if (Accept("NOT")) { Expect("NULL"); c.NotNull = true; }
                else if (Accept("NULL")) { }
                else if (Accept("PRIMARY")) { Expect("KEY"); if (!Accept("CLUSTERED")) Accept("NONCLUSTERED"); c.Pk = true; }
                else if (Accept("UNIQUE")) { c.Unique = true; }
                else if (Accept("CONSTRAINT")) { Name(); }
                else if (Accept("DEFAULT")) { c.Default = Expr(); }
                else if (Accept("COLLATE")) { Name(); }
                else break;
            }
            ct.Cols.Add(c);
        } while (AcceptOp(","));
        ExpectOp(")");
        return ct;
    }

    SqlType TypeName()
    {
        string n = Name();
        if (n.Equals("double", StringComparison.OrdinalIgnoreCase)) Accept("PRECISION");
        var args = new List<string>();
        if (AcceptOp("("))
        {
            do args.Add(Next().S); while (AcceptOp(","));
            ExpectOp(")");
        }
        return SqlType.Parse(n, args);
    }

    // ---------- expressions ----------
    public Expr Expr() => Or();

    Expr Or()
    {
        var l = And();
        while (Accept("OR")) l = new EBin { Op = "OR", L = l, R = And() };
        return l;
    }

    Expr And()
    {
        var l = Not();
        while (Accept("AND")) l = new EBin { Op = "AND", L = l, R = Not() };
        return l;
    }

    Expr Not()
    {
        if (Accept("NOT")) return new EUn { Op = "NOT", E = Not() };
        return Predicate();
    }

    Expr Predicate()
    {
        if (P.Is("EXISTS")) { _i++; ExpectOp("("); var s = SelectStmt(); ExpectOp(")"); return new EExists { S = s }; }
        var l = Additive();
        while (true)
        {
            if (P.T == TT.Op && P.S is "=" or "<>" or "!=" or "<" or ">" or "<=" or ">=" or "!<" or "!>")
            {
                string op = Next().S;
                l = new EBin { Op = op, L = l, R = Additive() };
                continue;
            }
            bool not = false;
            int save = _i;
            if (Accept("NOT")) not = true;
            if (Accept("LIKE"))
            {
                var lk = new ELike { E = l, Not = not, Pat = Additive() };
                if (Accept("ESCAPE")) lk.Escape = Additive();
                l = lk; continue;
            }
            if (Accept("BETWEEN"))
            {
                var lo = Additive(); Expect("AND"); var hi = Additive();
                l = new EBetween { E = l, Lo = lo, Hi = hi, Not = not }; continue;
            }
            if (Accept("IN"))
            {
                ExpectOp("(");
                var inE = new EIn { E = l, Not = not };
                if (P.Is("SELECT")) inE.Sub = SelectStmt();
                else { inE.List = new(); do inE.List.Add(Expr()); while (AcceptOp(",")); }
                ExpectOp(")");
                l = inE; continue;
            }
            _i = save;
            if (P.Is("IS"))
            {
                _i++;
                bool n2 = Accept("NOT");
                Expect("NULL");
                l = new EIsNull { E = l, Not = n2 }; continue;
            }
            return l;
        }
    }

    Expr Additive()
    {
        var l = Multiplicative();
        while (P.T == TT.Op && P.S is "+" or "-" or "&" or "|" or "^")
        {
            string op = Next().S;
            l = new EBin { Op = op, L = l, R = Multiplicative() };
        }
        return l;
    }

    Expr Multiplicative()
    {
        var l = Unary();
        while (P.T == TT.Op && P.S is "*" or "/" or "%")
        {
            string op = Next().S;
            l = new EBin { Op = op, L = l, R = Unary() };
        }
        return l;
    }

    Expr Unary()
    {
        if (P.T == TT.Op && P.S is "-" or "+" or "~") { string op = Next().S; return new EUn { Op = op, E = Unary() }; }
        return Primary();
    }

    Expr Primary()
    {
        var t = P;
        switch (t.T)
        {
            case TT.Num:
                _i++;
                if (t.S.Contains('.') || t.S.Contains('e') || t.S.Contains('E')) return new ELit { Value = t.S, Text = t.S, Number = true };
                return new ELit { Value = long.Parse(t.S, CultureInfo.InvariantCulture), Text = t.S };
            case TT.Hex: _i++; return new ELit { Value = Convert.FromHexString(t.S.Length % 2 == 1 ? "0" + t.S : t.S), Text = t.S };
            case TT.Str: _i++; return new ELit { Value = t.S, Text = t.S };
            case TT.Param: _i++; return new EParam { Name = t.S };
            case TT.Var: _i++; return new EVar { Name = t.S.ToUpperInvariant() };
            case TT.Op when t.S == "(":
            {
                _i++;
                if (P.Is("SELECT") || (P.IsOp("(") && LooksLikeSelect()))
                {
                    var s = SelectStmt(); ExpectOp(")");
                    return new ESub { S = s };
                }
                var e = Expr(); ExpectOp(")");
                return new EParen { E = e };
            }
            case TT.Ident when t.Is("NULL"): _i++; return new ELit { Value = null, Text = "NULL" };
            case TT.Ident when t.Is("CASE"): return CaseExpr();
            case TT.Ident when t.Is("CURRENT_TIMESTAMP"): _i++; return new EFunc { Name = "GETDATE" };
            case TT.Ident when (t.Is("CAST") || t.Is("TRY_CAST")) && Peek().IsOp("("):
            {
                _i += 2;
                var c = new ECast { Try = t.Is("TRY_CAST"), E = Expr() };
                Expect("AS");
                c.To = TypeName();
                ExpectOp(")");
                return c;
            }
            case TT.Ident when (t.Is("CONVERT") || t.Is("TRY_CONVERT")) && Peek().IsOp("("):
            {
                _i += 2;
                var c = new ECast { Try = t.Is("TRY_CONVERT"), To = TypeName() };
                ExpectOp(",");
                c.E = Expr();
                if (AcceptOp(",")) c.Style = Expr();
                ExpectOp(")");
                return c;
            }
            case TT.Ident or TT.QIdent:
            {
                if (t.T == TT.Ident && Reserved.Contains(t.S) && !(Peek().IsOp("(") && (t.Is("LEFT") || t.Is("RIGHT")))) throw Err();
                _i++;
                if (t.T == TT.Ident && P.IsOp("(")) return FuncCall(t.S);
                var parts = new List<string> { t.S };
                while (P.IsOp(".") && (Peek().T is TT.Ident or TT.QIdent)) { _i++; parts.Add(Next().S); }
                if (parts.Count == 1) return new ECol { Name = parts[0] };
                return new ECol { Qual = parts[^2], Name = parts[^1] };
            }
        }
        throw Err();
    }

    bool LooksLikeSelect()
    {
        int k = _i;
        while (_t[k].IsOp("(")) k++;
        return _t[k].Is("SELECT");
    }

    static readonly HashSet<string> DatePartFuncs = new(StringComparer.OrdinalIgnoreCase) { "DATEADD", "DATEDIFF", "DATEDIFF_BIG", "DATEPART", "DATENAME", "DATETRUNC" };

    Expr FuncCall(string name)
    {
        ExpectOp("(");
        var f = new EFunc { Name = name.ToUpperInvariant() };
        if (AcceptOp("*")) f.Star = true;
        else if (!P.IsOp(")"))
        {
            if (Accept("DISTINCT")) f.Distinct = true; else Accept("ALL");
            if (DatePartFuncs.Contains(name) && P.T == TT.Ident) f.Args.Add(new ELit { Value = Next().S.ToLowerInvariant(), Text = "part" });
            else f.Args.Add(Expr());
            while (AcceptOp(",")) f.Args.Add(Expr());
        }
        ExpectOp(")");
        if (Accept("OVER"))
        {
            ExpectOp("(");
            f.Over = new EOver();
            if (Accept("PARTITION")) { Expect("BY"); do f.Over.Partition.Add(Expr()); while (AcceptOp(",")); }
            if (P.Is("ORDER")) f.Over.Order = OrderBy();
            ExpectOp(")");
        }
        return f;
    }

    Expr CaseExpr()
    {
        Expect("CASE");
        var c = new ECase();
        if (!P.Is("WHEN")) c.Operand = Expr();
        while (Accept("WHEN"))
        {
            var w = Expr(); Expect("THEN");
            c.Whens.Add((w, Expr()));
        }
        if (Accept("ELSE")) c.Else = Expr();
        Expect("END");
        return c;
    }
}
