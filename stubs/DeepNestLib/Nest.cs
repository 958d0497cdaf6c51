// Part of the DeepNestLib replacement: nesting settings, the nesting context and its placement passes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeepNestLib
{
    public enum PlacementTypeEnum
    {
        GRAVITY,
        BOX,
        SQUARE
    }

    public class SvgNestConfig
    {
        public PlacementTypeEnum placementType = PlacementTypeEnum.BOX;
        public double scale = 25;
        public double clipperScale = 10000000;
        public bool exploreConcave;
        public int mutationRate = 10;
        public int populationSize = 10;
        public double spacing;
        public double sheetSpacing;
        public int rotations = 4;
        public double curveTolerance = 0.3;
        public bool useHoles;
        public double timeRatio = 0.5;
        public bool mergeLines = true;
        public bool simplify;
        public bool clipByHull;
        public bool clipByRects = true;
        public double numapprox = 10;
        public double approxlen = 5;
        public int approxmaxseg = 100;
    }

    public class SvgNest
    {
        public static SvgNestConfig Config = new SvgNestConfig();
    }

    public static class Background
    {
        public static bool UseExternalDll;

        /// <summary>
        /// A deep copy of the outline, the holes, source and Name, without the placement.
        /// </summary>
        public static NFP clone(NFP p)
        {
            return new NFP
            {
                Points = p.Points.Select(q => new SvgPoint(q.x, q.y)).ToArray(),
                children = p.children?.Select(clone).ToList(),
                source = p.source,
                Name = p.Name
            };
        }
    }

    public class NestingContext
    {
        public List<NFP> Polygons = new List<NFP>();
        public List<NFP> Sheets = new List<NFP>();
        public SvgNest Nest = new SvgNest();

        public int Iterations { get; private set; }

        public int PlacedPartsCount => Polygons.Count(p => p.fitted);

        /// <summary>
        /// The area of the placed parts over the area of the sheets holding at least one of them.
        /// </summary>
        public double MaterialUtilization
        {
            get
            {
                var placed = Polygons.Where(p => p.fitted).ToList();
                double sheets = placed.Select(p => p.sheet).Distinct().Sum(s => s.NetArea);
                return sheets > 0 ? Math.Min(1, placed.Sum(p => p.NetArea) / sheets) : 0;
            }
        }

        private Layout best;
        private int[] bestOrder;
        private readonly Random random = new Random();

        public int GetNextSheetSource() => Sheets.Count == 0 ? 0 : Sheets.Max(s => s.source ?? -1) + 1;

        /// <summary>
        /// Lays the sheets left to right from x=0 at y=0 for the window; placed parts move with their sheet.
        /// </summary>
        public void ReorderSheets()
        {
            var shown = Sheets.Where(s => s.Points.Length > 0).ToList();
            double gap = shown.Count == 0 ? 0 : Math.Max(1, shown.Max(s => Math.Max(s.WidthCalculated, s.HeightCalculated)) / 20);
            double left = 0;
            foreach (var s in shown)
            {
                double nx = left - s.Points.Min(p => p.x), ny = -s.Points.Min(p => p.y);
                foreach (var p in Polygons.Where(p => p.sheet == s))
                {
                    p.x += nx - s.x;
                    p.y += ny - s.y;
                }
                s.x = nx;
                s.y = ny;
                left += s.WidthCalculated + gap;
            }
        }

        public void StartNest()
        {
            foreach (var p in Polygons)
            {
                p.sheet = null;
            }
            best = null;
            bestOrder = null;
            Iterations = 0;
        }

        /// <summary>
        /// One placement pass: largest part first at first, then a randomly mutated order of the best one,
        /// kept when it places more parts or as many on a smaller extent.
        /// </summary>
        public void NestIterate()
        {
            // Unlike DeepNest's NestIterate, which evolves a population of candidate orders and
            // places parts with no-fit polygons, this stub keeps a single best order, mutates it
            // by random swaps, and places parts by a grid search for box corners. Of the config it
            // reads only rotations, sheetSpacing, mutationRate and spacing; placementType,
            // populationSize, exploreConcave, useHoles, curveTolerance, clipperScale, scale,
            // timeRatio, mergeLines, clipByHull and clipByRects have no effect here.
            var cfg = SvgNest.Config;
            int n = Polygons.Count, turns = Math.Max(1, cfg.rotations);
            var shapes = Polygons.Select(p => p.Points.Length < 3 ? null
                : Enumerable.Range(0, turns).Select(k => new Poly(p.Points, k * 360.0 / turns)).ToArray()).ToArray();
            var sheets = Sheets.Select(s => new SheetShape(s, cfg.sheetSpacing)).ToArray();
            int[] order;
            if (best == null || bestOrder.Length != n)
            {
                best = null;
                order = Enumerable.Range(0, n).OrderByDescending(i => NFP.Area(Polygons[i].Points)).ToArray();
            }
            else
            {
                order = (int[])bestOrder.Clone();
                for (int k = Math.Max(1, n * cfg.mutationRate / 100); k > 0 && n > 1; k--)
                {
                    int a = random.Next(n), b = random.Next(n);
                    (order[a], order[b]) = (order[b], order[a]);
                }
            }
            var layout = Place(order, shapes, sheets, Math.Max(cfg.spacing, 1e-3));
            if (best == null || layout.Count > best.Count || layout.Count == best.Count && layout.Extent < best.Extent - 1e-9)
            {
                best = layout;
                bestOrder = order;
                for (int i = 0; i < n; i++)
                {
                    var p = Polygons[i];
                    int s = layout.Sheet[i];
                    p.sheet = s < 0 ? null : Sheets[s];
                    if (s >= 0)
                    {
                        p.rotation = layout.Turn[i] * 360.0 / turns;
                        p.x = p.sheet.x + layout.Dx[i];
                        p.y = p.sheet.y + layout.Dy[i];
                    }
                }
            }
            Iterations++;
        }

        private class Layout
        {
            public int[] Sheet, Turn;
            public double[] Dx, Dy;
            public int Count;
            public double Extent;
        }

        private const double Eps = 1e-7;

        /// <summary>
        /// Puts each part in turn at the lowest, then leftmost, free place of the first sheet that takes it,
        /// trying every rotation.
        /// </summary>
        private static Layout Place(int[] order, Poly[][] shapes, SheetShape[] sheets, double spacing)
        {
            int n = shapes.Length;
            var l = new Layout { Sheet = Enumerable.Repeat(-1, n).ToArray(), Turn = new int[n], Dx = new double[n], Dy = new double[n] };
            var placed = sheets.Select(s => new List<Poly>()).ToArray();
            foreach (int i in order)
            {
                for (int s = 0; s < sheets.Length && shapes[i] != null && l.Sheet[i] < 0; s++)
                {
                    double x = 0, y = 0;
                    int turn = -1;
                    for (int r = 0; r < shapes[i].Length; r++)
                    {
                        if (Find(shapes[i][r], sheets[s], placed[s], spacing, turn >= 0, ref x, ref y))
                        {
                            turn = r;
                        }
                    }
                    if (turn >= 0)
                    {
                        var q = shapes[i][turn];
                        l.Sheet[i] = s;
                        l.Turn[i] = turn;
                        l.Dx[i] = x - q.MinX;
                        l.Dy[i] = y - q.MinY;
                        placed[s].Add(q.Move(l.Dx[i], l.Dy[i]));
                        l.Count++;
                    }
                }
            }
            foreach (var list in placed.Where(p => p.Count > 0))
            {
                l.Extent += (list.Max(p => p.MaxX) - list.Min(p => p.MinX)) * (list.Max(p => p.MaxY) - list.Min(p => p.MinY));
            }
            return l;
        }

        /// <summary>
        /// Looks for the lowest, then leftmost, place of q's box corner (x, y) on the sheet; with a place
        /// already known, only a better one counts.
        /// </summary>
        private static bool Find(Poly q, SheetShape sh, List<Poly> placed, double spacing, bool known, ref double bx, ref double by)
        {
            var o = sh.Outline;
            if (o == null)
            {
                return false;
            }
            double w = q.MaxX - q.MinX, h = q.MaxY - q.MinY;
            double step = Math.Max(1e-3, Math.Max(Math.Min(w, h) / 4, Math.Max(o.MaxX - o.MinX, o.MaxY - o.MinY) / 100));
            var xs = Candidates(o.MinX + sh.Spacing, o.MaxX - sh.Spacing - w, step, placed.Select(p => p.MaxX + spacing));
            var ys = Candidates(o.MinY + sh.Spacing, o.MaxY - sh.Spacing - h, step, placed.Select(p => p.MaxY + spacing));
            foreach (double y in ys)
            {
                if (known && y > by + Eps)
                {
                    break;
                }
                double dy = y - q.MinY;
                var row = placed.Where(p => p.MinY < y + h + spacing && p.MaxY > y - spacing).ToList();
                for (int k = 0; k < xs.Count; k++)
                {
                    double x = xs[k], dx = x - q.MinX;
                    if (known && y > by - Eps && x > bx - Eps)
                    {
                        break;
                    }
                    var hit = row.FirstOrDefault(p => !Clear(q, dx, dy, p, spacing));
                    if (hit == null && sh.Holds(q, dx, dy))
                    {
                        bx = x;
                        by = y;
                        return true;
                    }
                    // Boxes level with each other stay too close until q is past the hit one.
                    if (hit != null && q.Box && hit.Box && hit.MinY < y + h && hit.MaxY > y)
                    {
                        while (k + 1 < xs.Count && xs[k + 1] < hit.MaxX + spacing - Eps)
                        {
                            k++;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A grid over [lo, hi] and the given edges within it, ascending.
        /// </summary>
        private static List<double> Candidates(double lo, double hi, double step, IEnumerable<double> edges)
        {
            var list = new List<double>();
            if (hi < lo - Eps)
            {
                return list;
            }
            hi = Math.Max(hi, lo);
            for (double v = lo; v < hi; v += step)
            {
                list.Add(v);
            }
            list.Add(hi);
            list.AddRange(edges.Where(v => v > lo && v < hi));
            list.Sort();
            return list;
        }

        /// <summary>
        /// Whether q moved by (dx, dy) and r are disjoint and at least d apart.
        /// </summary>
        internal static bool Clear(Poly q, double dx, double dy, Poly r, double d)
        {
            double gx = Math.Max(r.MinX - q.MaxX - dx, q.MinX + dx - r.MaxX);
            double gy = Math.Max(r.MinY - q.MaxY - dy, q.MinY + dy - r.MaxY);
            if (gx >= d - Eps || gy >= d - Eps)
            {
                return true;
            }
            if (q.Box && r.Box)
            {
                return gx > 0 && gy > 0 && gx * gx + gy * gy >= (d - Eps) * (d - Eps);
            }
            for (int i = 0; i < q.X.Length; i++)
            {
                if (r.Inside(q.X[i] + dx, q.Y[i] + dy))
                {
                    return false;
                }
            }
            for (int i = 0; i < r.X.Length; i++)
            {
                if (q.Inside(r.X[i] - dx, r.Y[i] - dy))
                {
                    return false;
                }
            }
            return Apart(q, dx, dy, r, d);
        }

        /// <summary>
        /// Whether no edge of q moved by (dx, dy) crosses or comes closer than d to an edge of r.
        /// </summary>
        internal static bool Apart(Poly q, double dx, double dy, Poly r, double d)
        {
            int n = q.X.Length, m = r.X.Length;
            for (int i = 0, i0 = n - 1; i < n; i0 = i++)
            {
                double ax = q.X[i0] + dx, ay = q.Y[i0] + dy, bx = q.X[i] + dx, by = q.Y[i] + dy;
                double lx = Math.Min(ax, bx) - d, hx = Math.Max(ax, bx) + d, ly = Math.Min(ay, by) - d, hy = Math.Max(ay, by) + d;
                if (lx > r.MaxX || hx < r.MinX || ly > r.MaxY || hy < r.MinY)
                {
                    continue;
                }
                for (int j = 0, j0 = m - 1; j < m; j0 = j++)
                {
                    double cx = r.X[j0], cy = r.Y[j0], ex = r.X[j], ey = r.Y[j];
                    if (Math.Max(cx, ex) < lx || Math.Min(cx, ex) > hx || Math.Max(cy, ey) < ly || Math.Min(cy, ey) > hy)
                    {
                        continue;
                    }
                    if (Side(ax, ay, bx, by, cx, cy) * Side(ax, ay, bx, by, ex, ey) < 0
                        && Side(cx, cy, ex, ey, ax, ay) * Side(cx, cy, ex, ey, bx, by) < 0)
                    {
                        return false;
                    }
                    double dist = Math.Min(Math.Min(Dist(ax, ay, cx, cy, ex, ey), Dist(bx, by, cx, cy, ex, ey)),
                        Math.Min(Dist(cx, cy, ax, ay, bx, by), Dist(ex, ey, ax, ay, bx, by)));
                    if (dist < d - Eps)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static double Side(double ax, double ay, double bx, double by, double px, double py)
        {
            return (bx - ax) * (py - ay) - (by - ay) * (px - ax);
        }

        private static double Dist(double px, double py, double ax, double ay, double bx, double by)
        {
            double vx = bx - ax, vy = by - ay, len = vx * vx + vy * vy;
            double t = len > 0 ? Math.Max(0, Math.Min(1, ((px - ax) * vx + (py - ay) * vy) / len)) : 0;
            double ex = ax + t * vx - px, ey = ay + t * vy - py;
            return Math.Sqrt(ex * ex + ey * ey);
        }
    }

    /// <summary>
    /// A polygon as coordinate arrays with its bounding box.
    /// </summary>
    internal class Poly
    {
        public double[] X, Y;
        public double MinX, MinY, MaxX, MaxY;

        /// <summary>
        /// An axis-aligned rectangle, for which the bounding box is exact.
        /// </summary>
        public bool Box;

        /// <summary>
        /// The points rotated counter-clockwise about (0,0) by angle degrees.
        /// </summary>
        public Poly(IList<SvgPoint> pts, double angle)
        {
            double a = angle * Math.PI / 180, c = Math.Round(Math.Cos(a), 14), s = Math.Round(Math.Sin(a), 14);
            X = pts.Select(p => p.x * c - p.y * s).ToArray();
            Y = pts.Select(p => p.x * s + p.y * c).ToArray();
            Bounds();
        }

        private Poly(double[] x, double[] y)
        {
            X = x;
            Y = y;
            Bounds();
        }

        public Poly Move(double dx, double dy) => new Poly(X.Select(v => v + dx).ToArray(), Y.Select(v => v + dy).ToArray());

        private void Bounds()
        {
            MinX = X.Min();
            MaxX = X.Max();
            MinY = Y.Min();
            MaxY = Y.Max();
            double area = 0, box = (MaxX - MinX) * (MaxY - MinY);
            for (int i = 0, j = X.Length - 1; i < X.Length; j = i++)
            {
                area += (X[j] - X[i]) * (Y[j] + Y[i]);
            }
            Box = box > 0 && Math.Abs(Math.Abs(area) / 2 - box) <= box * 1e-9;
        }

        public bool Inside(double x, double y)
        {
            if (x < MinX || x > MaxX || y < MinY || y > MaxY)
            {
                return false;
            }
            bool inside = false;
            for (int i = 0, j = X.Length - 1; i < X.Length; j = i++)
            {
                if ((Y[i] > y) != (Y[j] > y) && x < (X[j] - X[i]) * (y - Y[i]) / (Y[j] - Y[i]) + X[i])
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }

    /// <summary>
    /// A sheet's outline and holes, and how far in from them parts must stay.
    /// </summary>
    internal class SheetShape
    {
        public Poly Outline;
        public List<Poly> Holes;
        public double Spacing;
        private readonly bool box;

        public SheetShape(NFP sheet, double spacing)
        {
            Outline = sheet.Points.Length >= 3 ? new Poly(sheet.Points, 0) : null;
            Holes = (sheet.children ?? new List<NFP>()).Where(c => c.Points.Length >= 3).Select(c => new Poly(c.Points, 0)).ToList();
            box = Outline != null && Outline.Box && Holes.Count == 0;
            // Exact tests need a little room to tell inside from outside.
            Spacing = box ? Math.Max(spacing, 0) : Math.Max(spacing, 1e-3);
        }

        /// <summary>
        /// Whether q moved by (dx, dy), its box already within the outline's box, lies inside the outline
        /// and clear of the holes.
        /// </summary>
        public bool Holds(Poly q, double dx, double dy)
        {
            if (box)
            {
                return true;
            }
            return Outline != null && Outline.Inside(q.X[0] + dx, q.Y[0] + dy)
                && Holes.All(h => NestingContext.Clear(q, dx, dy, h, Spacing))
                && NestingContext.Apart(q, dx, dy, Outline, Spacing);
        }
    }
}
