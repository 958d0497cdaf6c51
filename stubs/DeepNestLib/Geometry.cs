// Part of the DeepNestLib replacement: polygons, sheets and the raw contours read from drawings and files.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DeepNestLib
{
    public class SvgPoint
    {
        public double x;
        public double y;

        public SvgPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// A polygon (part or sheet) with its holes and, once nested, its placement.
    /// </summary>
    public class NFP
    {
        public SvgPoint[] Points = new SvgPoint[0];
        public int? source;
        public double x, y;
        public double rotation;
        public NFP sheet;
        public bool fitted => sheet != null;
        public List<NFP> children;
        public string Name;

        public void AddPoint(SvgPoint p)
        {
            var pts = Points;
            Array.Resize(ref pts, pts.Length + 1);
            pts[pts.Length - 1] = p;
            Points = pts;
        }

        public double WidthCalculated => Points.Length == 0 ? 0 : Points.Max(p => p.x) - Points.Min(p => p.x);

        public double HeightCalculated => Points.Length == 0 ? 0 : Points.Max(p => p.y) - Points.Min(p => p.y);

        internal static double Area(IList<SvgPoint> pts)
        {
            double a = 0;
            for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
            {
                a += (pts[j].x - pts[i].x) * (pts[j].y + pts[i].y);
            }
            return Math.Abs(a) / 2;
        }

        /// <summary>
        /// The outline's area less the holes'.
        /// </summary>
        internal double NetArea => Area(Points) - (children?.Sum(c => Area(c.Points)) ?? 0);
    }

    public class Sheet : NFP
    {
        public double Width;
        public double Height;
    }

    public class RectangleSheet : Sheet
    {
        public void Rebuild()
        {
            Points = new[]
            {
                new SvgPoint(0, 0), new SvgPoint(Width, 0), new SvgPoint(Width, Height), new SvgPoint(0, Height)
            };
        }
    }

    public class LineElement
    {
        public PointF Start;
        public PointF End;
    }

    public static class GeometryExtensions
    {
        public static double DistTo(this PointF a, PointF b)
        {
            double dx = a.X - b.X, dy = a.Y - b.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }

    public class LocalContour
    {
        public List<PointF> Points = new List<PointF>();
        public int Len => Points.Count;

        internal double Area => NFP.Area(Points.Select(p => new SvgPoint(p.X, p.Y)).ToList());
    }

    /// <summary>
    /// The closed contours of one part as read from a drawing or a file.
    /// </summary>
    public class RawDetail
    {
        public List<LocalContour> Outers = new List<LocalContour>();
        public string Name;

        /// <summary>
        /// The contour with the largest area becomes the polygon, every other one a hole.
        /// </summary>
        public NFP ToNfp()
        {
            if (Outers.Count == 0)
            {
                return null;
            }
            var outer = Outers.OrderByDescending(c => c.Area).First();
            var nfp = new NFP { Name = Name, Points = ToPoints(outer), children = new List<NFP>() };
            foreach (var c in Outers.Where(c => c != outer))
            {
                nfp.children.Add(new NFP { Points = ToPoints(c) });
            }
            return nfp;
        }

        public RectangleF BoundingBox()
        {
            var pts = Outers.SelectMany(c => c.Points).ToList();
            if (pts.Count == 0)
            {
                return RectangleF.Empty;
            }
            float x0 = pts.Min(p => p.X), y0 = pts.Min(p => p.Y);
            return new RectangleF(x0, y0, pts.Max(p => p.X) - x0, pts.Max(p => p.Y) - y0);
        }

        private static SvgPoint[] ToPoints(LocalContour c) => c.Points.Select(p => new SvgPoint(p.X, p.Y)).ToArray();
    }
}
