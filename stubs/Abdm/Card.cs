// Stand-in for the ABDM network and outside services: the ABHA/PHR card and profile photo images.
// A card is a PNG drawn for the account: its ABHA number in large digits on a coloured card, with
// the number, name and ABHA address also kept as PNG text entries.
using System.IO.Compression;
using System.Text;

namespace AbdmStandIn;

public sealed partial class AbdmServer
{
    // 3x5 pixel digits 0-9 and '-', one bit per pixel, top row first.
    private static readonly int[] Glyphs =
    {
        0b111_101_101_101_111, 0b010_110_010_010_111, 0b111_001_111_100_111, 0b111_001_111_001_111,
        0b101_101_111_001_001, 0b111_100_111_001_111, 0b111_100_111_101_111, 0b111_001_001_001_001,
        0b111_101_111_101_111, 0b111_101_111_001_111, 0b000_000_111_000_000,
    };

    private static readonly string Photo = Convert.ToBase64String(Png(48, 48, (x, y) => (x - 24) * (x - 24) + (y - 18) * (y - 18) < 100 || y > 34 ? (90, 110, 140) : (220, 225, 232), []));

    private static byte[] Card(Account a)
    {
        const int scale = 5, left = 20, top = 110;
        return Png(400, 240, (x, y) =>
        {
            if (y < 50) return (20, 70, 140);
            int i = (x - left) / (4 * scale), gx = (x - left) % (4 * scale) / scale, gy = (y - top) / scale;
            if (x >= left && i < a.Number.Length && gx < 3 && y >= top && gy < 5)
            {
                int glyph = a.Number[i] == '-' ? Glyphs[10] : char.IsDigit(a.Number[i]) ? Glyphs[a.Number[i] - '0'] : 0;
                if ((glyph >> (14 - (gy * 3 + gx)) & 1) == 1) return (20, 20, 20);
            }
            return (245, 247, 250);
        }, [("ABHA Number", a.Number), ("Name", a.Name), ("ABHA Address", a.Address)]);
    }

    private static byte[] Png(int width, int height, Func<int, int, (int R, int G, int B)> pixel, (string Key, string Value)[] texts)
    {
        var raw = new MemoryStream();
        for (int y = 0; y < height; y++)
        {
            raw.WriteByte(0);
            for (int x = 0; x < width; x++)
            {
                var (r, g, b) = pixel(x, y);
                raw.Write([(byte)r, (byte)g, (byte)b]);
            }
        }
        var compressed = new MemoryStream();
        using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, leaveOpen: true)) zlib.Write(raw.ToArray());

        var png = new MemoryStream();
        png.Write([137, 80, 78, 71, 13, 10, 26, 10]);
        Chunk(png, "IHDR", [.. BigEndian(width), .. BigEndian(height), 8, 2, 0, 0, 0]);
        foreach (var (key, value) in texts) Chunk(png, "tEXt", [.. Encoding.Latin1.GetBytes(key), 0, .. Encoding.Latin1.GetBytes(value)]);
        Chunk(png, "IDAT", compressed.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    private static byte[] BigEndian(int value) => [(byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value];

    private static void Chunk(Stream png, string type, byte[] data)
    {
        byte[] typed = [.. Encoding.ASCII.GetBytes(type), .. data];
        uint crc = 0xFFFFFFFF;
        foreach (byte b in typed)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        png.Write(BigEndian(data.Length));
        png.Write(typed);
        png.Write(BigEndian((int)~crc));
    }
}
