// Part of the CAD stand-in: the drawing entities and their geometry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gssoft.Gscad.Geometry;

namespace Gssoft.Gscad.DatabaseServices
{
    public enum SegmentType { Line, Arc, Coincident, Point, Empty }

    public enum Poly2dType { SimplePoly, FitCurvePoly, QuadSplinePoly, CubicSplinePoly }

    public abstract class Entity : DBObject
    {
        public ObjectId LayerId { get; set; }
        internal string LayerName => (LayerId.Target as LayerTableRecord)?.Name ?? "";

        // Exact for rigid motions in the XY plane.
        public abstract void TransformBy(Matrix3d transform);

        // The geometry as LIST prints it.
        internal abstract string Describe();
        internal static string N(double v) => (Math.Round(v, 4) + 0.0).ToString(CultureInfo.InvariantCulture);
        internal static string P(Point3d p) => N(p.X) + "," + N(p.Y) + (Math.Round(p.Z, 4) == 0 ? "" : "," + N(p.Z));
        internal static string Points(IEnumerable<Point3d> points) => string.Join("; ", points.Select(P));
        internal static string Shut(bool closed) => closed ? "closed" : "open";
        internal static double Norm(double angle) => (angle % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
        internal static double Deg(double radians) => Norm(radians) * 180 / Math.PI;
        internal static Point3d OnCircle(Point3d c, double r, double t) => new Point3d(c.X + r * Math.Cos(t), c.Y + r * Math.Sin(t), c.Z);

        internal static double Turn(Matrix3d m)
        {
            var x = new Vector3d(1, 0, 0).TransformBy(m);
            return Math.Atan2(x.Y, x.X);
        }
    }

    public abstract class Curve : Entity
    {
        public virtual double StartParam => 0;
        public abstract double EndParam { get; }
        public Point3d StartPoint => At(StartParam);
        public Point3d EndPoint => At(EndParam);
        internal abstract Point3d At(double t);
        public Point3d GetPointAtParameter(double value) => At(Check(value));

        // Summed over short chords.
        public double GetDistanceAtParameter(double value)
        {
            double span = Check(value) - StartParam, length = 0;
            int n = Math.Min(8192, Math.Max(16, (int)Math.Ceiling(span * 256)));
            var p = At(StartParam);
            for (int i = 1; i <= n; i++)
            {
                var q = At(StartParam + span * i / n);
                length += p.DistanceTo(q);
                p = q;
            }
            return length;
        }

        double Check(double t)
        {
            if (t < StartParam - 1e-9 || t > EndParam + 1e-9)
                throw new ArgumentOutOfRangeException(nameof(t), t, "eInvalidInput");
            return Math.Max(StartParam, Math.Min(EndParam, t));
        }

        internal static Point3d Lerp(Point3d a, Point3d b, double u) =>
            new Point3d(a.X + (b.X - a.X) * u, a.Y + (b.Y - a.Y) * u, a.Z + (b.Z - a.Z) * u);

        // Catmull-Rom, one parameter unit per span; open ends reflect their neighbours.
        internal static Point3d Fit(IList<Point3d> p, bool closed, double t)
        {
            int n = p.Count, spans = closed ? n : n - 1;
            if (spans < 1)
                return p[0];
            int i = Math.Min((int)Math.Floor(t), spans - 1);
            double u = t - i;
            Point3d Pt(int k) => closed ? p[(k % n + n) % n]
                : k < 0 ? Lerp(p[1], p[0], 2) : k >= n ? Lerp(p[n - 2], p[n - 1], 2) : p[k];
            Point3d a = Pt(i - 1), b = Pt(i), c = Pt(i + 1), d = Pt(i + 2);
            double C(double w, double x, double y, double z) =>
                0.5 * (2 * x + (y - w) * u + (2 * w - 5 * x + 4 * y - z) * u * u + (3 * x - w - 3 * y + z) * u * u * u);
            return new Point3d(C(a.X, b.X, c.X, d.X), C(a.Y, b.Y, c.Y, d.Y), C(a.Z, b.Z, c.Z, d.Z));
        }
    }

    // The parameter is the distance from the start point.
    public sealed class Line : Curve
    {
        public new Point3d StartPoint { get; set; }
        public new Point3d EndPoint { get; set; }
        public override double EndParam => StartPoint.DistanceTo(EndPoint);
        internal override string DxfName => "LINE";
        internal override Point3d At(double t) => EndParam == 0 ? StartPoint : Lerp(StartPoint, EndPoint, t / EndParam);
        internal override string Describe() => "from " + P(StartPoint) + " to " + P(EndPoint);

        public override void TransformBy(Matrix3d transform)
        {
            StartPoint = StartPoint.TransformBy(transform);
            EndPoint = EndPoint.TransformBy(transform);
        }
    }

    // Parameters are angles in radians, counter-clockwise from StartAngle.
    public sealed class Arc : Curve
    {
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public override double StartParam => StartAngle;
        public override double EndParam => StartAngle + (Norm(EndAngle - StartAngle) > 0 ? Norm(EndAngle - StartAngle) : 2 * Math.PI);
        internal override string DxfName => "ARC";
        internal override Point3d At(double t) => OnCircle(Center, Radius, t);
        internal override string Describe() =>
            "center " + P(Center) + " radius " + N(Radius) + " start " + N(Deg(StartAngle)) + " end " + N(Deg(EndAngle));

        public override void TransformBy(Matrix3d transform)
        {
            double turn = Turn(transform);
            Center = Center.TransformBy(transform);
            StartAngle = Norm(StartAngle + turn);
            EndAngle = Norm(EndAngle + turn);
        }
    }

    public sealed class Circle : Curve
    {
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public override double EndParam => 2 * Math.PI;
        internal override string DxfName => "CIRCLE";
        internal override Point3d At(double t) => OnCircle(Center, Radius, t);
        internal override string Describe() => "center " + P(Center) + " radius " + N(Radius);
        /// <summary>
        /// Radius is left as it is, so a scaling transform moves the centre but keeps the size,
        /// unlike the CAD library's circle, which scales its radius.
        /// </summary>
        public override void TransformBy(Matrix3d transform) => Center = Center.TransformBy(transform);
    }

    // center + major cos t + minor sin t; minor = major turned a quarter counter-clockwise, times RadiusRatio.
    public sealed class Ellipse : Curve
    {
        public Point3d Center { get; set; }
        public Vector3d MajorAxis { get; set; }
        public double RadiusRatio { get; set; }
        public override double EndParam => 2 * Math.PI;
        internal override string DxfName => "ELLIPSE";

        internal override Point3d At(double t)
        {
            double c = Math.Cos(t), s = Math.Sin(t) * RadiusRatio;
            return Center.Add(new Vector3d(MajorAxis.X * c - MajorAxis.Y * s, MajorAxis.Y * c + MajorAxis.X * s, MajorAxis.Z * c));
        }

        internal override string Describe() =>
            "center " + P(Center) + " major axis " + N(MajorAxis.X) + "," + N(MajorAxis.Y) + " ratio " + N(RadiusRatio);

        public override void TransformBy(Matrix3d transform)
        {
            Center = Center.TransformBy(transform);
            MajorAxis = MajorAxis.TransformBy(transform);
        }
    }

    public sealed class Spline : Curve
    {
        List<Point3d> fit;
        internal Spline(IEnumerable<Point3d> fitPoints, bool closed) => (fit, Closed) = (fitPoints.ToList(), closed);

        public bool Closed { get; }
        public override double EndParam => Closed ? fit.Count : fit.Count - 1;
        internal override string DxfName => "SPLINE";
        internal override Point3d At(double t) => Fit(fit, Closed, t);
        internal override string Describe() => Shut(Closed) + " fit points: " + Points(fit);
        public override void TransformBy(Matrix3d transform) => fit = fit.Select(p => p.TransformBy(transform)).ToList();

        internal override DBObject Copy()
        {
            var copy = (Spline)base.Copy();
            copy.fit = fit.ToList();
            return copy;
        }
    }

    // Bulge = tan(sweep / 4) of the segment starting at the vertex, positive counter-clockwise.
    public sealed class Polyline : Curve
    {
        struct Vertex
        {
            internal Point2d Point;
            internal double Bulge, StartWidth, EndWidth;
        }

        List<Vertex> vertices = new List<Vertex>();

        public bool Closed { get; set; }
        public int NumberOfVertices => vertices.Count;
        public bool HasBulges => vertices.Any(v => v.Bulge != 0);
        public override double EndParam => vertices.Count == 0 ? 0 : Closed ? vertices.Count : vertices.Count - 1;
        internal override string DxfName => "LWPOLYLINE";
        public Point2d GetPoint2dAt(int index) => vertices[index].Point;
        public double GetBulgeAt(int index) => vertices[index].Bulge;
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            vertices.Insert(index, new Vertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });

        // Empty for the last vertex of an open polyline, where no segment starts.
        public SegmentType GetSegmentType(int index)
        {
            var v = vertices[index];
            if (vertices.Count == 1 || index == vertices.Count - 1 && !Closed)
                return vertices.Count == 1 ? SegmentType.Point : SegmentType.Empty;
            var next = vertices[(index + 1) % vertices.Count].Point;
            if (Math.Abs(next.X - v.Point.X) < 1e-10 && Math.Abs(next.Y - v.Point.Y) < 1e-10)
                return SegmentType.Coincident;
            return v.Bulge == 0 ? SegmentType.Line : SegmentType.Arc;
        }

        public CircularArc3d GetArcSegmentAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Arc)
                throw new ArgumentException("eInvalidInput: segment " + index + " is not an arc");
            Point2d p = vertices[index].Point, q = vertices[(index + 1) % vertices.Count].Point;
            double b = vertices[index].Bulge, dx = q.X - p.X, dy = q.Y - p.Y, turn = Math.Sign(b);
            // The centre lies left of the chord p->q by chord * (1 - b^2) / (4b).
            double k = (1 - b * b) / (4 * b);
            var c = new Point3d((p.X + q.X) / 2 - k * dy, (p.Y + q.Y) / 2 + k * dx, 0);
            double radius = Math.Sqrt(dx * dx + dy * dy) * (1 + b * b) / (4 * Math.Abs(b));
            double start = Norm(Math.Atan2(turn * (p.Y - c.Y), p.X - c.X));
            return new CircularArc3d(c, radius, start, start + 4 * Math.Atan(Math.Abs(b)), turn);
        }

        internal override Point3d At(double t)
        {
            int n = vertices.Count, i = Math.Max(0, Math.Min((int)Math.Floor(t), (int)EndParam - 1));
            if (n == 1)
                return P3(vertices[0].Point);
            if (GetSegmentType(i) != SegmentType.Arc)
                return Lerp(P3(vertices[i].Point), P3(vertices[(i + 1) % n].Point), t - i);
            var arc = GetArcSegmentAt(i);
            return arc.PointAt(arc.StartAngle + (t - i) * (arc.EndAngle - arc.StartAngle));
        }

        static Point3d P3(Point2d p) => new Point3d(p.X, p.Y, 0);

        public override void TransformBy(Matrix3d transform)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                var v = vertices[i];
                var p = P3(v.Point).TransformBy(transform);
                v.Point = new Point2d(p.X, p.Y);
                vertices[i] = v;
            }
        }

        internal override DBObject Copy()
        {
            var copy = (Polyline)base.Copy();
            copy.vertices = vertices.ToList();
            return copy;
        }

        internal override string Describe() => Shut(Closed) + " vertices: " + string.Join("; ", vertices.Select(v =>
            P(P3(v.Point)) + (v.Bulge != 0 ? " bulge " + N(v.Bulge) : "")
            + (v.StartWidth != 0 || v.EndWidth != 0 ? " width " + N(v.StartWidth) + "/" + N(v.EndWidth) : "")));
    }

    public sealed class Vertex2d : DBObject
    {
        public Point3d Position { get; set; }
        internal override string DxfName => "VERTEX";
    }

    // Parameter i is vertex i; fitted kinds run on a smooth curve through the vertices.
    public sealed class Polyline2d : Curve, IEnumerable<ObjectId>
    {
        internal List<Vertex2d> Vertices = new List<Vertex2d>();

        public Poly2dType PolyType { get; set; }
        public bool Closed { get; set; }
        public double Length => GetDistanceAtParameter(EndParam);
        public override double EndParam => Vertices.Count == 0 ? 0 : Closed ? Vertices.Count : Vertices.Count - 1;
        internal override string DxfName => "POLYLINE";
        internal override string Describe() => PolyType + " " + Shut(Closed) + " vertices: " + Points(Vertices.Select(v => v.Position));
        public override void TransformBy(Matrix3d transform) => Vertices.ForEach(v => v.Position = v.Position.TransformBy(transform));
        public IEnumerator<ObjectId> GetEnumerator() => Vertices.Select(v => v.Id).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override Point3d At(double t)
        {
            var p = Vertices.Select(v => v.Position).ToList();
            if (PolyType != Poly2dType.SimplePoly || p.Count == 1)
                return Fit(p, Closed, t);
            int i = Math.Min((int)Math.Floor(t), (int)EndParam - 1);
            return Lerp(p[i], p[(i + 1) % p.Count], t - i);
        }

        internal override DBObject Copy()
        {
            var copy = (Polyline2d)base.Copy();
            copy.Vertices = Vertices.Select(v => (Vertex2d)v.Copy()).ToList();
            return copy;
        }
    }
}
