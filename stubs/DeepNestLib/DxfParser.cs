// Part of the DeepNestLib replacement: reading ASCII DXF files and joining segments into contours.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DeepNestLib
{
    public static class DxfParser
    {
        /// <summary>
        /// Segment ends closer than this are joined.
        /// </summary>
        public static double ClosingThreshold = 1;

        /// <summary>
        /// Segments not longer than this are dropped before joining.
        /// </summary>
        public static double RemoveThreshold = 0.1;

        /// <summary>
        /// Joins the segments end to end, either way round, into chains; each chain is one contour.
        /// </summary>
        public static LocalContour[] ConnectElements(LineElement[] elements)
        {
            var used = new bool[elements.Length];
            var result = new List<LocalContour>();
            for (int i = 0; i < elements.Length; i++)
            {
                if (used[i])
                {
                    continue;
                }
                used[i] = true;
                var c = new LocalContour();
                c.Points.Add(elements[i].Start);
                c.Points.Add(elements[i].End);
                while (true)
                {
                    var last = c.Points[c.Points.Count - 1];
                    int best = -1;
                    bool reversed = false;
                    double bestD = double.MaxValue;
                    for (int j = 0; j < elements.Length; j++)
                    {
                        if (used[j])
                        {
                            continue;
                        }
                        double ds = last.DistTo(elements[j].Start), de = last.DistTo(elements[j].End);
                        if (ds < bestD)
                        {
                            best = j;
                            bestD = ds;
                            reversed = false;
                        }
                        if (de < bestD)
                        {
                            best = j;
                            bestD = de;
                            reversed = true;
                        }
                    }
                    if (best < 0 || bestD > ClosingThreshold)
                    {
                        break;
                    }
                    used[best] = true;
                    c.Points.Add(reversed ? elements[best].Start : elements[best].End);
                }
                if (c.Points.Count > 2 && c.Points[c.Points.Count - 1].DistTo(c.Points[0]) <= ClosingThreshold)
                {
                    c.Points.RemoveAt(c.Points.Count - 1);
                }
                result.Add(c);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Reads LINE, ARC, CIRCLE and LWPOLYLINE entities of the ENTITIES section into one detail.
        /// </summary>
        public static RawDetail LoadDxf(string path)
        {
            var lines = File.ReadAllLines(path);
            var segs = new List<LineElement>();
            var group = new List<KeyValuePair<int, string>>();
            string type = null, lastZero = null;
            bool inEntities = false;
            for (int i = 0; i + 1 < lines.Length && lastZero != "EOF"; i += 2)
            {
                int code = int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture);
                string value = lines[i + 1].Trim();
                if (code == 0)
                {
                    if (type != null)
                    {
                        AddEntity(type, group, segs);
                    }
                    type = inEntities && value != "ENDSEC" ? value : null;
                    inEntities &= value != "ENDSEC";
                    lastZero = value;
                    group.Clear();
                }
                else if (code == 2 && lastZero == "SECTION")
                {
                    inEntities = value == "ENTITIES";
                    lastZero = null;
                }
                else if (type != null)
                {
                    group.Add(new KeyValuePair<int, string>(code, value));
                }
            }
            var kept = segs.Where(s => s.Start.DistTo(s.End) > RemoveThreshold).ToArray();
            var detail = new RawDetail { Name = Path.GetFileName(path) };
            detail.Outers.AddRange(ConnectElements(kept));
            return detail;
        }

        private static double Num(string s) => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        private static void AddEntity(string type, List<KeyValuePair<int, string>> g, List<LineElement> segs)
        {
            double Get(int code) => g.Where(p => p.Key == code).Select(p => Num(p.Value)).FirstOrDefault();
            // An extrusion of (0,0,-1) mirrors the entity's own coordinates in x.
            double mx = g.Any(p => p.Key == 230 && Num(p.Value) < 0) ? -1 : 1;
            switch (type)
            {
                case "LINE":
                    Add(segs, Get(10), Get(20), Get(11), Get(21), 1);
                    break;
                case "CIRCLE":
                    Arc(segs, Get(10), Get(20), Get(40), 0, 360, mx);
                    break;
                case "ARC":
                    double a0 = Get(50), a1 = Get(51);
                    Arc(segs, Get(10), Get(20), Get(40), a0, a1 > a0 ? a1 - a0 : a1 - a0 + 360, mx);
                    break;
                case "LWPOLYLINE":
                    var xs = new List<double>();
                    var ys = new List<double>();
                    var bulges = new List<double>();
                    int flags = 0;
                    foreach (var p in g)
                    {
                        if (p.Key == 10)
                        {
                            xs.Add(Num(p.Value));
                            ys.Add(0);
                            bulges.Add(0);
                        }
                        else if (p.Key == 20 && xs.Count > 0)
                        {
                            ys[ys.Count - 1] = Num(p.Value);
                        }
                        else if (p.Key == 42 && xs.Count > 0)
                        {
                            bulges[bulges.Count - 1] = Num(p.Value);
                        }
                        else if (p.Key == 70)
                        {
                            flags = int.Parse(p.Value, CultureInfo.InvariantCulture);
                        }
                    }
                    int n = xs.Count, count = (flags & 1) != 0 ? n : n - 1;
                    for (int i = 0; i < count; i++)
                    {
                        int j = (i + 1) % n;
                        if (bulges[i] == 0)
                        {
                            Add(segs, xs[i], ys[i], xs[j], ys[j], mx);
                        }
                        else
                        {
                            Bulge(segs, xs[i], ys[i], xs[j], ys[j], bulges[i], mx);
                        }
                    }
                    break;
            }
        }

        private static void Add(List<LineElement> segs, double x1, double y1, double x2, double y2, double mx)
        {
            segs.Add(new LineElement
            {
                Start = new PointF((float)(x1 * mx), (float)y1),
                End = new PointF((float)(x2 * mx), (float)y2)
            });
        }

        /// <summary>
        /// Flattens an arc (start angle and signed sweep in degrees) in steps of at most numapprox degrees.
        /// </summary>
        private static void Arc(List<LineElement> segs, double cx, double cy, double r, double start, double sweep, double mx)
        {
            double step = SvgNest.Config.numapprox > 0 ? SvgNest.Config.numapprox : 10;
            int n = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / step - 1e-9));
            double px = 0, py = 0;
            for (int k = 0; k <= n; k++)
            {
                double a = (start + sweep * k / n) * Math.PI / 180, x = cx + r * Math.Cos(a), y = cy + r * Math.Sin(a);
                if (k > 0)
                {
                    Add(segs, px, py, x, y, mx);
                }
                px = x;
                py = y;
            }
        }

        /// <summary>
        /// A polyline segment with a bulge: the arc from p1 to p2 whose included angle is 4 atan(bulge),
        /// counter-clockwise when positive.
        /// </summary>
        private static void Bulge(List<LineElement> segs, double x1, double y1, double x2, double y2, double bulge, double mx)
        {
            double dx = x2 - x1, dy = y2 - y1, chord = Math.Sqrt(dx * dx + dy * dy);
            if (chord == 0)
            {
                return;
            }
            double angle = 4 * Math.Atan(bulge), h = chord / 2 / Math.Tan(angle / 2);
            double cx = (x1 + x2) / 2 - dy / chord * h, cy = (y1 + y2) / 2 + dx / chord * h;
            double r = Math.Sqrt((x1 - cx) * (x1 - cx) + (y1 - cy) * (y1 - cy));
            Arc(segs, cx, cy, r, Math.Atan2(y1 - cy, x1 - cx) * 180 / Math.PI, angle * 180 / Math.PI, mx);
        }
    }
}
