// Part of the DeepNestLib replacement: reading the outlines of an SVG file through the Svg package.
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using Svg;

namespace DeepNestLib
{
    public static class SvgParser
    {
        /// <summary>
        /// Every figure of every shape (paths, rects, circles, polygons...) becomes one contour.
        /// </summary>
        public static RawDetail LoadSvg(string path)
        {
            var doc = SvgDocument.Open<SvgDocument>(path);
            var detail = new RawDetail { Name = Path.GetFileName(path) };
            // With a renderer the shapes give their bare geometry, without room for strokes or markers.
            using (var renderer = SvgRenderer.FromNull())
            {
                foreach (var el in doc.Descendants().OfType<SvgVisualElement>())
                {
                    if (!(el is SvgGroup || el is SvgTextBase || el is SvgImage || el is SvgUse || el is SvgSwitch
                        || el.Parents.Any(p => p is SvgDefinitionList || p is SvgClipPath || p is SvgMarker
                            || p is SvgSymbol || p is SvgMask || p is SvgPatternServer)))
                    {
                        AddShape(detail, el, renderer);
                    }
                }
            }
            return detail;
        }

        private static void AddShape(RawDetail detail, SvgVisualElement el, ISvgRenderer renderer)
        {
            var source = el.Path(renderer);
            if (source == null || source.PointCount == 0)
            {
                return;
            }
            using (var gp = (GraphicsPath)source.Clone())
            using (var m = new Matrix())
            {
                // The element's own transform first, then its ancestors' outwards.
                foreach (var t in el.ParentsAndSelf.Where(p => p.Transforms != null))
                {
                    using (var tm = t.Transforms.GetMatrix())
                    {
                        m.Multiply(tm, MatrixOrder.Append);
                    }
                }
                gp.Flatten(m, (float)System.Math.Max(0.01, SvgNest.Config.curveTolerance));
                var pts = gp.PathPoints;
                var types = gp.PathTypes;
                LocalContour c = null;
                for (int i = 0; i < pts.Length; i++)
                {
                    if (c == null || (types[i] & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Start)
                    {
                        Close(detail, c);
                        c = new LocalContour();
                    }
                    if (c.Len == 0 || c.Points[c.Len - 1] != pts[i])
                    {
                        c.Points.Add(pts[i]);
                    }
                }
                Close(detail, c);
            }
        }

        /// <summary>
        /// Keeps a figure with at least three points, without the repeated first point.
        /// </summary>
        private static void Close(RawDetail detail, LocalContour c)
        {
            if (c != null && c.Len > 1 && c.Points[c.Len - 1].DistTo(c.Points[0]) < 1e-6)
            {
                c.Points.RemoveAt(c.Len - 1);
            }
            if (c != null && c.Len >= 3)
            {
                detail.Outers.Add(c);
            }
        }
    }
}
