// 宿主程序的替身：图层基类 C_ChartBase、图层登记项 LayerZOrder 和属性基类 C_ChartBase_Property。
// 宿主不属于本项目，这里只有图层用到的成员。
using System;
using System.Collections;
using System.Windows.Forms;

using basic.OPENGL.Entities;

namespace basic
{
    /// <summary>
    /// 图层基类：宿主给图层地图和视图，收集图层并调用绘制、读文件和鼠标处理
    /// </summary>
    public abstract class C_ChartBase
    {
        public C_Map map;
        public Control viewArea;
        public BitmapGL bitmapGL;
        public string cb_filename;
        public int cb_fileType;

        public Control ViewArea
        {
            get { return viewArea; }
        }

        public abstract int Z_Order { get; set; }
        public abstract void AddLayer(ArrayList list);
        public abstract void Draw(GLGraphics pDC);
        public abstract string ReadFile(string filename);
        public abstract object GetPropertyInstance();
        public abstract string Description();
        public abstract DateTime NextDateTime();
        public abstract DateTime PreviousDateTime();
        public abstract string ReadXmlFile(string filename);
        public abstract string ReadDB(object obj);

        public virtual void ProcessMouseMove(int mouseId, int statusId, int KEYStatus, int x, int y)
        {
        }
        public virtual void ProcessMouseDown(int mouseId, int statusId, int KEYStatus, int x, int y)
        {
        }
    }

    /// <summary>
    /// 宿主图层列表中的一项
    /// </summary>
    public class LayerZOrder
    {
        public object obj;
        public int zOrder;
    }
}

namespace renvofen.micaps3
{
    /// <summary>
    /// 宿主的属性类基类
    /// </summary>
    public class C_ChartBase_Property
    {
    }
}
