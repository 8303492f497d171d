/*
 * Keeps a rectangular lon/lat window whose edges the user can drag. Initialize stores the data
 * limits and the pick settings but not the window itself; the public m_current fields are set
 * separately. Draw rebuilds the edge point lists only when m_borderChanged is set, then projects
 * them through the map on every call and draws them in red. MouseDown picks up or drops an edge
 * found by NearEdge. MouseMove either updates the cursor or moves the held edge inside the data
 * limits, setting m_borderChanged so the next Draw rebuilds the points.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using basic;
using basic.OPENGL.Entities;

namespace Satellite
{
    #region  ==============范围边框 Borderline 定义==============
    /// <summary>
    /// 可用鼠标拖动的范围边框：点中一条边拿起，随鼠标移动，再点一下放下
    /// </summary>
    public class Borderline
    {
        //当前范围
        public float m_currentLonW;
        public float m_currentLonE;
        public float m_currentLatN;
        public float m_currentLatS;
        //边框移动过，需要重新取点
        public bool m_borderChanged;

        //数据范围
        private float _dataLonW;
        private float _dataLonE;
        private float _dataLatN;
        private float _dataLatS;
        //点中一条边的距离（度）
        private float _pickDistance;
        //每条边的取点数
        private int _pointsPerEdge;
        //西、东、北、南四条边的经纬度点
        private PointF[][] _edges;
        //拿起的边：0 无，1 西，2 东，3 北，4 南
        private int _heldEdge;

        /// <summary>
        /// Drops any held edge and forces the next Draw to rebuild. pointsPerEdge must be at least
        /// 2, because Draw divides by pointsPerEdge - 1, which gives 0/0 for a single point.
        /// </summary>
        public void Initialize(float dataLonW, float dataLonE, float dataLatN, float dataLatS, float pickDistance, int pointsPerEdge)
        {
            _dataLonW = dataLonW;
            _dataLonE = dataLonE;
            _dataLatN = dataLatN;
            _dataLatS = dataLatS;
            _pickDistance = pickDistance;
            _pointsPerEdge = pointsPerEdge;
            _heldEdge = 0;
            m_borderChanged = true;
        }
        public void Draw(GLGraphics pDC, C_Map map)
        {
            // The null check covers the first Draw, even if the flag was cleared before it.
            if (m_borderChanged || _edges == null)
            {
                _edges = new PointF[4][];
                for (int e = 0; e < 4; ++e)
                {
                    _edges[e] = new PointF[_pointsPerEdge];
                    for (int i = 0; i < _pointsPerEdge; ++i)
                    {
                        // t runs from 0 to 1, so each edge reaches both corners. For example, 5
                        // points give t = 0, 0.25, 0.5, 0.75 and 1.
                        float t = i / (_pointsPerEdge - 1.0f);
                        float lon = m_currentLonW + t * (m_currentLonE - m_currentLonW);
                        float lat = m_currentLatS + t * (m_currentLatN - m_currentLatS);
                        // Arrays are built in the order west, east, north, south, matching the
                        // _heldEdge codes 1 to 4 minus one.
                        _edges[e][i] = e == 0 ? new PointF(m_currentLonW, lat) : e == 1 ? new PointF(m_currentLonE, lat)
                            : e == 2 ? new PointF(lon, m_currentLatN) : new PointF(lon, m_currentLatS);
                    }
                }
                m_borderChanged = false;
            }
            // Points stay in lon/lat and are projected on each call, so a change of map shows
            // without rebuilding them. Sampling many points lets an edge follow curved
            // projections.
            foreach (PointF[] edge in _edges)
            {
                PointF[] points = new PointF[edge.Length];
                for (int i = 0; i < edge.Length; ++i)
                {
                    float x, y;
                    map.MemTY(edge[i].X, edge[i].Y, out x, out y);
                    points[i] = new PointF(x, y);
                }
                pDC.DrawLines(Color.Red, 2.0f, points);
            }
        }
        public void MouseMove(float lon, float lat, Control view)
        {
            if (_heldEdge == 0)
            {
                view.Cursor = EdgeCursor(NearEdge(lon, lat));
                return;
            }
            // The moved edge is clamped into the data range. For example, with the data's north
            // edge at 40, moving to 48 sets 40.
            lon = Math.Min(Math.Max(lon, _dataLonW), _dataLonE);
            lat = Math.Min(Math.Max(lat, _dataLatS), _dataLatN);
            switch (_heldEdge)
            {
                case 1: m_currentLonW = lon; break;
                case 2: m_currentLonE = lon; break;
                case 3: m_currentLatN = lat; break;
                // default handles code 4, the south edge; code 0 has already returned above.
                default: m_currentLatS = lat; break;
            }
            m_borderChanged = true;
            view.Cursor = EdgeCursor(_heldEdge);
            // Refresh repaints at once so the border follows the mouse.
            view.Refresh();
        }
        /// <summary>
        /// 拿着边时放下，pushed 为 true；否则拿起点中的边
        /// </summary>
        public void MouseDown(float lon, float lat, Control view, out bool pushed)
        {
            // A click while holding an edge drops it and reports pushed. A click while holding
            // nothing picks the nearest edge; when none is in reach that is 0, so nothing is held.
            pushed = _heldEdge != 0;
            _heldEdge = pushed ? 0 : NearEdge(lon, lat);
            if (pushed)
            {
                view.Cursor = Cursors.Default;
            }
        }

        private static Cursor EdgeCursor(int edge)
        {
            // Codes 1 and 2 are the west and east edges, which move sideways; codes 3 and 4 move
            // up and down.
            return edge == 0 ? Cursors.Default : edge <= 2 ? Cursors.SizeWE : Cursors.SizeNS;
        }

        private int NearEdge(float lon, float lat)
        {
            // A hit must also fall within the edge's span, widened by the pick distance at each
            // end.
            bool alongLat = lat > m_currentLatS - _pickDistance && lat < m_currentLatN + _pickDistance;
            bool alongLon = lon > m_currentLonW - _pickDistance && lon < m_currentLonE + _pickDistance;
            // Edges are tested west, east, north, south. If the window is narrower than twice the
            // pick distance, both side edges are in reach and west wins.
            if (alongLat && Math.Abs(lon - m_currentLonW) < _pickDistance)
            {
                return 1;
            }
            if (alongLat && Math.Abs(lon - m_currentLonE) < _pickDistance)
            {
                return 2;
            }
            if (alongLon && Math.Abs(lat - m_currentLatN) < _pickDistance)
            {
                return 3;
            }
            return alongLon && Math.Abs(lat - m_currentLatS) < _pickDistance ? 4 : 0;
        }
    }
    #endregion
}
