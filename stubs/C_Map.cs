// 宿主程序地图的替身：四种投影的教科书公式及其反算，带比例和视图大小。
// GL 坐标原点在视图左下角，x 向东，y 向北；屏幕坐标原点在左上角，y 向下。
using System;

namespace basic
{
    /// <summary>
    /// 地图：1005 等经纬度，1002 墨卡托，1001 兰勃特，1003 北极极射赤面
    /// </summary>
    public class C_Map
    {
        public int projType = 1005;
        public float centerLon = 110.0f;
        public float centerLat = 35.0f;
        //每度像素数
        public float scale = 10.0f;
        public int viewWidth = 800;
        public int viewHeight = 600;

        private const double R = 180.0 / Math.PI;
        //兰勃特标准纬线 30 和 60 度
        private static readonly double LambertN = Math.Log(Math.Cos(30 / R) / Math.Cos(60 / R))
            / Math.Log(Math.Tan(Math.PI / 4 + 30 / R) / Math.Tan(Math.PI / 4 + 15 / R));
        private static readonly double LambertF = Math.Cos(30 / R) * Math.Pow(Math.Tan(Math.PI / 4 + 15 / R), LambertN) / LambertN;

        /// <summary>
        /// 经纬度到 GL 坐标
        /// </summary>
        public void MemTY(float lon, float lat, out float x, out float y)
        {
            double px, py, cx, cy;
            Project(lon, lat, out px, out py);
            Project(centerLon, centerLat, out cx, out cy);
            x = (float)((px - cx) * scale + viewWidth / 2.0);
            y = (float)((py - cy) * scale + viewHeight / 2.0);
        }
        /// <summary>
        /// GL 坐标到经纬度
        /// </summary>
        public void RevMemTY(float x, float y, out float lon, out float lat)
        {
            double cx, cy, n, f;
            Project(centerLon, centerLat, out cx, out cy);
            double px = (x - viewWidth / 2.0) / scale + cx;
            double py = (y - viewHeight / 2.0) / scale + cy;
            lon = (float)px;
            lat = (float)py;
            if (projType == 1002)
            {
                lat = (float)(R * (2 * Math.Atan(Math.Exp(py / R)) - Math.PI / 2));
            }
            else if (Conic(out n, out f))
            {
                double rho = Math.Sqrt(px * px + py * py) / R;
                lon = (float)(centerLon + R * Math.Atan2(px, -py) / n);
                lat = (float)(R * (2 * Math.Atan(Math.Pow(f / rho, 1 / n)) - Math.PI / 2));
            }
        }
        /// <summary>
        /// 鼠标像素到经纬度
        /// </summary>
        public void RevScrTY(int x, int y, out float lon, out float lat)
        {
            RevMemTY(x, viewHeight - 1 - y, out lon, out lat);
        }

        //极射赤面是 n=1、F=2 的圆锥投影
        private bool Conic(out double n, out double f)
        {
            n = projType == 1001 ? LambertN : 1;
            f = projType == 1001 ? LambertF : 2;
            return projType == 1001 || projType == 1003;
        }
        private void Project(double lon, double lat, out double px, out double py)
        {
            double n, f;
            px = lon;
            py = lat;
            if (projType == 1002)
            {
                py = R * Math.Log(Math.Tan(Math.PI / 4 + lat / R / 2));
            }
            else if (Conic(out n, out f))
            {
                double rho = R * f / Math.Pow(Math.Tan(Math.PI / 4 + lat / R / 2), n);
                double theta = n * (lon - centerLon) / R;
                px = rho * Math.Sin(theta);
                py = -rho * Math.Cos(theta);
            }
        }
    }
}
