/*
 * Draws a cloud-classification grid read from an AWX file as a palette-coloured image, cut to a
 * longitude/latitude window, with a border outline drawn over it. ReadFile loads the grid and sets
 * up the shared property object. Draw rebuilds only when the window, the colours, the map
 * projection or the map centre has changed. A rebuild runs in a fixed order: UpdateLocation copies
 * the window's class indices out of the grid, UpdateCanvas finds the window's screen extent,
 * UpdateBitmap renders a bitmap for the projection, and UpdatePalette applies the colour table.
 * The _canvas struct carries results between these steps, and its recorded projection and centre
 * are what later draws compare against. The mouse handlers let the border change the window
 * through the property setters.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using System.Windows.Forms;
using System.Collections;

using basic;
using AWXToolbox;
using basic.OPENGL.Entities;

namespace renvofen.micaps3
{
    #region  ==============云分类产品C_AwxProduct3Clc 定义==============
    public class C_AwxProduct3Clc : C_ChartBase
    {
        /// <summary>
        /// Static, so setting Z_Order on any instance changes the value every instance reports.
        /// </summary>
        protected static int z_order = 81;
        
        /// <summary>
        /// Shared with the property grid; its dirty flags and window edges decide when Draw
        /// rebuilds.
        /// </summary>
        private C_AwxProduct3Clc_Property _property;
        private AWXProduct3 _awxProduct3;
        
        /// <summary>
        /// Working state passed from one Update step to the next; its values are consistent only
        /// after a rebuild in Draw completes.
        /// </summary>
        private CanvasParam _canvas;
        struct CanvasParam
        {
            //左右经度
            public float lonLeft;
            public float lonRight;
            //经纬度分辨率
            public float lonInv;
            //上下纬度
            public float latUp;
            public float latDown;
            //经纬度分辨率
            public float latInv;
            //存放索引文件相关
            public int dataWidth;
            /// <summary>
            /// Size of the window in grid cells; indexArray holds dataHeight rows of dataWidth
            /// bytes, row-major from the window's top-left cell.
            /// </summary>
            public int dataHeight;
            //索引文件值
            public byte[] indexArray;
            public Bitmap bitmap;
            //投影类型
            public int currentProjectionType;
            //中心经度和纬度
            public float currentCenterLon;
            public float currentCenterLat;
            //x偏离
            public int canvasMinX;
            //y偏离
            public int canvasMinY;
            /// <summary>
            /// These are rounded screen coordinates from map.MemTY; the height takes the absolute
            /// difference of the Y values, so it does not depend on which of them is larger.
            /// </summary>
            public int canvasMaxX;
            public int canvasMaxY;
            //宽度
            public int canvasWidth;
            //高度
            public int canvasHeight;
        }
        public C_AwxProduct3Clc()
        {
            _property = new C_AwxProduct3Clc_Property();
            _awxProduct3 = new AWXProduct3();
            // -1 differs from every projection code handled here, so the first Draw takes the
            // rebuild path.
            _canvas.currentProjectionType = -1;
        }
        #region ------- C_ChartBase成员 -------

        public override int Z_Order
        {
            get
            {
                return z_order;
            }
            set
            {
                z_order = value;
            }
        }

        public override void AddLayer(ArrayList list)
        {
            LayerZOrder layerZOrder = new LayerZOrder();
            layerZOrder.obj = this;
            // The layer entry carries this instance with a fixed order of 19, not the Z_Order
            // value.
            layerZOrder.zOrder = 19;

            list.Add(layerZOrder);
        }   

        #endregion
        #region ------- 内部函数 ------
        /// <summary>
        /// 定位块
        /// </summary>
        /// <returns></returns>
        private bool UpdateLocation()
        {
            // Nothing to recompute: the existing index array is still current, so success is
            // reported and Draw continues with it.
            if (!_property.m_needUpdateLocation)
            {
                return true;
            }
            //左右上下经度
            _canvas.lonLeft = _property.左边经度;
            _canvas.lonRight = _property.右边经度;
            _canvas.latUp = _property.上边纬度;
            _canvas.latDown = _property.下边纬度;
            //取需要显示的数据
            int dataColStart = (int)((_canvas.lonLeft - _awxProduct3.m_param.lonLeft) / _awxProduct3.m_param.lonInv + 0.5);
            int dataColEnd = (int)((_canvas.lonRight - _awxProduct3.m_param.lonLeft) / _awxProduct3.m_param.lonInv + 0.5);
            int dataRowStart = (int)((_canvas.latUp - _awxProduct3.m_param.latUp) / _awxProduct3.m_param.latInv + 0.5);
            int dataRowEnd = (int)((_canvas.latDown - _awxProduct3.m_param.latUp) / _awxProduct3.m_param.latInv + 0.5);
            _canvas.dataWidth = dataColEnd - dataColStart + 1;
            _canvas.dataHeight = dataRowEnd - dataRowStart + 1;
            // A window narrower than 10 cells in either direction is refused; Draw then returns
            // without drawing either the image or the border.
            if (_canvas.dataWidth < 10 || _canvas.dataHeight < 10)
            {
                return false;
            }
            // Cleared only here, so a window smaller than 10 cells is retried on every draw.
            _property.m_needUpdateLocation = false;
            // A new array starts zeroed, so any cell whose lookup throws below keeps index 0.
            _canvas.indexArray = new byte[_canvas.dataWidth * _canvas.dataHeight];
            for (int i = 0; i < _canvas.dataHeight; i++)
            {
                for (int j = 0; j < _canvas.dataWidth; j++)
                {
                    try
                    {
                        // GetIndex takes column then row in full-grid coordinates; adding the
                        // start offsets turns the window-local j and i back into grid positions.
                        _canvas.indexArray[i * _canvas.dataWidth + j] = (byte)_awxProduct3.GetIndex(j + dataColStart, i + dataRowStart);
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
            // Forces UpdateBitmap to rebuild. Its test looks only at projection and centre, so
            // without this it would keep a bitmap made from the old array.
            _canvas.currentProjectionType = -1;
            return true;
        }
        /// <summary>
        /// 生成画布
        /// </summary>
        /// <returns></returns>
        private bool UpdateCanvas()
        {
            float lonLeft = _property.左边经度, lonRight = _property.右边经度, latUp = _property.上边纬度, latDown = _property.下边纬度;
            float ax, ay;
            // For 1005 and 1002 the screen box comes from two corners: the top-left corner gives
            // minX and maxY, and the bottom-right corner gives maxX and minY.
            if (map.projType == 1005)
            {
                map.MemTY(lonLeft, latUp, out ax, out ay);
                _canvas.canvasMinX = (int)(ax + 0.5);
                _canvas.canvasMaxY = (int)(ay + 0.5);
                map.MemTY(lonRight, latDown, out ax, out ay);
                _canvas.canvasMaxX = (int)(ax + 0.5);
                _canvas.canvasMinY = (int)(ay + 0.5);
            }
            else if (map.projType == 1002)
            {
                map.MemTY(lonLeft, latUp, out ax, out ay);
                _canvas.canvasMinX = (int)(ax + 0.5);
                _canvas.canvasMaxY = (int)(ay + 0.5);
                map.MemTY(lonRight, latDown, out ax, out ay);
                _canvas.canvasMaxX = (int)(ax + 0.5);
                _canvas.canvasMinY = (int)(ay + 0.5);
            }
            else if (map.projType == 1001 || map.projType == 1003)
            {
                // For 1001 and 1003 the box is found by projecting points along the window's
                // edges. The top and bottom edges get dataWidth samples, lonInv apart; the left
                // and right edges get dataHeight samples, latInv apart. Running extremes start
                // from int.MaxValue and int.MinValue.
                _canvas.canvasMinX = _canvas.canvasMinY = int.MaxValue;
                _canvas.canvasMaxX = _canvas.canvasMaxY = int.MinValue;
                int x, y;
                for (int m = 0; m < _canvas.dataWidth; ++m)
                {
                    map.MemTY(lonLeft + m * _canvas.lonInv, latUp, out ax, out ay);
                    x = (int)(ax + 0.5);
                    y = (int)(ay + 0.5);
                    if (_canvas.canvasMinX > x)
                    {
                        _canvas.canvasMinX = x;
                    }
                    else if (_canvas.canvasMaxX < x)
                    {
                        _canvas.canvasMaxX = x;
                    }
                    if (_canvas.canvasMinY > y)
                    {
                        _canvas.canvasMinY = y;
                    }
                    else if (_canvas.canvasMaxY < y)
                    {
                        _canvas.canvasMaxY = y;
                    }
                    map.MemTY(lonLeft + m * _canvas.lonInv, latDown, out ax, out ay);
                    x = (int)(ax + 0.5);
                    y = (int)(ay + 0.5);
                    if (_canvas.canvasMinX > x)
                    {
                        _canvas.canvasMinX = x;
                    }
                    else if (_canvas.canvasMaxX < x)
                    {
                        _canvas.canvasMaxX = x;
                    }
                    if (_canvas.canvasMinY > y)
                    {
                        _canvas.canvasMinY = y;
                    }
                    else if (_canvas.canvasMaxY < y)
                    {
                        _canvas.canvasMaxY = y;
                    }
                }
                for (int m = 0; m < _canvas.dataHeight; ++m)
                {
                    // Latitude samples step from latUp by latInv, so the sign of latInv decides
                    // which direction the sampling runs.
                    map.MemTY(lonLeft, latUp + m * _canvas.latInv, out ax, out ay);
                    x = (int)(ax + 0.5);
                    y = (int)(ay + 0.5);
                    if (_canvas.canvasMinX > x)
                    {
                        _canvas.canvasMinX = x;
                    }
                    else if (_canvas.canvasMaxX < x)
                    {
                        _canvas.canvasMaxX = x;
                    }
                    if (_canvas.canvasMinY > y)
                    {
                        _canvas.canvasMinY = y;
                    }
                    else if (_canvas.canvasMaxY < y)
                    {
                        _canvas.canvasMaxY = y;
                    }
                    map.MemTY(lonRight, latUp + m * _canvas.latInv, out ax, out ay);
                    x = (int)(ax + 0.5);
                    y = (int)(ay + 0.5);
                    if (_canvas.canvasMinX > x)
                    {
                        _canvas.canvasMinX = x;
                    }
                    else if (_canvas.canvasMaxX < x)
                    {
                        _canvas.canvasMaxX = x;
                    }
                    if (_canvas.canvasMinY > y)
                    {
                        _canvas.canvasMinY = y;
                    }
                    else if (_canvas.canvasMaxY < y)
                    {
                        _canvas.canvasMaxY = y;
                    }
                }
            }
            else
            {
                // Any other projection stops Draw before a bitmap is built. The recorded
                // projection is left unchanged, so the rebuild is tried again on each draw.
                return false;
            }
            // Both ends are inclusive: minX 100 and maxX 399 give a width of 300 pixels.
            _canvas.canvasWidth = _canvas.canvasMaxX - _canvas.canvasMinX + 1;
            _canvas.canvasHeight = System.Math.Abs(_canvas.canvasMaxY - _canvas.canvasMinY) + 1;
            return true;
        }
        /// <summary>
        /// 更新色彩
        /// </summary>
        private void UpdatePalette()
        {
            // Draw calls this before it records the new projection and centre. So on every rebuild
            // this condition holds, either through the -1 set by UpdateLocation or through the
            // flag or map change that started the rebuild.
            if (_property.m_needUpdatePalette
                || _property.m_needUpdateLocation
                || _canvas.currentProjectionType != map.projType
                || _canvas.currentCenterLon != map.centerLon
                || _canvas.currentCenterLat != map.centerLat)
            {
                // Bitmap.Palette returns a copy, so the entries are changed on that copy and
                // assigned back. The loop needs the bitmap's palette to have at least 256 entries.
                ColorPalette newPalette = _canvas.bitmap.Palette;
                for (int i = 0; i < 256; ++i)
                {
                    newPalette.Entries[i] = _property.m_color[i];
                }
                _canvas.bitmap.Palette = newPalette;
            }
        }
        /// <summary>
        /// 构造位图
        /// </summary>
        private void UpdateBitmap()
        {
            // The bitmap is rebuilt only on a projection or centre change; a colour-only change
            // keeps the bitmap and just recolours it.
            if (_canvas.currentProjectionType != map.projType
               || _canvas.currentCenterLon != map.centerLon
               || _canvas.currentCenterLat != map.centerLat)
            {
                if (_canvas.bitmap != null)
                {
                    _canvas.bitmap.Dispose();
                }
                // For 1005 the bitmap is built at grid size and scaled to the canvas size when
                // drawn. The other builders receive the canvas size, its origin and the map
                // object.
                if (map.projType == 1005)
                {
                    _canvas.bitmap = ParseAWXFile.MakeBitmapE(_canvas.dataWidth, _canvas.dataHeight, _canvas.indexArray);
                }
                else if (map.projType == 1002)
                {
                    _canvas.bitmap = ParseAWXFile.MakeBitmapM(_canvas.dataWidth,
                        _canvas.canvasWidth, _canvas.canvasHeight,
                        _canvas.canvasMinX, _canvas.canvasMinY,
                        map,
                        _canvas.indexArray,
                        _canvas.latUp, _canvas.latDown, _canvas.latInv);
                }
                else if (map.projType == 1001 || map.projType == 1003)
                {
                    _canvas.bitmap = ParseAWXFile.MakeBitmapL(_canvas.dataWidth, _canvas.dataHeight,
                        _canvas.canvasWidth, _canvas.canvasHeight,
                        _canvas.lonLeft, _canvas.lonRight, _canvas.latUp, _canvas.latDown,
                        _canvas.canvasMinX, _canvas.latInv,
                        _canvas.canvasMinY, map,
                        _canvas.indexArray);
                }
            }
        }
        private void DrawImage(GLGraphics pDC)
        {
            // The GL image is created once from the current bitmap and then reused. Draw disposes
            // it and sets it to null after a rebuild, so the next call here reloads from the new
            // bitmap.
            if (bitmapGL == null)
            {
                bitmapGL = new BitmapGL();
                bitmapGL.LoadBmp(_canvas.bitmap, 0, 0, _canvas.canvasWidth + 0.5f, _canvas.canvasHeight + 0.5f);
            }

            // Positioned and drawn at the canvas origin on every call, while the image data itself
            // changes only after a rebuild.
            bitmapGL.Translate(_canvas.canvasMinX, _canvas.canvasMinY, 0);
            pDC.DrawImage(bitmapGL, _canvas.canvasMinX, _canvas.canvasMinY, _canvas.canvasWidth, _canvas.canvasHeight, 1);
        }
        public override void Draw(GLGraphics pDC)
        {
            // Rebuild when the window or colours were edited, or when the map's projection or
            // centre differs from the state the current bitmap was made for.
            if (_property.m_needUpdateLocation
                || _canvas.currentProjectionType != map.projType
                || _property.m_needUpdatePalette
               || _canvas.currentCenterLon != map.centerLon
               || _canvas.currentCenterLat != map.centerLat)
            {
                // The order matters: UpdateCanvas needs dataWidth and dataHeight, UpdateBitmap
                // needs the index array and the canvas extent, and the palette goes onto the
                // finished bitmap. An early return leaves the recorded map state untouched, so the
                // next draw tries again.
                if (!UpdateLocation())
                {
                    return;
                }
                if (!UpdateCanvas())
                {
                    return;
                }
                UpdateBitmap();
                UpdatePalette();
                _property.m_needUpdateLocation = false;
                _property.m_needUpdatePalette = false;
                // Recording the map state here is what lets later draws skip the rebuild.
                _canvas.currentCenterLon = map.centerLon;
                _canvas.currentCenterLat = map.centerLat;
                _canvas.currentProjectionType = map.projType;
                if (bitmapGL != null)
                {
                    bitmapGL.Dispose();
                    GC.Collect();
                    bitmapGL = null;
                }
            }
            DrawImage(pDC);
            // The border is drawn after the image so it appears on top.
            _property.m_borderline.Draw(pDC, map);
        }



        public override string ReadFile(string filename)
        {
            try
            {
                if (_awxProduct3.ReadFile(filename))
                {
                    // The grid spacing comes from the file; UpdateCanvas uses these steps to
                    // sample the window edges.
                    _canvas.latInv = _awxProduct3.m_param.latInv;
                    _canvas.lonInv = _awxProduct3.m_param.lonInv;
                    _property.m_dataLatU = _awxProduct3.m_param.latUp;
                    _property.m_dataLatD = _awxProduct3.m_param.latDown;
                    _property.m_dataLonL = _awxProduct3.m_param.lonLeft;
                    _property.m_dataLonR = _awxProduct3.m_param.lonRight;
                    // These self-assignments run the setters again against the new data extent. An
                    // edge that falls outside the extent, or within 1 degree of its opposite edge,
                    // goes back to the data edge, and the location flag is set for the next Draw.
                    _property.上边纬度 = _property.上边纬度;
                    _property.下边纬度 = _property.下边纬度;
                    _property.左边经度 = _property.左边经度;
                    _property.右边经度 = _property.右边经度;
                    // The border starts at the full data extent and is then moved to the clamped
                    // window.
                    _property.m_borderline.Initialize(_property.m_dataLonL,_property.m_dataLonR,_property.m_dataLatU,_property.m_dataLatD,0.5f,10);
                    _property.m_borderline.m_currentLatN = _property.上边纬度;
                    _property.m_borderline.m_currentLatS = _property.下边纬度;
                    _property.m_borderline.m_currentLonW = _property.左边经度;
                    _property.m_borderline.m_currentLonE = _property.右边经度;
                }
                else
                {
                    // A failed read is turned into an exception, so both failure paths end in the
                    // same message box and the same returned text.
                    throw new Exception(string.Format("读取文件[{0}]失败！", filename));
                }
            }
            catch (Exception er)
            {
                MessageBox.Show(er.ToString());
                return er.ToString();
            }
            _property.数据文件 = filename;
            cb_filename = filename;
            cb_fileType = 13;
            return "Success";
        }
        public override object GetPropertyInstance()
        {
            return _property;
        }
        public override string Description()
        {
            return _awxProduct3.ToString();
        }
        public override void ProcessMouseMove(int mouseId, int statusId, int KEYStatus, int x, int y)
        {
            float mx, my;
            // The screen position is converted to map coordinates before the border handles it.
            map.RevScrTY(x, y, out mx, out my);
            _property.m_borderline.MouseMove(mx, my, this.viewArea);
            base.ProcessMouseMove(mouseId, statusId, KEYStatus, x, y);
        }
        public override void ProcessMouseDown(int mouseId, int statusId, int KEYStatus, int x, int y)
        {
            float mx, my;
            map.RevScrTY(x, y, out mx, out my);
            bool pushed;
            _property.m_borderline.MouseDown(mx, my, this.viewArea, out pushed);
            // When the border reports a press, its edges go through the property setters, so they
            // are clamped and set the location flag in the same way as edits made in the grid.
            if (pushed)
            {
                _property.左边经度 = _property.m_borderline.m_currentLonW;
                _property.右边经度 = _property.m_borderline.m_currentLonE;
                _property.上边纬度 = _property.m_borderline.m_currentLatN;
                _property.下边纬度 = _property.m_borderline.m_currentLatS;
                this.ViewArea.Refresh();
            }
            base.ProcessMouseDown(mouseId, statusId, KEYStatus, x, y);
        }

        public override DateTime NextDateTime()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public override DateTime PreviousDateTime()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public override string ReadXmlFile(string filename)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public override string ReadDB(object obj)
        {
            return "not implemented";
        }

        #endregion
    }
    #endregion
}
