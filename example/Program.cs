// 示例宿主：做宿主程序的那部分工作，不多做。用法：Example.exe AWX文件 [1005|1002|1001|1003]
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using basic;
using basic.OPENGL.Entities;
using renvofen.micaps3;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        Panel view = new Panel { Dock = DockStyle.Fill, BackColor = Color.LightSteelBlue };
        // Projection code comes from the second argument, 1005 when absent; int.Parse throws on a
        // non-numeric one.
        C_Map map = new C_Map { projType = args.Length > 1 ? int.Parse(args[1]) : 1005 };
        C_AwxProduct3Clc layer = new C_AwxProduct3Clc { map = map, viewArea = view };
        // args[0] is read only when present; exit code 1 means no file or a read that did not
        // return "Success".
        if (args.Length < 1 || layer.ReadFile(args[0]) != "Success")
        {
            return 1;
        }
        ArrayList layers = new ArrayList();
        layer.AddLayer(layers);

        PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Right, Width = 260, SelectedObject = layer.GetPropertyInstance() };
        grid.PropertyValueChanged += delegate { view.Invalidate(); };
        view.Paint += delegate(object sender, PaintEventArgs e)
        {
            // GL y grows upward, so the renderer needs the client height to flip it to screen
            // rows.
            GLGraphics pDC = new GLGraphics(e.Graphics, view.ClientSize.Height);
            foreach (LayerZOrder item in layers)
            {
                ((C_ChartBase)item.obj).Draw(pDC);
            }
        };
        view.MouseMove += delegate(object sender, MouseEventArgs e) { layer.ProcessMouseMove(0, (int)e.Button, (int)Control.ModifierKeys, e.X, e.Y); };
        view.MouseDown += delegate(object sender, MouseEventArgs e)
        {
            layer.ProcessMouseDown(0, (int)e.Button, (int)Control.ModifierKeys, e.X, e.Y);
            grid.Refresh();
        };

        // The extra 260 pixels hold the property grid docked to the right of a view sized like the
        // map.
        Form form = new Form { Text = layer.Description(), ClientSize = new Size(map.viewWidth + 260, map.viewHeight), FormBorderStyle = FormBorderStyle.FixedSingle };
        form.Controls.Add(view);
        form.Controls.Add(grid);
        Application.Run(form);
        return 0;
    }
}
