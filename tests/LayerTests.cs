/*
 * Tests the cloud-class layer and the AWX reader against the generated file. The layer is driven
 * like the host: AddLayer fills a list and each entry is drawn onto a white 500 by 400 bitmap.
 * Colours are checked at pixels found by projecting lon/lat through the same map. Properties,
 * dragging and the module INI are exercised through the object GetPropertyInstance returns.
 * Parallel test runs are turned off for the assembly, and one test rewrites the shipped INI and
 * restores it in finally.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

using AWXToolbox;
using basic;
using basic.OPENGL.Entities;
using renvofen.micaps3;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LayerTests
{
    static readonly Color Background = Color.White;

    /// <summary>
    /// Fails the test at once if reading the generated file does not give "Success".
    /// </summary>
    static C_AwxProduct3Clc Open(C_Map map)
    {
        C_AwxProduct3Clc layer = new C_AwxProduct3Clc { map = map, viewArea = new Panel() };
        Assert.Equal("Success", layer.ReadFile(AwxFile.Write()));
        return layer;
    }

    static C_Map Map(int projType)
    {
        // The centre, 110E 30N, is the middle of the test data. The view size matches the 500 by
        // 400 bitmap Draw creates, so projected pixels land on it.
        return new C_Map { projType = projType, centerLon = 110, centerLat = 30, viewWidth = 500, viewHeight = 400 };
    }

    // 像宿主一样：登记图层，再画列表里的图层
    static Bitmap Draw(C_ChartBase layer)
    {
        ArrayList list = new ArrayList();
        layer.AddLayer(list);
        Bitmap screen = new Bitmap(500, 400);
        using (Graphics g = Graphics.FromImage(screen))
        {
            g.Clear(Background);
            // The height passed here must match the bitmap's 400 rows.
            GLGraphics pDC = new GLGraphics(g, 400);
            foreach (LayerZOrder item in list)
            {
                ((C_ChartBase)item.obj).Draw(pDC);
            }
        }
        return screen;
    }

    static Point Pixel(C_Map map, float lon, float lat)
    {
        float x, y;
        map.MemTY(lon, lat, out x, out y);
        // GL y counts up from the bottom, so the screen row is viewHeight - 1 - y, rounded to the
        // nearest pixel.
        return new Point((int)Math.Round(x), (int)Math.Round(map.viewHeight - 1 - y));
    }

    static void AssertColour(Color expected, Bitmap screen, C_Map map, float lon, float lat)
    {
        Point p = Pixel(map, lon, lat);
        Assert.Equal(expected.ToArgb(), screen.GetPixel(p.X, p.Y).ToArgb());
    }

    [Fact]
    public void ReadFile_RecordsThePathAndClampsTheWindowIntoTheData()
    {
        string path = AwxFile.Write();
        C_AwxProduct3Clc layer = new C_AwxProduct3Clc { map = Map(1005), viewArea = new Panel() };
        Assert.Equal("Success", layer.ReadFile(path));
        C_AwxProduct3Clc_Property property = (C_AwxProduct3Clc_Property)layer.GetPropertyInstance();
        Assert.Equal(path, property.数据文件);
        // After reading, the window equals the data limits, in the order west, east, north, south.
        Assert.Equal(new float[] { 100, 120, 40, 20 }, new float[] { property.左边经度, property.右边经度, property.上边纬度, property.下边纬度 });
    }

    [Fact]
    public void Description_TellsWhatTheFileHolds()
    {
        string text = Open(Map(1005)).Description();
        // The expected parts follow the reader's ToString: edges and spacing to two decimals, and
        // the time as yyyy-MM-dd HH:mm.
        foreach (string part in new[] { "FY2G", "2026-12-13 06:00", "100.00～120.00", "20.00～40.00", "1.00×1.00", "21×21" })
        {
            Assert.Contains(part, text);
        }
    }

    [Fact]
    public void Draw_ShowsEachCellInItsClassColourInEveryProjection()
    {
        C_Map map = Map(1005);
        C_AwxProduct3Clc layer = Open(map);
        foreach (int projType in new[] { 1005, 1002, 1001, 1003 })
        {
            map.projType = projType;
            Bitmap screen = Draw(layer);
            // The points are block centres. 105E 35N is the north-west block (15), 115E 35N the
            // north-east block (12) and 115E 25N the south-east block (21). Class 1 at 105E 25N is
            // expected to show the background, as is 110E 45N outside the data. 100E 30N lies on
            // the west window edge and must be red.
            AssertColour(Color.FromArgb(255, 242, 0), screen, map, 105, 35);
            AssertColour(Color.FromArgb(129, 129, 129), screen, map, 115, 35);
            AssertColour(Color.FromArgb(199, 178, 154), screen, map, 115, 25);
            AssertColour(Background, screen, map, 105, 25);
            AssertColour(Background, screen, map, 110, 45);
            AssertColour(Color.Red, screen, map, 100, 30);
        }
        // 1004 is not one of the four projection codes, and the test expects neither image nor
        // border for it.
        map.projType = 1004;
        Bitmap nothing = Draw(layer);
        AssertColour(Background, nothing, map, 105, 35);
        AssertColour(Background, nothing, map, 100, 30);
    }

    [Fact]
    public void ColourProperty_ShowsInTheNextDraw()
    {
        C_Map map = Map(1001);
        C_AwxProduct3Clc layer = Open(map);
        Draw(layer);
        ((C_AwxProduct3Clc_Property)layer.GetPropertyInstance()).积雨云 = Color.Blue;
        AssertColour(Color.Blue, Draw(layer), map, 105, 35);
    }

    [Fact]
    public void WindowProperties_AreClampedAndCutTheNextDraw()
    {
        C_Map map = Map(1005);
        C_AwxProduct3Clc layer = Open(map);
        C_AwxProduct3Clc_Property property = (C_AwxProduct3Clc_Property)layer.GetPropertyInstance();
        Draw(layer);
        // Moving the west edge to 110 and the south edge to 30 leaves only the north-east quarter
        // to draw.
        property.左边经度 = 110;
        property.下边纬度 = 30;
        Bitmap screen = Draw(layer);
        AssertColour(Background, screen, map, 105, 35);
        AssertColour(Background, screen, map, 115, 25);
        AssertColour(Color.FromArgb(129, 129, 129), screen, map, 115, 35);
        // 离东边不到 1 度或超出数据范围时回到数据边界
        property.左边经度 = 119.5f;
        property.右边经度 = 125;
        Assert.Equal(100, property.左边经度);
        Assert.Equal(120, property.右边经度);
        // 不足 10 格的窗口不画，平移后也不画
        property.左边经度 = 115;
        Draw(layer);
        map.centerLon = 112;
        screen = Draw(layer);
        // The check follows a pan to 112E, so an image kept from an earlier Draw would show here.
        AssertColour(Background, screen, map, 117, 35);
        AssertColour(Background, screen, map, 117, 25);
    }

    // 点一下拿起，移动，再点一下放下
    static void Drag(C_AwxProduct3Clc layer, C_Map map, float lon, float lat, float toLon, float toLat)
    {
        Point take = Pixel(map, lon, lat), drop = Pixel(map, toLon, toLat);
        // The first down picks the edge, the move carries it, and the second down drops it.
        // Buttons and keys are passed as 0.
        layer.ProcessMouseDown(0, 0, 0, take.X, take.Y);
        layer.ProcessMouseMove(0, 0, 0, drop.X, drop.Y);
        layer.ProcessMouseDown(0, 0, 0, drop.X, drop.Y);
    }

    [Fact]
    public void DraggingTheWestEdge_MovesTheWindow()
    {
        C_Map map = Map(1001);
        C_AwxProduct3Clc layer = Open(map);
        C_AwxProduct3Clc_Property property = (C_AwxProduct3Clc_Property)layer.GetPropertyInstance();
        Drag(layer, map, 100, 30, 105, 30);
        // Compared to 0 decimals because the pixel round trip through the Lambert projection need
        // not land exactly on 105.
        Assert.Equal(105, property.左边经度, 0);
        Assert.Equal(120, property.右边经度);
    }

    [Fact]
    public void Dragging_StaysInTheDataAndNeedsAnEdge()
    {
        C_Map map = Map(1005);
        C_AwxProduct3Clc layer = Open(map);
        C_AwxProduct3Clc_Property property = (C_AwxProduct3Clc_Property)layer.GetPropertyInstance();
        Point north = Pixel(map, 110, 40), beyond = Pixel(map, 110, 48);
        layer.ProcessMouseDown(0, 0, 0, north.X, north.Y);
        layer.ProcessMouseMove(0, 0, 0, beyond.X, beyond.Y);
        // The north edge is picked at 40N and moved towards 48N, but the move is clamped to the
        // data, so it stays at 40.
        Assert.Equal(40, property.m_borderline.m_currentLatN);
        layer.ProcessMouseDown(0, 0, 0, beyond.X, beyond.Y);
        // 110E 30N is the window centre, 10 degrees from every edge, so no edge is picked and
        // nothing moves.
        Drag(layer, map, 110, 30, 110, 35);
        Assert.Equal(new float[] { 100, 120, 40, 20 }, new float[] { property.左边经度, property.右边经度, property.上边纬度, property.下边纬度 });
        Assert.Equal(new float[] { 100, 120, 40, 20 }, new float[] { property.m_borderline.m_currentLonW, property.m_borderline.m_currentLonE, property.m_borderline.m_currentLatN, property.m_borderline.m_currentLatS });
    }

    [Fact]
    public void Settings_ComeFromTheModuleIni()
    {
        // The shipped INI must sit under modual/awxProduct3Clc beside the test binaries;
        // File.ReadAllText throws if it is missing.
        string ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modual", "awxProduct3Clc", "awxProduct3Clc.ini");
        string shipped = File.ReadAllText(ini);
        try
        {
            File.WriteAllText(ini, "[范围设置]\n西边界经度=101.5\n东边界经度=118\n北边界纬度=38\n");
            C_AwxProduct3Clc_Property property = new C_AwxProduct3Clc_Property();
            // A property made without a layer takes its window from the INI. With no south key,
            // the expected south edge is 0.
            Assert.Equal(new float[] { 101.5f, 118, 38, 0 }, new float[] { property.左边经度, property.右边经度, property.上边纬度, property.下边纬度 });
        }
        finally
        {
            File.WriteAllText(ini, shipped);
        }
    }

    [Fact]
    public void Reader_RefusesOtherProductsAndReadsBothByteOrders()
    {
        AWXProduct3 product = new AWXProduct3();
        // Category 1 fails the category check, and cutting 5 bytes fails the size check.
        Assert.False(product.ReadFile(AwxFile.Write(category: 1)));
        Assert.False(product.ReadFile(AwxFile.Write(cut: 5)));
        AWXProduct3 little = new AWXProduct3(), big = new AWXProduct3();
        Assert.True(little.ReadFile(AwxFile.Write()));
        Assert.True(big.ReadFile(AwxFile.Write(bigEndian: true)));
        // Struct equality compares every field, so both byte orders must give identical
        // parameters.
        Assert.Equal(little.m_param, big.m_param);
        // -1 comes from the spacing of 100 hundredths at offset 90, negated.
        Assert.Equal(-1, little.m_param.latInv);
        for (int row = 0; row < 21; ++row)
        {
            for (int col = 0; col < 21; ++col)
            {
                Assert.Equal(AwxFile.Value(col, row), little.GetIndex(col, row));
                Assert.Equal(AwxFile.Value(col, row), big.GetIndex(col, row));
            }
        }
        // ThrowsAny also accepts ArgumentOutOfRangeException, which derives from
        // ArgumentException.
        Assert.ThrowsAny<ArgumentException>(() => little.GetIndex(21, 0));
        Assert.ThrowsAny<ArgumentException>(() => little.GetIndex(0, -1));
    }
}
