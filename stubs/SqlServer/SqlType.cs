// Stand-in for SQL Server (TDS over SQLite) used to run the project here.
// Declared T-SQL types and the conversions between them (CAST/CONVERT, storing into a column, sending to the client).
using System.Data.SqlTypes;
using System.Globalization;

namespace SqlServerStandIn;

enum Kind { Unknown, Int, BigInt, SmallInt, TinyInt, Bit, Decimal, Float, Real, NVarChar, Date, DateTime, DateTime2, Time, VarBinary, Guid }

/// <summary>An error SQL Server would report (number + message); turned into an ERROR token.</summary>
sealed class SqlError : Exception
{
    public int Number { get; }
    public SqlError(int number, string message) : base(message) { Number = number; }
}

sealed class SqlType
{
    public Kind Kind { get; }
    public int Length { get; }          // -1 = max, 0 = not given
    public byte Precision { get; }
    public byte Scale { get; }
    public string Source { get; }       // the T-SQL spelling, for messages

    public SqlType(Kind kind, int length = 0, byte precision = 0, byte scale = 0, string source = null)
    {
        Kind = kind; Length = length; Precision = precision; Scale = scale;
        Source = source ?? kind.ToString().ToLowerInvariant();
    }

    public static readonly SqlType Unknown = new(Kind.Unknown);
    public static readonly SqlType Int = new(Kind.Int, source: "int");
    public static readonly SqlType BigInt = new(Kind.BigInt, source: "bigint");
    public static readonly SqlType Bit = new(Kind.Bit, source: "bit");
    public static readonly SqlType Float = new(Kind.Float, source: "float");
    public static readonly SqlType NVarChar = new(Kind.NVarChar, 4000, source: "nvarchar(4000)");
    public static readonly SqlType NVarCharMax = new(Kind.NVarChar, -1, source: "nvarchar(max)");
    public static readonly SqlType DateTime = new(Kind.DateTime, source: "datetime");
    public static readonly SqlType DateTime2 = new(Kind.DateTime2, source: "datetime2");
    public static readonly SqlType Date = new(Kind.Date, source: "date");
    public static readonly SqlType Guid = new(Kind.Guid, source: "uniqueidentifier");
    public static readonly SqlType VarBinaryMax = new(Kind.VarBinary, -1, source: "varbinary(max)");
    public static readonly SqlType Identity = new(Kind.Decimal, 0, 38, 0, "numeric(38,0)");

    public bool IsText => Kind == Kind.NVarChar;
    public bool IsDate => Kind is Kind.Date or Kind.DateTime or Kind.DateTime2 or Kind.Time;
    public bool IsNumber => Kind is Kind.Int or Kind.BigInt or Kind.SmallInt or Kind.TinyInt or Kind.Bit or Kind.Decimal or Kind.Float or Kind.Real;
    public bool IsInteger => Kind is Kind.Int or Kind.BigInt or Kind.SmallInt or Kind.TinyInt;
    public bool Known => Kind != Kind.Unknown;

    /// <summary>Text handed to the SQL functions (parsed back by <see cref="Parse"/>).</summary>
    public string Code => Kind switch
    {
        Kind.Decimal => $"decimal({Precision},{Scale})",
        Kind.NVarChar => Length < 0 ? "nvarchar(max)" : $"nvarchar({Length})",
        Kind.VarBinary => "varbinary(max)",
        Kind.Guid => "uniqueidentifier",
        _ => Kind.ToString().ToLowerInvariant()
    };

    /// <summary>Parses a T-SQL type name with its arguments, e.g. "nvarchar", ["255"].</summary>
    public static SqlType Parse(string name, IList<string> args = null)
    {
        name = name.Trim().ToLowerInvariant();
        if (args == null && name.Contains('('))
        {
            int p = name.IndexOf('(');
            args = name[(p + 1)..name.LastIndexOf(')')].Split(',').Select(a => a.Trim()).ToList();
            name = name[..p].Trim();
        }
        args ??= new List<string>();
        string src = args.Count > 0 ? $"{name}({string.Join(",", args)})" : name;
        int Len(int dflt) => args.Count == 0 ? dflt : args[0].Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(args[0], CultureInfo.InvariantCulture);
        switch (name)
        {
            case "unknown": return Unknown;
            case "int": case "integer": return Int;
            case "bigint": return BigInt;
            case "smallint": return new SqlType(Kind.SmallInt, source: src);
            case "tinyint": return new SqlType(Kind.TinyInt, source: src);
            case "bit": return Bit;
            case "decimal": case "numeric": case "dec":
                return new SqlType(Kind.Decimal, 0, (byte)(args.Count > 0 ? int.Parse(args[0]) : 18), (byte)(args.Count > 1 ? int.Parse(args[1]) : 0), src);
            case "money": return new SqlType(Kind.Decimal, 0, 19, 4, src);
            case "smallmoney": return new SqlType(Kind.Decimal, 0, 10, 4, src);
            case "float": case "double": return Float;
            case "real": return new SqlType(Kind.Real, source: src);
            case "nvarchar": case "varchar": case "nchar": case "char": case "sysname":
            case "national":
                return new SqlType(Kind.NVarChar, Len(name.EndsWith("char") && !name.Contains("var") ? 1 : 30), source: src);
            case "text": case "ntext": case "xml": return new SqlType(Kind.NVarChar, -1, source: src);
            case "date": return Date;
            case "datetime": case "smalldatetime": return DateTime;
            case "datetime2": case "datetimeoffset": return DateTime2;
            case "time": return new SqlType(Kind.Time, source: src);
            case "varbinary": case "binary": case "image": case "rowversion": case "timestamp":
                return new SqlType(Kind.VarBinary, -1, source: src);
            case "uniqueidentifier": return Guid;
            default: throw new SqlError(243, $"Type {name} is not a defined system type.");
        }
    }

    /// <summary>Type of a binary arithmetic result (SQL Server's type precedence, simplified).</summary>
    public static SqlType Wider(SqlType a, SqlType b)
    {
        static int Rank(SqlType t) => t.Kind switch
        {
            Kind.DateTime2 => 9, Kind.DateTime => 8, Kind.Date => 7, Kind.Time => 6, Kind.Float or Kind.Real => 5,
            Kind.Decimal => 4, Kind.BigInt => 3, Kind.Int => 2, Kind.SmallInt or Kind.TinyInt or Kind.Bit => 1,
            Kind.NVarChar => 0, _ => -1
        };
        if (!a.Known) return b.Known && b.IsNumber ? b : Unknown;
        if (!b.Known) return a.IsNumber ? a : Unknown;
        if (a.Kind == Kind.Decimal && b.Kind == Kind.Decimal)
            return new SqlType(Kind.Decimal, 0, Math.Max(a.Precision, b.Precision), Math.Max(a.Scale, b.Scale));
        if (a.IsInteger && b.IsInteger) return Rank(a) >= Rank(b) ? a : b;
        return Rank(a) >= Rank(b) ? a : b;
    }
}

/// <summary>Conversions between SQLite storage values (long, double, string, byte[], null) and T-SQL types.</summary>
static class Conv
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public const string Canonical = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly DateTime Base1900 = new(1900, 1, 1);

    public static bool IsNull(object v) => v == null || v is DBNull;

    public static string CanonicalText(DateTime d) => d.ToString(Canonical, Inv);

    static readonly string[] DateFormats =
    {
        Canonical, "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss.FFFFFFF",
        "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm", "yyyy-MM-dd hh:mm tt", "yyyy-MM-dd h:mm tt",
        "yyyy-MM-dd hh:mm:ss tt", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy/MM/dd", "yyyy/MM/dd HH:mm:ss", "yyyy-M-d",
        "MM/dd/yyyy", "M/d/yyyy", "MM/dd/yyyy HH:mm:ss", "M/d/yyyy h:mm:ss tt", "MM/dd/yyyy hh:mm:ss tt", "MM-dd-yyyy",
        "MMM d yyyy h:mmtt", "MMM d yyyy", "d MMM yyyy", "yyyy-MM-dd HH:mm:ss.FFFFFFFzzz", "yyyy-MM-ddTHH:mm:ss.FFFFFFFzzz",
    };
    static readonly string[] TimeFormats = { "HH:mm:ss.FFFFFFF", "HH:mm:ss", "HH:mm", "hh:mm tt", "h:mm tt", "hh:mm:ss tt", "h:mmtt", "hh:mmtt" };

    /// <summary>Reads a date the way SQL Server converts text/numbers to datetime (us_english, mdy); null if it can't.</summary>
    public static DateTime? ParseDate(object v, int? style = null)
    {
        switch (v)
        {
            case null or DBNull: return null;
            case DateTime dt: return dt;
            case long l: return Base1900.AddDays(l);
            case double d: return Base1900.AddDays(d);
            case byte[]: return null;
        }
        string s = Convert.ToString(v, Inv).Trim();
        if (s.Length == 0) return Base1900;
        if (s.Length == 23 && s[4] == '-' && s[10] == ' ' && DateTime.TryParseExact(s, Canonical, Inv, DateTimeStyles.None, out var c)) return c;
        if (s.EndsWith('Z') || s.EndsWith('z')) s = s[..^1];
        string[] own = style switch
        {
            103 or 3 => new[] { "dd/MM/yyyy", "d/M/yyyy", "dd/MM/yyyy HH:mm:ss", "dd/MM/yy" },
            104 or 4 => new[] { "dd.MM.yyyy", "d.M.yyyy" },
            105 or 5 => new[] { "dd-MM-yyyy", "d-M-yyyy" },
            _ => null
        };
        if (own != null && DateTime.TryParseExact(s, own, Inv, DateTimeStyles.AllowWhiteSpaces, out var o)) return o;
        if (DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.AllowWhiteSpaces, out var r)) return r;
        if (DateTime.TryParseExact(s, TimeFormats, Inv, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault, out var t))
            return Base1900 + t.TimeOfDay;
        if (DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault, out var any))
            return any.Date == DateTime.MinValue ? Base1900 + any.TimeOfDay : any;
        return null;
    }

    /// <summary>Text of a value of type <paramref name="src"/> the way CONVERT(nvarchar, value, style) gives it.</summary>
    public static string ToText(object v, SqlType src, int? style = null)
    {
        if (IsNull(v)) return null;
        if (v is byte[] b) return src.IsText ? System.Text.Encoding.Unicode.GetString(b) : "0x" + Convert.ToHexString(b);
        switch (src.Kind)
        {
            case Kind.Date or Kind.DateTime or Kind.DateTime2 or Kind.Time:
                var d = ParseDate(v);
                if (d == null) return Convert.ToString(v, Inv);
                return DateText(d.Value, src.Kind, style);
            case Kind.Decimal:
                return ToDecimal(v).ToString("F" + src.Scale, Inv);
            case Kind.Float or Kind.Real:
                return FloatText(Convert.ToDouble(v, Inv));
            case Kind.Bit:
                return ToDecimal(v) != 0 ? "1" : "0";
            case Kind.Guid:
                return Convert.ToString(v, Inv).ToUpperInvariant();
        }
        return v switch
        {
            double dbl => FloatText(dbl),
            _ => Convert.ToString(v, Inv)
        };
    }

    static string FloatText(double d) => d == Math.Floor(d) && Math.Abs(d) < 1e15 ? d.ToString("0", Inv) : d.ToString("G15", Inv);

    public static string DateText(DateTime d, Kind kind, int? style)
    {
        switch (style)
        {
            case 1: return d.ToString("MM/dd/yy", Inv);
            case 101: return d.ToString("MM/dd/yyyy", Inv);
            case 2: return d.ToString("yy.MM.dd", Inv);
            case 102: return d.ToString("yyyy.MM.dd", Inv);
            case 3: return d.ToString("dd/MM/yy", Inv);
            case 103: return d.ToString("dd/MM/yyyy", Inv);
            case 4: return d.ToString("dd.MM.yy", Inv);
            case 104: return d.ToString("dd.MM.yyyy", Inv);
            case 5: return d.ToString("dd-MM-yy", Inv);
            case 105: return d.ToString("dd-MM-yyyy", Inv);
            case 6: return d.ToString("dd MMM yy", Inv);
            case 106: return d.ToString("dd MMM yyyy", Inv);
            case 7: return d.ToString("MMM dd, yy", Inv);
            case 107: return d.ToString("MMM dd, yyyy", Inv);
            case 8 or 108 or 24: return d.ToString("HH:mm:ss", Inv);
            case 10: return d.ToString("MM-dd-yy", Inv);
            case 110: return d.ToString("MM-dd-yyyy", Inv);
            case 11: return d.ToString("yy/MM/dd", Inv);
            case 111: return d.ToString("yyyy/MM/dd", Inv);
            case 12: return d.ToString("yyMMdd", Inv);
            case 112: return d.ToString("yyyyMMdd", Inv);
            case 20 or 120: return d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
            case 21 or 121 or 25: return d.ToString(kind == Kind.DateTime2 ? "yyyy-MM-dd HH:mm:ss.fffffff" : "yyyy-MM-dd HH:mm:ss.fff", Inv);
            case 23: return d.ToString("yyyy-MM-dd", Inv);
            case 126 or 127: return d.ToString(d.Millisecond == 0 ? "yyyy-MM-ddTHH:mm:ss" : "yyyy-MM-ddTHH:mm:ss.fff", Inv);
        }
        return kind switch
        {
            Kind.Date => d.ToString("yyyy-MM-dd", Inv),
            Kind.DateTime2 => d.ToString("yyyy-MM-dd HH:mm:ss.fffffff", Inv),
            Kind.Time => d.ToString("HH:mm:ss.fffffff", Inv),
            _ => d.ToString("MMM", Inv) + " " + d.Day.ToString(Inv).PadLeft(2) + " " + d.Year.ToString(Inv) + " "
                 + (d.Hour % 12 == 0 ? 12 : d.Hour % 12).ToString(Inv).PadLeft(2) + ":" + d.ToString("mm", Inv) + (d.Hour < 12 ? "AM" : "PM"),
        };
    }

    public static decimal ToDecimal(object v) => v switch
    {
        long l => l,
        double d => (decimal)d,
        decimal m => m,
        bool b => b ? 1 : 0,
        string s => decimal.Parse(s.Trim(), NumberStyles.Float, Inv),
        _ => Convert.ToDecimal(v, Inv)
    };

    static string TypeWord(SqlType t) => t.Kind switch
    {
        Kind.Decimal => "numeric", Kind.NVarChar => "nvarchar", Kind.Date => "date", Kind.DateTime => "datetime",
        Kind.DateTime2 => "datetime2", Kind.Guid => "uniqueidentifier", Kind.VarBinary => "varbinary", _ => t.Kind.ToString().ToLowerInvariant()
    };

    /// <summary>
    /// CAST/CONVERT of a SQLite value of type <paramref name="src"/> to <paramref name="to"/>, giving a SQLite value.
    /// mode 0 = CAST/CONVERT (text is cut to the length), 1 = TRY_CONVERT (null on failure), 2 = storing into a column.
    /// </summary>
    public static object Convert_(SqlType to, object v, int? style, SqlType src, int mode)
    {
        if (IsNull(v)) return null;
        try
        {
            switch (to.Kind)
            {
                case Kind.NVarChar:
                {
                    string s = v is string str && !src.IsDate ? str : ToText(v, src, style);
                    if (mode == 0 && to.Length > 0 && s.Length > to.Length) s = s[..to.Length];
                    return s;
                }
                case Kind.Int or Kind.BigInt or Kind.SmallInt or Kind.TinyInt:
                {
                    long n = v switch
                    {
                        long l => l,
                        double d => (long)Math.Truncate(d),
                        string s when s.Trim().Length == 0 => 0,
                        string s => long.Parse(s.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, Inv),
                        _ => throw new FormatException()
                    };
                    long max = to.Kind switch { Kind.Int => int.MaxValue, Kind.SmallInt => short.MaxValue, Kind.TinyInt => 255, _ => long.MaxValue };
                    long min = to.Kind switch { Kind.Int => int.MinValue, Kind.SmallInt => short.MinValue, Kind.TinyInt => 0, _ => long.MinValue };
                    if (n > max || n < min) throw new SqlError(8115, $"Arithmetic overflow error converting expression to data type {TypeWord(to)}.");
                    return n;
                }
                case Kind.Bit:
                    if (v is string bs)
                    {
                        bs = bs.Trim();
                        if (bs.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1L;
                        if (bs.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0L;
                        if (bs.Length == 0) return 0L;
                    }
                    return ToDecimal(v) != 0 ? 1L : 0L;
                case Kind.Decimal:
                {
                    if (v is string s && s.Trim().Length == 0) throw new FormatException();
                    decimal m = Math.Round(ToDecimal(v), to.Scale, MidpointRounding.AwayFromZero);
                    if (Math.Abs(m) >= (decimal)Math.Pow(10, to.Precision - to.Scale))
                        throw new SqlError(8115, $"Arithmetic overflow error converting {TypeWord(src.Known ? src : SqlType.NVarChar)} to data type numeric.");
                    return to.Scale == 0 && Math.Abs(m) < long.MaxValue ? (long)m : (double)m;
                }
                case Kind.Float or Kind.Real:
                    return v is string fs ? double.Parse(fs.Trim(), NumberStyles.Float, Inv) : Convert.ToDouble(v, Inv);
                case Kind.Date or Kind.DateTime or Kind.DateTime2 or Kind.Time:
                {
                    if (v is double && src.IsNumber && to.Kind != Kind.DateTime) throw new SqlError(529, $"Explicit conversion from data type {TypeWord(src)} to {TypeWord(to)} is not allowed.");
                    var d = ParseDate(v, style) ?? throw new FormatException();
                    if (to.Kind == Kind.Date) d = d.Date;
                    if (to.Kind == Kind.Time) d = Base1900 + d.TimeOfDay;
                    return CanonicalText(d);
                }
                case Kind.Guid:
                    if (v is byte[] gb && gb.Length == 16) return new Guid(gb).ToString().ToUpperInvariant();
                    return System.Guid.Parse(Convert.ToString(v, Inv)!.Trim()).ToString().ToUpperInvariant();
                case Kind.VarBinary:
                    if (v is byte[]) return v;
                    if (mode == 2 && v is string)
                        throw new SqlError(257, $"Implicit conversion from data type {TypeWord(src.Known ? src : SqlType.NVarChar)} to varbinary(max) is not allowed. Use the CONVERT function to run this query.");
                    if (v is string s2) return System.Text.Encoding.Unicode.GetBytes(s2);
                    if (v is long l2) return BitConverter.GetBytes(l2).Reverse().ToArray();
                    throw new FormatException();
            }
            return v;
        }
        catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException)
        {
            if (mode == 1) return null;
            string what = v is string sv ? $" the {TypeWord(src.Known ? src : SqlType.NVarChar)} value '{sv}'" : "";
            if (to.IsDate)
                throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
            if (to.Kind == Kind.Decimal || to.Kind is Kind.Float or Kind.Real)
                throw new SqlError(8114, $"Error converting data type {TypeWord(src.Known ? src : SqlType.NVarChar)} to {TypeWord(to)}.");
            if (to.Kind == Kind.Guid)
                throw new SqlError(8169, "Conversion failed when converting from a character string to uniqueidentifier.");
            throw new SqlError(245, $"Conversion failed when converting{what} to data type {TypeWord(to)}.");
        }
        catch (SqlError) when (mode == 1) { return null; }
    }

    /// <summary>Value as the CLR object SqlClient will hand out for a column of type <paramref name="t"/>.</summary>
    public static object ToClr(object v, SqlType t)
    {
        if (IsNull(v)) return null;
        switch (t.Kind)
        {
            case Kind.Int: return checked((int)ToLong(v));
            case Kind.BigInt: return ToLong(v);
            case Kind.SmallInt: return checked((short)ToLong(v));
            case Kind.TinyInt: return checked((byte)ToLong(v));
            case Kind.Bit: return ToDecimal(v) != 0;
            case Kind.Decimal: return Math.Round(ToDecimal(v), t.Scale, MidpointRounding.AwayFromZero);
            case Kind.Float or Kind.Real: return v is string s ? double.Parse(s, Inv) : Convert.ToDouble(v, Inv);
            case Kind.NVarChar: return v is string str ? str : ToText(v, SqlType.Unknown);
            case Kind.Date or Kind.DateTime or Kind.DateTime2 or Kind.Time:
                if (v is not string) throw new FormatException();
                return ParseDate(v) ?? throw new FormatException();
            case Kind.VarBinary: return v as byte[] ?? throw new FormatException();
            case Kind.Guid: return v is byte[] g ? new Guid(g) : System.Guid.Parse((string)v);
        }
        return v;
    }

    static long ToLong(object v) => v switch
    {
        long l => l,
        double d when d == Math.Floor(d) => (long)d,
        double d => (long)Math.Truncate(d),
        string s => long.Parse(s.Trim(), Inv),
        _ => throw new FormatException()
    };

    /// <summary>Type guessed from the values when the statement does not tell it.</summary>
    public static SqlType Guess(IEnumerable<object> values)
    {
        bool any = false, allLong = true, allNum = true, allBytes = true;
        bool fitsInt = true;
        foreach (var v in values)
        {
            if (IsNull(v)) continue;
            any = true;
            if (v is long l) { if (l > int.MaxValue || l < int.MinValue) fitsInt = false; } else allLong = false;
            if (v is not (long or double)) allNum = false;
            if (v is not byte[]) allBytes = false;
        }
        if (!any) return SqlType.NVarChar;
        if (allLong) return fitsInt ? SqlType.Int : SqlType.BigInt;
        if (allNum) return SqlType.Float;
        if (allBytes) return SqlType.VarBinaryMax;
        return SqlType.NVarChar;
    }

    public static SqlDecimal ToSqlDecimal(decimal m, byte precision, byte scale)
        => SqlDecimal.ConvertToPrecScale(new SqlDecimal(m), precision, scale);
}
