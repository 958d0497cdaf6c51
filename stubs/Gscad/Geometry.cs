// Part of the CAD stand-in: points, vectors, matrices and arcs.
using System;

namespace Gssoft.Gscad.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) => (X, Y) = (x, y);

        public double X { get; }
        public double Y { get; }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) => (X, Y, Z) = (x, y, z);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Vector3d GetVectorTo(Point3d point) => new Vector3d(point.X - X, point.Y - Y, point.Z - Z);
        internal Point3d Add(Vector3d v) => new Point3d(X + v.X, Y + v.Y, Z + v.Z);
        internal double DistanceTo(Point3d point) => GetVectorTo(point).Length;

        internal Point3d TransformBy(Matrix3d m)
        {
            var v = new Vector3d(X, Y, Z).TransformBy(m);
            return new Point3d(v.X + m.E[3], v.Y + m.E[7], v.Z + m.E[11]);
        }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) => (X, Y, Z) = (x, y, z);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        internal double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public Vector3d TransformBy(Matrix3d transform)
        {
            var e = transform.E;
            return new Vector3d(e[0] * X + e[1] * Y + e[2] * Z, e[4] * X + e[5] * Y + e[6] * Z, e[8] * X + e[9] * Y + e[10] * Z);
        }
    }

    public struct CoordinateSystem3d
    {
        internal CoordinateSystem3d(Vector3d zAxis) => Zaxis = zAxis;

        public Vector3d Zaxis { get; }
    }

    // The top three rows of the 4x4 matrix.
    public struct Matrix3d
    {
        static readonly double[] Unit = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0 };
        readonly double[] rows;
        Matrix3d(double[] rows) => this.rows = rows;
        internal double[] E => rows ?? Unit;
        public static Matrix3d Identity => new Matrix3d(Unit);
        public CoordinateSystem3d CoordinateSystem3d => new CoordinateSystem3d(new Vector3d(E[2], E[6], E[10]));
        public static Matrix3d Displacement(Vector3d vector) =>
            new Matrix3d(new[] { 1, 0, 0, vector.X, 0, 1, 0, vector.Y, 0, 0, 1, vector.Z });

        // Rodrigues' rotation about the axis through center.
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            double len = axis.Length;
            if (len == 0)
                throw new ArgumentException("eInvalidInput: zero rotation axis");
            double x = axis.X / len, y = axis.Y / len, z = axis.Z / len;
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new[]
            {
                t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0
            };
            var p = new[] { center.X, center.Y, center.Z };
            for (int i = 0; i < 3; i++)
                r[4 * i + 3] = p[i] - (r[4 * i] * p[0] + r[4 * i + 1] * p[1] + r[4 * i + 2] * p[2]);
            return new Matrix3d(r);
        }
    }

    public sealed class Interval
    {
        internal Interval(double lower, double upper) => (LowerBound, UpperBound) = (lower, upper);

        public double LowerBound { get; }
        public double UpperBound { get; }
    }

    public sealed class PointOnCurve3d
    {
        internal PointOnCurve3d(Point3d point) => Point = point;

        public Point3d Point { get; }
    }

    // In the XY plane; the parameter is the angle from X, counter-clockwise if turn is 1, clockwise if -1.
    public sealed class CircularArc3d
    {
        readonly double turn;
        internal CircularArc3d(Point3d center, double radius, double startAngle, double endAngle, double turn) => (Center, Radius, StartAngle, EndAngle, this.turn) = (center, radius, startAngle, endAngle, turn);

        public Point3d Center { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }

        public Interval GetInterval() => new Interval(StartAngle, EndAngle);
        public double GetLength(double fromParameter, double toParameter, double tolerance) =>
            Radius * Math.Abs(toParameter - fromParameter);

        public PointOnCurve3d[] GetSamplePoints(int numSample)
        {
            int n = Math.Max(numSample, 2);
            var result = new PointOnCurve3d[n];
            for (int i = 0; i < n; i++)
                result[i] = new PointOnCurve3d(PointAt(StartAngle + (EndAngle - StartAngle) * i / (n - 1)));
            return result;
        }

        internal Point3d PointAt(double angle) =>
            new Point3d(Center.X + Radius * Math.Cos(angle), Center.Y + turn * Radius * Math.Sin(angle), Center.Z);
    }
}
