// Stand-in for SQL Server (TDS over SQLite) used to run the project here.
// SQL functions and collations registered on each SQLite connection to give T-SQL behaviour.
using System.Collections.Concurrent;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

static class Functions
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly CompareInfo Cmp = CultureInfo.InvariantCulture.CompareInfo;
    const CompareOptions CiOptions = CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;
    static readonly ConcurrentDictionary<string, SqlType> Types = new();

    static SqlType T(object code) => Conv.IsNull(code) ? SqlType.Unknown : Types.GetOrAdd((string)code, c => SqlType.Parse(c));

    /// <summary>Text comparison of the default SQL Server collation: case-insensitive, trailing blanks ignored.</summary>
    public static int CompareCi(string a, string b) => Cmp.Compare(a.TrimEnd(' '), b.TrimEnd(' '), CiOptions);

    /// <summary>Comparison for date columns: both sides read as dates when they can be.</summary>
    public static int CompareDate(string a, string b)
    {
        if (a.Length == 23 && b.Length == 23 && a[10] == ' ' && b[10] == ' ') return string.CompareOrdinal(a, b);
        var da = Conv.ParseDate(a); var db = Conv.ParseDate(b);
        if (da != null && db != null) return da.Value.CompareTo(db.Value);
        return CompareCi(a, b);
    }

    public static void Register(SqliteConnection c)
    {
        c.CreateCollation("SSCI", CompareCi);
        c.CreateCollation("SSDATE", CompareDate);
        F(c, "tsql_convert", a => Conv.Convert_(T(a[0]), a[1], Conv.IsNull(a[2]) ? null : (int)Convert.ToInt64(a[2], Inv), T(a[3]), (int)(long)a[4]));
        F(c, "tsql_format", Format);
        F(c, "tsql_concat", a => string.Concat(a.Select(Text)));
        F(c, "tsql_concat_ws", a => string.Join(Text(a[0]), a.Skip(1).Where(x => !Conv.IsNull(x)).Select(Text)));
        F(c, "tsql_add", a => Add(a[0], a[1]));
        F(c, "tsql_now", a => Conv.CanonicalText((long)a[0] == 1 ? DateTime.UtcNow : DateTime.Now));
        F(c, "tsql_dateadd", a => DateAdd((string)a[0], a[1], a[2]));
        F(c, "tsql_datediff", a => DateDiff((string)a[0], a[1], a[2]));
        F(c, "tsql_datepart", a => DatePart((string)a[0], a[1]));
        F(c, "tsql_datename", a => DateName((string)a[0], a[1]));
        F(c, "tsql_eomonth", a =>
        {
            var d = Date(a[0]);
            if (d == null) return null;
            var m = new DateTime(d.Value.Year, d.Value.Month, 1).AddMonths(1 + (a.Length > 1 ? (int)Convert.ToInt64(a[1], Inv) : 0)).AddDays(-1);
            return Conv.CanonicalText(m);
        });
        F(c, "tsql_len", a => Conv.IsNull(a[0]) ? null : (object)(long)Text(a[0]).TrimEnd(' ').Length);
        F(c, "tsql_datalength", a => a[0] switch
        {
            null or DBNull => null,
            byte[] b => (long)b.Length,
            string s => (long)s.Length * 2,
            long => T(a[1]).Kind switch { Kind.Int => 4L, Kind.BigInt => 8L, Kind.SmallInt => 2L, _ => 1L },
            _ => 8L
        });
        F(c, "tsql_right", a =>
        {
            if (Conv.IsNull(a[0]) || Conv.IsNull(a[1])) return null;
            string s = Text(a[0]); int n = (int)Convert.ToInt64(a[1], Inv);
            return n >= s.Length ? s : s[^Math.Max(0, n)..];
        });
        F(c, "tsql_replace", a =>
        {
            if (a.Any(Conv.IsNull)) return null;
            string s = Text(a[0]), from = Text(a[1]);
            return from.Length == 0 ? s : s.Replace(from, Text(a[2]), StringComparison.OrdinalIgnoreCase);
        });
        F(c, "tsql_charindex", a =>
        {
            if (Conv.IsNull(a[0]) || Conv.IsNull(a[1])) return null;
            string find = Text(a[0]), s = Text(a[1]);
            int start = a.Length > 2 && !Conv.IsNull(a[2]) ? Math.Max(1, (int)Convert.ToInt64(a[2], Inv)) : 1;
            if (start > s.Length) return 0L;
            return (long)(Cmp.IndexOf(s, find, start - 1, CiOptions) + 1);
        });
        F(c, "tsql_replicate", a => Conv.IsNull(a[0]) || Conv.IsNull(a[1]) ? null : string.Concat(Enumerable.Repeat(Text(a[0]), Math.Max(0, (int)Convert.ToInt64(a[1], Inv)))));
        F(c, "tsql_floor", a => Conv.IsNull(a[0]) ? null : a[0] is long ? a[0] : Math.Floor(Convert.ToDouble(a[0], Inv)));
        F(c, "tsql_ceiling", a => Conv.IsNull(a[0]) ? null : a[0] is long ? a[0] : Math.Ceiling(Convert.ToDouble(a[0], Inv)));
        F(c, "tsql_newid", _ => Guid.NewGuid().ToString().ToUpperInvariant());
    }

    static void F(SqliteConnection c, string name, Func<object[], object> f)
    {
        c.CreateFunction<object>(name, args =>
        {
            try { return f(args) ?? DBNull.Value; }
            catch (SqlError e) { throw new InvalidOperationException($"\u0001{e.Number}\u0001{e.Message}"); }
        }, isDeterministic: false);
    }

    static string Text(object v) => v switch
    {
        null or DBNull => "",
        string s => s,
        _ => Conv.ToText(v, SqlType.Unknown)
    };

    static DateTime? Date(object v) => Conv.IsNull(v) ? null : Conv.ParseDate(v) ?? throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");

    static object Format(object[] a)
    {
        object v = a[0];
        if (Conv.IsNull(v) || Conv.IsNull(a[1])) return null;
        string fmt = (string)a[1];
        var t = T(a[2]);
        IFormatProvider culture = Inv;
        if (a.Length > 3 && !Conv.IsNull(a[3]))
        {
            try { culture = CultureInfo.GetCultureInfo((string)a[3]); } catch (CultureNotFoundException) { return null; }
        }
        if (t.IsText) throw new SqlError(8116, "Argument data type nvarchar is invalid for argument 1 of format function.");
        try
        {
            if (t.IsDate || (!t.Known && v is string))
            {
                var d = Conv.ParseDate(v);
                if (d == null) return t.IsDate ? throw new SqlError(241, "Conversion failed when converting date and/or time from character string.") : null;
                return t.Kind == Kind.Time ? d.Value.TimeOfDay.ToString(fmt, culture) : d.Value.ToString(fmt, culture);
            }
            if (v is long l && (t.IsInteger || !t.Known)) return l.ToString(fmt, culture);
            if (t.Kind is Kind.Float or Kind.Real) return Convert.ToDouble(v, Inv).ToString(fmt, culture);
            return Conv.ToDecimal(v).ToString(fmt, culture);
        }
        catch (FormatException) { return null; }
    }

    static object Add(object a, object b)
    {
        if (Conv.IsNull(a) || Conv.IsNull(b)) return null;
        if (a is string sa && b is string sb) return sa + sb;
        if (a is byte[] ba && b is byte[] bb) return ba.Concat(bb).ToArray();
        object Num(object v) => v is string s
            ? (long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out var l) ? l
                : double.TryParse(s.Trim(), NumberStyles.Float, Inv, out var d) ? d
                : throw new SqlError(245, $"Conversion failed when converting the nvarchar value '{s}' to data type int."))
            : v;
        a = Num(a); b = Num(b);
        if (a is long x && b is long y) return x + y;
        return Convert.ToDouble(a, Inv) + Convert.ToDouble(b, Inv);
    }

    static string Part(string p) => p.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "year",
        "quarter" or "qq" or "q" => "quarter",
        "month" or "mm" or "m" => "month",
        "dayofyear" or "dy" or "y" => "dayofyear",
        "day" or "dd" or "d" => "day",
        "week" or "wk" or "ww" => "week",
        "weekday" or "dw" or "w" => "weekday",
        "hour" or "hh" => "hour",
        "minute" or "mi" or "n" => "minute",
        "second" or "ss" or "s" => "second",
        "millisecond" or "ms" => "millisecond",
        "microsecond" or "mcs" => "microsecond",
        "nanosecond" or "ns" => "nanosecond",
        var x => throw new SqlError(155, $"'{x}' is not a recognized datepart option.")
    };

    static object DateAdd(string part, object n, object date)
    {
        if (Conv.IsNull(n) || Conv.IsNull(date)) return null;
        var d = Date(date).Value;
        double k = Convert.ToDouble(n is string s ? double.Parse(s, Inv) : n, Inv);
        long i = (long)Math.Truncate(k);
        d = Part(part) switch
        {
            "year" => d.AddYears((int)i),
            "quarter" => d.AddMonths((int)i * 3),
            "month" => d.AddMonths((int)i),
            "dayofyear" or "day" or "weekday" => d.AddDays(i),
            "week" => d.AddDays(i * 7),
            "hour" => d.AddHours(i),
            "minute" => d.AddMinutes(i),
            "second" => d.AddSeconds(i),
            "millisecond" => d.AddMilliseconds(i),
            "microsecond" => d.AddTicks(i * 10),
            _ => d.AddTicks(i / 100)
        };
        return Conv.CanonicalText(d);
    }

    static object DateDiff(string part, object a, object b)
    {
        if (Conv.IsNull(a) || Conv.IsNull(b)) return null;
        var x = Date(a).Value; var y = Date(b).Value;
        static long Trunc(DateTime d, long unit) => d.Ticks / unit;
        return Part(part) switch
        {
            "year" => (long)(y.Year - x.Year),
            "quarter" => (long)((y.Year * 4 + (y.Month - 1) / 3) - (x.Year * 4 + (x.Month - 1) / 3)),
            "month" => (long)((y.Year * 12 + y.Month) - (x.Year * 12 + x.Month)),
            "dayofyear" or "day" or "weekday" => (long)(y.Date - x.Date).TotalDays,
            "week" => (long)(((y.Date - DateTime.MinValue).Days - (int)y.DayOfWeek) - ((x.Date - DateTime.MinValue).Days - (int)x.DayOfWeek)) / 7,
            "hour" => Trunc(y, TimeSpan.TicksPerHour) - Trunc(x, TimeSpan.TicksPerHour),
            "minute" => Trunc(y, TimeSpan.TicksPerMinute) - Trunc(x, TimeSpan.TicksPerMinute),
            "second" => Trunc(y, TimeSpan.TicksPerSecond) - Trunc(x, TimeSpan.TicksPerSecond),
            "millisecond" => Trunc(y, TimeSpan.TicksPerMillisecond) - Trunc(x, TimeSpan.TicksPerMillisecond),
            "microsecond" => Trunc(y, 10) - Trunc(x, 10),
            _ => (y.Ticks - x.Ticks) * 100
        };
    }

    static object DatePart(string part, object v)
    {
        if (Conv.IsNull(v)) return null;
        var d = Date(v).Value;
        return Part(part) switch
        {
            "year" => (long)d.Year,
            "quarter" => (long)((d.Month - 1) / 3 + 1),
            "month" => (long)d.Month,
            "dayofyear" => (long)d.DayOfYear,
            "day" => (long)d.Day,
            "week" => (long)((d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1),
            "weekday" => (long)d.DayOfWeek + 1,
            "hour" => (long)d.Hour,
            "minute" => (long)d.Minute,
            "second" => (long)d.Second,
            "millisecond" => (long)d.Millisecond,
            _ => 0L
        };
    }

    static object DateName(string part, object v)
    {
        if (Conv.IsNull(v)) return null;
        var d = Date(v).Value;
        return Part(part) switch
        {
            "month" => d.ToString("MMMM", Inv),
            "weekday" => d.ToString("dddd", Inv),
            _ => Convert.ToString(DatePart(part, v), Inv)
        };
    }
}
