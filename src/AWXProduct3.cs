/*
 * Reads a grid-field AWX product into memory. ReadFile takes the byte order from the field at
 * offset 12 and checks that the fields at 14 and 26 hold 40 and 3. It then checks the file size
 * and copies every grid value row by row into one row-major array. GetIndex serves those values
 * with a bounds check, and ToString formats the header for display. m_param is filled by the same
 * ReadFile call, so it only holds this file's values after ReadFile returns true.
 */
using System;
using System.IO;
using System.Text;

namespace AWXToolbox
{
    #region  ==============格点场产品参数 AWXGridParam 定义==============
    /// <summary>
    /// 格点场的范围和分辨率，单位为度；行向南增长，所以 latInv 为负
    /// </summary>
    public struct AWXGridParam
    {
        public float lonLeft;
        public float lonRight;
        public float latUp;
        public float latDown;
        public float lonInv;
        public float latInv;
    }
    #endregion

    #region  ==============AWX 格点场产品 AWXProduct3 定义==============
    /// <summary>
    /// AWX 第三类产品（格点场）：第一、第二级文件头和按行存放的格点值，北边第一行
    /// </summary>
    public class AWXProduct3
    {
        public AWXGridParam m_param;

        private string _satellite;
        private int _element;
        private DateTime _time;
        private int _width;
        private int _height;
        private int[] _values;

        /// <summary>
        /// 读文件；不是格点场产品时返回 false，文件读写错误照常抛出
        /// </summary>
        public bool ReadFile(string filename)
        {
            byte[] b = File.ReadAllBytes(filename);
            if (b.Length < 120)
            {
                return false;
            }
            // The field is read in the machine's byte order. Zero reads as zero in either order,
            // so zero means little-endian on any machine and any other value means big-endian.
            bool little = BitConverter.ToInt16(b, 12) == 0;
            if (Int16(b, 14, little) != 40 || Int16(b, 26, little) != 3)
            {
                return false;
            }
            // Data begins after whole header records. With the test file's 1-byte values, records
            // are 21 bytes and there are 6 header records, so grid data starts at byte 126.
            int recordLength = Int16(b, 20, little);
            int dataStart = Int16(b, 22, little) * recordLength;
            int bytesPerValue = Int16(b, 50, little);
            int width = Int16(b, 92, little);
            int height = Int16(b, 94, little);
            // The end of the last value of the last row must lie inside the file, so the loops
            // below cannot read past it. The test file is 567 bytes and ends exactly there, so
            // cutting 5 bytes returns false here.
            if (dataStart + (height - 1) * recordLength + width * bytesPerValue > b.Length)
            {
                return false;
            }
            _values = new int[width * height];
            for (int row = 0; row < height; ++row)
            {
                for (int col = 0; col < width; ++col)
                {
                    int offset = dataStart + row * recordLength + col * bytesPerValue;
                    // A value size of exactly 1 is read as an unsigned byte. Any other size is
                    // read as a signed 16-bit value in the file's byte order.
                    _values[row * width + col] = bytesPerValue == 1 ? b[offset] : Int16(b, offset, little);
                }
            }
            _width = width;
            _height = height;
            _satellite = Encoding.ASCII.GetString(b, 40, 8).Trim('\0', ' ');
            _element = Int16(b, 48, little);
            // The fields are year, month, day, hour and minute. Values out of range make the
            // DateTime constructor throw.
            _time = new DateTime(Int16(b, 58, little), Int16(b, 60, little), Int16(b, 62, little), Int16(b, 64, little), Int16(b, 66, little), 0);
            // Edges are stored in hundredths of a degree, so 4000 becomes 40.0.
            m_param.latUp = Int16(b, 78, little) / 100.0f;
            m_param.lonLeft = Int16(b, 80, little) / 100.0f;
            m_param.latDown = Int16(b, 82, little) / 100.0f;
            m_param.lonRight = Int16(b, 84, little) / 100.0f;
            // 单位为 0.01 度时直接取格距，公里或米则由范围和格点数推出
            bool degree = Int16(b, 86, little) == 0;
            m_param.lonInv = degree ? Int16(b, 88, little) / 100.0f : (m_param.lonRight - m_param.lonLeft) / (width - 1);
            // The sign is flipped because rows run south. With unit 0 and 100 at offset 90, latInv
            // is -1.
            m_param.latInv = -(degree ? Int16(b, 90, little) / 100.0f : (m_param.latUp - m_param.latDown) / (height - 1));
            return true;
        }
        /// <summary>
        /// 格点值，即云类型代码；格点外抛出异常
        /// </summary>
        public int GetIndex(int col, int row)
        {
            // Both indices are checked separately. Without this, an out-of-range col would still
            // pass the flat index check and silently read a cell from a neighbouring row.
            if (col < 0 || col >= _width || row < 0 || row >= _height)
            {
                throw new ArgumentOutOfRangeException("col, row");
            }
            return _values[row * _width + col];
        }
        public override string ToString()
        {
            return string.Format("卫星：{0}  要素：{1}  时间：{2:yyyy-MM-dd HH:mm}  经度：{3:F2}～{4:F2}  纬度：{5:F2}～{6:F2}  格距：{7:F2}×{8:F2}度  格点数：{9}×{10}",
                _satellite, _element, _time, m_param.lonLeft, m_param.lonRight, m_param.latDown, m_param.latUp,
                m_param.lonInv, -m_param.latInv, _width, _height);
        }

        /// <summary>
        /// Joins two bytes and casts to short so the result is signed. For example, FF FF gives -1
        /// in either order, and 34 12 read little-endian gives 0x1234.
        /// </summary>
        private static int Int16(byte[] b, int offset, bool little)
        {
            return little ? (short)(b[offset] | b[offset + 1] << 8) : (short)(b[offset] << 8 | b[offset + 1]);
        }
    }
    #endregion
}
