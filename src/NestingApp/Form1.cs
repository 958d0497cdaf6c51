/*
 * Runs the nest step by step on a timer and redraws the sheets and placed parts after each step,
 * scaled to fit the panel. context.StartNest runs at most once per form, so later starts only
 * resume the timer. Each button stores its code in ReturnValue1, stops the timer and closes the
 * form. Painting turns each polygon and its holes into screen points, fits their common bounding
 * box into the panel and fills sheets before parts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DeepNestLib;

namespace NestingApp
{
    /// <summary>
    /// The nesting window: runs the nest on a timer and draws the sheets and the placed parts.
    /// ReturnValue1: 1 = apply, 2 = clear layer, 3 = erase drawn, 0 = close.
    /// </summary>
    public partial class Form1 : Form
    {
        public NestingContext context;
        public int ReturnValue1;
        private bool restart;
        private bool started;

        public Form1(ref NestingContext2 context, bool restart) : this(context)
        {
            this.restart = restart;
        }

        public Form1(NestingContext context)
        {
            InitializeComponent();
            this.context = context;
            UpdateStatus();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
                return;
            // Reset on every showing so that closing with the window's own button, which bypasses
            // Finish, reports 0.
            ReturnValue1 = 0;
            if (restart)
            {
                // Cleared first, so only the first showing after construction starts the nest by
                // itself.
                restart = false;
                StartNest();
            }
            UpdateStatus();
            panelDraw.Invalidate();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Every close path stops the timer, the title-bar button included.
            StopNest();
            base.OnFormClosing(e);
        }

        private void StartNest()
        {
            if (!started)
            {
                context.StartNest();
                started = true;
            }
            timerNest.Start();
            buttonStart.Text = "Stop";
        }

        private void StopNest()
        {
            timerNest.Stop();
            buttonStart.Text = "Start";
        }

        private void UpdateStatus()
        {
            // Utilization is a fraction, so 0.734 shows as 73.4%; the total counts every polygon,
            // placed or not.
            labelStatus.Text = string.Format("Iterations: {0}    Utilization: {1:0.0}%    Placed {2} of {3} parts",
                context.Iterations, context.MaterialUtilization * 100, context.PlacedPartsCount, context.Polygons.Count);
        }

        private void timerNest_Tick(object sender, EventArgs e)
        {
            // One iteration per 100 ms tick, run on the UI thread.
            context.NestIterate();
            UpdateStatus();
            panelDraw.Invalidate();
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            if (timerNest.Enabled)
                StopNest();
            else
                StartNest();
        }

        private void Finish(int value)
        {
            ReturnValue1 = value;
            StopNest();
            Close();
        }

        private void buttonApply_Click(object sender, EventArgs e) => Finish(1);

        private void buttonClearLayer_Click(object sender, EventArgs e) => Finish(2);

        private void buttonEraseDrawn_Click(object sender, EventArgs e) => Finish(3);

        private void buttonClose_Click(object sender, EventArgs e) => Finish(0);

        // The outline and the holes of p in drawing coordinates: rotated about (0,0) when rotate,
        // then moved by (p.x, p.y).
        private static List<PointF[]> Contours(NFP p, bool rotate)
        {
            var list = new List<PointF[]>();
            // Degrees to radians; with rotate false, cos is 1 and sin 0, so points are only moved.
            // Example: rotation 90 maps local (1, 0) to (p.x, p.y + 1).
            double a = rotate ? p.rotation * Math.PI / 180 : 0, cos = Math.Cos(a), sin = Math.Sin(a);
            // The outline, then its holes; null children count as none, and every contour uses the
            // parent's rotation and offset.
            foreach (var poly in new[] { p }.Concat(p.children ?? new List<NFP>()))
            {
                if (poly?.Points != null && poly.Points.Length >= 3)
                    list.Add(poly.Points.Select(q => new PointF((float)(q.x * cos - q.y * sin + p.x),
                        (float)(q.x * sin + q.y * cos + p.y))).ToArray());
            }
            return list;
        }

        private void panelDraw_Paint(object sender, PaintEventArgs e)
        {
            var sheets = context.Sheets.Select(s => Contours(s, false)).ToList();
            var parts = context.Polygons.Where(p => p.fitted).Select(p => Contours(p, true)).ToList();
            var all = sheets.Concat(parts).SelectMany(s => s).SelectMany(c => c).ToList();
            if (all.Count == 0)
                return;
            float minX = all.Min(q => q.X), minY = all.Min(q => q.Y);
            float w = Math.Max(all.Max(q => q.X) - minX, 1e-6f), h = Math.Max(all.Max(q => q.Y) - minY, 1e-6f);
            const float m = 10;
            // One scale for both axes keeps shapes undistorted, with a 10-pixel margin. Example:
            // panel 420x320 and extent 1000x500 give min(400/1000, 300/500) = 0.4.
            float sc = Math.Min((panelDraw.Width - 2 * m) / w, (panelDraw.Height - 2 * m) / h);
            if (sc <= 0)
                return;
            // Centers the drawing and flips y so larger y goes up: in the example left = 10,
            // bottom = 260, so (minX, minY) lands at (10, 260) and (minX+1000, minY+500) at (410,
            // 60).
            float left = (panelDraw.Width - w * sc) / 2, bottom = (panelDraw.Height + h * sc) / 2;
            Func<PointF, PointF> tf = q => new PointF(left + (q.X - minX) * sc, bottom - (q.Y - minY) * sc);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Fill(e.Graphics, sheets, MyPlugin.Config2.color, tf);
            Fill(e.Graphics, parts, MyPlugin.Config2.colorD, tf);
        }

        /// <summary>
        /// Each shape becomes one path with alternate fill, so a hole inside the outline stays
        /// unfilled; shapes with no contours are skipped.
        /// </summary>
        private static void Fill(Graphics g, List<List<PointF[]>> shapes, Color color, Func<PointF, PointF> tf)
        {
            using (var brush = new SolidBrush(color))
            {
                foreach (var shape in shapes.Where(s => s.Count > 0))
                {
                    using (var path = new GraphicsPath(FillMode.Alternate))
                    {
                        foreach (var c in shape)
                            path.AddPolygon(c.Select(tf).ToArray());
                        g.FillPath(brush, path);
                        g.DrawPath(Pens.Black, path);
                    }
                }
            }
        }
    }

    internal class DrawPanel : Panel
    {
        public DrawPanel()
        {
            // Double buffering stops flicker from the repaint after each tick, and ResizeRedraw
            // repaints on resize because the scale depends on panel size.
            DoubleBuffered = true;
            ResizeRedraw = true;
        }
    }
}
