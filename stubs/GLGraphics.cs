// 宿主 GL 渲染器的替身：在 System.Drawing.Graphics 上画，GL 的 y（向上）换成屏幕的 y（向下）。
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace basic.OPENGL.Entities
{
    /// <summary>
    /// 纹理：LoadBmp 像上传纹理一样取一份 ARGB 副本，保留调色板的透明度
    /// </summary>
    public class BitmapGL : IDisposable
    {
        internal int[] m_pixels;
        internal int m_width;
        internal int m_height;

        /// <summary>
        /// (x, y, w, h) 是宿主的贴图四边形；替身在 DrawImage 时才定位
        /// </summary>
        public void LoadBmp(Bitmap bitmap, float x, float y, float w, float h)
        {
            m_width = bitmap.Width;
            m_height = bitmap.Height;
            m_pixels = new int[m_width * m_height];
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, m_width, m_height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int row = 0; row < m_height; ++row)
            {
                Marshal.Copy(data.Scan0 + row * data.Stride, m_pixels, row * m_width, m_width);
            }
            bitmap.UnlockBits(data);
        }
        /// <summary>
        /// 宿主在这里移动贴图；替身按 DrawImage 给的位置画
        /// </summary>
        public void Translate(float x, float y, float z)
        {
        }
        public void Dispose()
        {
            m_pixels = null;
        }
    }

    /// <summary>
    /// 绘图设备
    /// </summary>
    public class GLGraphics
    {
        private Graphics _graphics;
        private int _viewHeight;

        public GLGraphics(Graphics graphics, int viewHeight)
        {
            _graphics = graphics;
            _viewHeight = viewHeight;
        }
        /// <summary>
        /// 把纹理以最近邻缩放贴到左下角 (x, y)、宽 w、高 h 处，类别颜色不混色；mode 是宿主的混合方式，替身按纹理自身的透明度画
        /// </summary>
        public void DrawImage(BitmapGL bitmap, float x, float y, int w, int h, int mode)
        {
            int[] pixels = new int[w * h];
            for (int row = 0; row < h; ++row)
            {
                for (int col = 0; col < w; ++col)
                {
                    pixels[row * w + col] = bitmap.m_pixels[row * bitmap.m_height / h * bitmap.m_width + col * bitmap.m_width / w];
                }
            }
            using (Bitmap image = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            {
                BitmapData data = image.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int row = 0; row < h; ++row)
                {
                    Marshal.Copy(pixels, row * w, data.Scan0 + row * data.Stride, w);
                }
                image.UnlockBits(data);
                _graphics.DrawImageUnscaled(image, (int)Math.Round(x), _viewHeight - (int)Math.Round(y) - h);
            }
        }
        /// <summary>
        /// 折线，点为 GL 坐标
        /// </summary>
        public void DrawLines(Color color, float width, PointF[] points)
        {
            PointF[] screen = new PointF[points.Length];
            for (int i = 0; i < points.Length; ++i)
            {
                screen[i] = new PointF(points[i].X, _viewHeight - 1 - points[i].Y);
            }
            using (Pen pen = new Pen(color, width))
            {
                _graphics.DrawLines(pen, screen);
            }
        }
    }
}
