/*
 * Builds 8-bit indexed bitmaps from a byte array of class indices stored row by row, north row
 * first. MakeBitmapE copies the array straight into a bitmap. MakeBitmapM and MakeBitmapL first
 * resample it onto a canvas by asking the map for the lon/lat of canvas points, then pass the
 * result to MakeBitmapE. Canvas row 0 is the top, so the GL y for each row is counted down from
 * canvasMinY + canvasHeight - 1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using basic;

namespace AWXToolbox
{
    #region  ==============索引位图构造 ParseAWXFile 定义==============
    /// <summary>
    /// 由窗口内的云类型索引构造 8 位索引位图，第 0 行在北边；调色板由图层设置
    /// </summary>
    public static class ParseAWXFile
    {
        /// <summary>
        /// 等经纬度：一个格点一个像素
        /// </summary>
        public static Bitmap MakeBitmapE(int dataWidth, int dataHeight, byte[] index)
        {
            Bitmap bitmap = new Bitmap(dataWidth, dataHeight, PixelFormat.Format8bppIndexed);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, dataWidth, dataHeight), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            for (int row = 0; row < dataHeight; ++row)
            {
                // Rows are copied one at a time because Stride is padded to a multiple of four
                // bytes and can exceed the width. For example, a width of 21 gives a stride of 24.
                Marshal.Copy(index, row * dataWidth, data.Scan0 + row * data.Stride, dataWidth);
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }
        /// <summary>
        /// 墨卡托：列与经度成线性，每一画布行取地图给出的纬度所在的数据行
        /// </summary>
        public static Bitmap MakeBitmapM(int dataWidth, int canvasWidth, int canvasHeight, int canvasMinX, int canvasMinY,
            C_Map map, byte[] index, float latUp, float latDown, float latInv)
        {
            // The height is derived from the array length, so index must hold whole rows.
            int dataHeight = index.Length / dataWidth;
            byte[] pixels = new byte[canvasWidth * canvasHeight];
            for (int row = 0; row < canvasHeight; ++row)
            {
                float lon, lat;
                // Only the first column of each canvas row is converted, and its latitude is used
                // for the whole row.
                map.RevMemTY(canvasMinX, canvasMinY + canvasHeight - 1 - row, out lon, out lat);
                // latInv is negative, so latitudes south of latUp give positive rows. For example,
                // latUp 40, latInv -1 and lat 35.4 give round(4.6) = 5.
                int dataRow = (int)Math.Round((lat - latUp) / latInv);
                // Rows outside the data keep 0 from the newly allocated array.
                if (dataRow < 0 || dataRow >= dataHeight)
                {
                    continue;
                }
                for (int col = 0; col < canvasWidth; ++col)
                {
                    // Canvas columns are mapped evenly onto data columns by integer scaling. For
                    // example, data width 21 and canvas width 200 send column 100 to data column
                    // 10.
                    pixels[row * canvasWidth + col] = index[dataRow * dataWidth + col * dataWidth / canvasWidth];
                }
            }
            return MakeBitmapE(canvasWidth, canvasHeight, pixels);
        }
        /// <summary>
        /// 兰勃特和极射赤面：每个像素取地图给出的经纬度所在的格点，窗口外为 0（透明）
        /// </summary>
        public static Bitmap MakeBitmapL(int dataWidth, int dataHeight, int canvasWidth, int canvasHeight,
            float lonLeft, float lonRight, float latUp, float latDown, int canvasMinX, float latInv, int canvasMinY,
            C_Map map, byte[] index)
        {
            // The spacing is derived from the edges and the width. For example, 100 to 120 over 21
            // points gives 1 degree.
            float lonInv = (lonRight - lonLeft) / (dataWidth - 1);
            byte[] pixels = new byte[canvasWidth * canvasHeight];
            for (int row = 0; row < canvasHeight; ++row)
            {
                for (int col = 0; col < canvasWidth; ++col)
                {
                    float lon, lat;
                    // Each pixel is converted back to lon/lat on its own, so the cost grows with
                    // canvas area.
                    map.RevMemTY(canvasMinX + col, canvasMinY + canvasHeight - 1 - row, out lon, out lat);
                    int dataCol = (int)Math.Round((lon - lonLeft) / lonInv);
                    int dataRow = (int)Math.Round((lat - latUp) / latInv);
                    // Pixels whose nearest grid point falls outside the data keep 0 from the new
                    // array.
                    if (dataCol >= 0 && dataCol < dataWidth && dataRow >= 0 && dataRow < dataHeight)
                    {
                        pixels[row * canvasWidth + col] = index[dataRow * dataWidth + dataCol];
                    }
                }
            }
            return MakeBitmapE(canvasWidth, canvasHeight, pixels);
        }
    }
    #endregion
}
