/*
 * Writes a small AWX grid product to a temporary file for the reader and layer tests. Options make
 * it big-endian with 2-byte values, give it another category, or cut bytes off the end. Value
 * returns the expected class for each cell, so tests can compare it with what the reader returns.
 */
using System.IO;
using System.Text;

/// <summary>
/// 写测试用的云分类 AWX 文件：100～120E、20～40N、1 度格距、21×21 格点。
/// 西北块 15 积雨云，东北块 12 高层云，西南块 1 晴空陆地，东南块 21 层积云。
/// </summary>
static class AwxFile
{
    public static int Value(int col, int row)
    {
        // Rows 0 to 9 are the northern rows and columns 0 to 9 the western ones. For example, cell
        // (10, 10) falls in the south-east block and gives 21.
        return row < 10 ? (col < 10 ? 15 : 12) : (col < 10 ? 1 : 21);
    }

    public static string Write(bool bigEndian = false, int category = 3, int cut = 0)
    {
        int bytesPerValue = bigEndian ? 2 : 1, recordLength = 21 * bytesPerValue;
        // The header is rounded up to whole records. With 1-byte values this gives (120 + 20) / 21
        // = 6 records of 21 bytes.
        int headerRecords = (120 + recordLength - 1) / recordLength;
        byte[] b = new byte[(headerRecords + 21) * recordLength];
        Encoding.ASCII.GetBytes("FY2G").CopyTo(b, 40);
        // These are 16-bit fields from offset 12: the byte-order flag, then the values the reader
        // checks at 14, 20, 22 and 26. The value at 18 is the gap between byte 120 and the data
        // start.
        short[] first = { (short)(bigEndian ? 1 : 0), 40, 80, (short)(headerRecords * recordLength - 120), (short)recordLength, (short)headerRecords, 21, (short)category };
        // Fields from offset 48: bytes per value at 50, time fields at 58 to 66, edges 4000,
        // 10000, 2000, 12000 at 78 to 84 (40N, 100E, 20N, 120E), unit 0 at 86, spacing 100 at 88
        // and 90, and 21 by 21 at 92 and 94.
        short[] second = { 0, (short)bytesPerValue, 0, 1, 0, 2026, 12, 13, 6, 0, 2026, 12, 13, 6, 0, 4000, 10000, 2000, 12000, 0, 100, 100, 21, 21 };
        for (int i = 0; i < first.Length; ++i)
        {
            Put(b, 12 + 2 * i, first[i], bigEndian);
        }
        for (int i = 0; i < second.Length; ++i)
        {
            Put(b, 48 + 2 * i, second[i], bigEndian);
        }
        for (int row = 0; row < 21; ++row)
        {
            for (int col = 0; col < 21; ++col)
            {
                int offset = (headerRecords + row) * recordLength + col * bytesPerValue;
                if (bigEndian)
                {
                    Put(b, offset, Value(col, row), true);
                }
                else
                {
                    b[offset] = (byte)Value(col, row);
                }
            }
        }
        // cut shortens the file from the end so the reader's size check can be tested.
        System.Array.Resize(ref b, b.Length - cut);
        // Each call makes a new temporary file, and nothing here deletes it.
        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, b);
        return path;
    }

    static void Put(byte[] b, int offset, int value, bool bigEndian)
    {
        // The low byte goes first for little-endian and second for big-endian.
        b[offset + (bigEndian ? 1 : 0)] = (byte)value;
        b[offset + (bigEndian ? 0 : 1)] = (byte)(value >> 8);
    }
}
