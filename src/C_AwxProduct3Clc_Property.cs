/*
 * Holds the editable settings of the cloud-classification chart for a property grid: a 256-entry
 * colour table with six class slots exposed as colours, and the visible longitude/latitude window.
 * Colour setters set m_needUpdatePalette. Window setters clamp their value, set
 * m_needUpdateLocation and move the border outline to match. The chart's Draw reads and clears
 * both flags. The constructor loads the default colours, and reads the window from an ini file in
 * the module folder.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace renvofen.micaps3
{
    #region  ==============云分类产品属性类C_AwxProduct3Clc_Property 定义==============
    public class C_AwxProduct3Clc_Property : C_ChartBase_Property
    {
        /// <summary>
        /// Created last in the constructor; the window setters dereference it, so they cannot be
        /// used before then.
        /// </summary>
        public Satellite.Borderline m_borderline;

        //模板文件所在路径
        public string m_pathModule;

        private string _appName;

        /// <summary>
        /// Shown in a property grid but not editable there.
        /// </summary>
        [ReadOnly(true), Category("基本信息")]
        public string 模块名称
        {
            get { return _appName; }
            set { _appName = value; }
        }

        private string _dataName;

        [ReadOnly(true), Category("基本信息")]
        public string 数据文件
        {
            get { return _dataName; }
            set { _dataName = value; }
        }
        
        //颜色
        public Color[] m_color = new Color[256];

        /// <summary>
        /// Each class colour is tied to a fixed palette index (11–15 and 21). Writing one marks the
        /// palette dirty, so the next Draw recolours the bitmap without rebuilding it.
        /// </summary>
        [Category("云类型颜色")]
        public Color 混合像元
        {
            get
            {
                return m_color[11];
            }
            set 
            { 
                m_color[11] = value;
                this.m_needUpdatePalette = true; 
            }
        }

        [Category("云类型颜色")]
        public Color 高层云或雨层云
        {
            get
            {
                return m_color[12];
            }
            set 
            { 
                m_color[12] = value;
                this.m_needUpdatePalette = true; 
            }
        }

        [Category("云类型颜色")]
        public Color 卷层云
        {
            get
            {
                return m_color[13];
            }
            set 
            { 
                m_color[13] = value;
                this.m_needUpdatePalette = true; 
            }
        }

        [Category("云类型颜色")]
        public Color 密卷云
        {
            get
            {
                return m_color[14];
            }
            set 
            { 
                m_color[14] = value;
                this.m_needUpdatePalette = true; 
            }
        }

        [Category("云类型颜色")]
        public Color 积雨云
        {
            get
            {
                return m_color[15];
            }
            set 
            { 
                m_color[15] = value;
                this.m_needUpdatePalette = true; 
            }
        }

        [Category("云类型颜色")]
        public Color 层积云或高积云
        {
            get
            {
                return m_color[21];
            }
            set 
            { 
                m_color[21] = value;
                this.m_needUpdatePalette = true; 
            }
        }



        //经纬度范围
        public float m_dataLonL;
        /// <summary>
        /// The loaded file's data extent, set by the chart's ReadFile; the window setters clamp
        /// against these values.
        /// </summary>
        public float m_dataLonR;
        public float m_dataLatU;
        public float m_dataLatD;

        //矩形范围
        private float _lonL;
        /// <summary>
        /// Backing fields for the window; the constructor writes them directly from the ini file.
        /// </summary>
        private float _lonR;
        private float _latU;
        private float _latD;

        //是否需要更新
        public bool m_needUpdatePalette;

        /// <summary>
        /// Set by any change to a window edge; the chart's Draw rebuilds the index array and then
        /// clears it.
        /// </summary>
        public bool m_needUpdateLocation;

        [Category("范围设置"), Description("最小经度")]
        public float 左边经度
        {
            get
            {
                return _lonL;
            }
            // An edge goes back to the data edge when it lies outside the data extent or within 1
            // degree of the opposite edge. Example: with data 70–140 and a right edge of 100,
            // setting 99.5 gives 99.5 > 99, so the left edge becomes 70.
            set
            {
                _lonL = value;
                if (_lonL > _lonR - 1.0f || _lonL < m_dataLonL || _lonL > m_dataLonR)
                {
                    _lonL = m_dataLonL;
                }
                this.m_needUpdateLocation = true;
                this.m_borderline.m_currentLonW = _lonL;
                this.m_borderline.m_borderChanged = true;
            }
        }

        [Category("范围设置"), Description("最大经度")]
        public float 右边经度
        {
            get
            {
                return _lonR;
            }
            set
            {
                _lonR = value;
                if (_lonR < _lonL + 1.0f || _lonR < m_dataLonL || _lonR > m_dataLonR)
                {
                    _lonR = m_dataLonR;
                }
                this.m_needUpdateLocation = true;
                this.m_borderline.m_currentLonE = _lonR;
                this.m_borderline.m_borderChanged = true;
            }
        }
        [Category("范围设置"), Description("最大纬度")]
        public float 上边纬度
        {
            get
            {
                return _latU;
            }
            set
            {
                // Latitude follows the same rule. With data 0–55 and a south edge of 20, setting
                // the north edge to 20.5 is below 21, so it becomes 55.
                _latU = value;
                if (_latU < _latD + 1.0f || _latU < m_dataLatD || _latU > m_dataLatU)
                {
                    _latU = m_dataLatU;
                }
                this.m_needUpdateLocation = true;
                this.m_borderline.m_currentLatN = _latU;
                this.m_borderline.m_borderChanged = true;
            }
        }
        [Category("范围设置"), Description("最小纬度")]
        public float 下边纬度
        {
            get
            {
                return _latD;
            }
            set
            {
                _latD = value;
                if (_latD > _latU - 1.0f || _latD < m_dataLatD || _latD > m_dataLatU)
                {
                    _latD = m_dataLatD;
                }
                this.m_needUpdateLocation = true;
                this.m_borderline.m_currentLatS = _latD;
                this.m_borderline.m_borderChanged = true;
            }
        }

        public C_AwxProduct3Clc_Property()
        {
            _appName = "云分类产品分析显示 版本1.0";

            m_pathModule = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"modual\awxProduct3Clc";
            if (m_pathModule == null)
            {
                return;
            }
            m_pathModule += @"\";

            //初始化颜色
            int i;
            // Every slot starts as black with zero alpha, so any class index that is not given a
            // colour below is fully transparent.
            for (i = 0; i < 256; ++i)
            {
                m_color[i] = Color.FromArgb(0, Color.Black);
            }
            IniFile pf = new IniFile(m_pathModule + "awxProduct3Clc.ini");
            // These are assigned to the fields, not the properties, because the setters would use
            // m_borderline before it exists. The data extent is also still zero here, so clamping
            // would replace these values.
            _lonL = Convert.ToSingle(pf.ReadString("范围设置", "西边界经度", "70.0"));
            _lonR = Convert.ToSingle(pf.ReadString("范围设置", "东边界经度", "140.0"));
            _latU = Convert.ToSingle(pf.ReadString("范围设置", "北边界纬度", "55.0"));
            _latD = Convert.ToSingle(pf.ReadString("范围设置", "南边界纬度", "0.0"));

            m_color[11] = Color.FromArgb(251, 175, 93);
            m_color[12] = Color.FromArgb(129, 129, 129);
            m_color[13] = Color.FromArgb(193, 193, 193);
            m_color[14] = Color.FromArgb(255, 255, 255);
            m_color[15] = Color.FromArgb(255, 242, 0);
            m_color[21] = Color.FromArgb(199, 178, 154);

            // Both flags start set so the first Draw builds everything.
            this.m_needUpdatePalette = true;
            this.m_needUpdateLocation = true;

            m_borderline = new Satellite.Borderline();
        }
        public static TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
    }
    #endregion
}
