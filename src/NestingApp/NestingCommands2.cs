/*
 * Turns drawing entities into nesting sheets and parts, runs the nesting dialog and draws the
 * placed parts back into the drawing. The add commands read the user's selection in a transaction
 * and pass entities to makeDetail, which handles one entity, or makeElements, which gathers
 * segments from the whole selection. Both reduce curves to straight LineElement segments. Segments
 * shorter than DxfParser.RemoveThreshold are dropped, DxfParser.ConnectElements joins the rest
 * into closed contours, and the resulting RawDetail or Sheet is stored in the shared
 * NestingContext2 together with the source entity ids. RunNesting expands each part by its
 * quantity into context.Polygons, with a parallel PolygonsPar index list, then opens Form1; when
 * it returns 1, each fitted polygon is drawn shifted by its sheet offset and rotated. Every drawn
 * entity id is collected in context.current_all_oids so a later dialog choice can erase exactly
 * those entities.
 */
using Gssoft.Gscad.ApplicationServices;
using Gssoft.Gscad.Runtime;
using System;
using System.Reflection;
using DeepNestLib;
using Gssoft.Gscad.EditorInput;
using Gssoft.Gscad.DatabaseServices;
using System.Windows.Forms;
using System.Collections.Generic;
using Utils;
using Gssoft.Gscad.Geometry;
using System.Drawing;
using System.IO;
using System.Linq;

namespace NestingApp
{
    // Этот класс заполняет элементы встроенного меню и позволяет привязать к
    // ним выполнение функций в вашем коде
    [Obfuscation(Exclude = false, Feature = "rename", ApplyToMembers = false)]
    public class NestingCommands2
    {
        /// <summary>
        /// Получить внутреннюю структура данных библиотеки DeepNestLib
        /// </summary>
        public SvgNest nest => context.Nest;
        public object selected;

        /// <summary>
        /// Контекст пользовательских данных
        /// </summary>
        public NestingContext2 context = new NestingContext2();

        /// <summary>
        /// Converts the per-step angle, which is configured in degrees, to radians for bulged
        /// polyline arcs; for example, numapprox 10 times this gives a step of about 0.1745
        /// radians.
        /// </summary>
        public static double DegreesToRadians = Math.PI / 180;
        /// <summary>
        /// Tolerance passed to the arc length computation for bulged polyline segments.
        /// </summary>
        public static double Tolerance = 1e-06;
        /// <summary>
        /// Изменяет тип фильтра диалога открытия при загрузке
        /// </summary>
        private int lastOpenFilterIndex = 1;

        /// <summary>
        /// предыдущей кол-во деталей при добавлении
        /// </summary>
        private int lastQnt = 1;

        //Функция создает контур листа(детали) из элемента САПР-системы
        private Boolean makeDetail( Document doc, Transaction acTrans, DBObject entity, ref RawDetail s)
        {
            // Builds the contour of one entity and appends it to s.Outers, which the caller's
            // RawDetail keeps. Points are read per entity type, turned into segments, filtered and
            // joined. The method returns false for an unsupported type, a bulged polyline with
            // fewer than 3 points, or any joined contour with fewer than 3 points. Shapes are
            // appended to s before that last check, so callers that get false discard s.
            List<LineElement> elements = new List<LineElement>();
            // Each branch is chosen by the entity's DXF class name; LWPOLYLINE is the lightweight
            // 2D polyline.
            if (entity.Id.ObjectClass.DxfName == "LWPOLYLINE") //для 2D полилинии
            {
                // Collects vertex and arc sample points in order; the segments built after the
                // branch wrap from the last point to the first, so the contour is treated as
                // closed whatever the polyline's Closed flag says.
                LocalContour poly = new LocalContour();

                Polyline p2 = (Polyline)entity;//AcPolyline
                if (p2 == null)
                {
                    return false;
                }

                // Vertex count, used both as the loop bound and for the single-vertex check in the
                // straight-only case.
                int vtcs = p2.NumberOfVertices;
                if (p2.HasBulges)
                {
                    // The segment at index vtx starts at vertex vtx, so each straight segment adds
                    // only its start point, and the next segment supplies its end.
                    for (int vtx = 0; vtx < vtcs; vtx++)
                    {
                        // A coincident segment adds nothing, not even its start vertex, so
                        // zero-length edges never enter the point list here.
                        if (p2.GetSegmentType(vtx) != SegmentType.Coincident)//совпадающие точки не учитываются
                            if (p2.GetBulgeAt(vtx) == 0) //если сегмент линия, то просто координаты берутся
                            {
                                // Straight segment: only the start vertex is stored; the following
                                // segment or the wrap-around edge provides the end point.
                                Point2d pnt2d = p2.GetPoint2dAt(vtx);
                                poly.Points.Add(new PointF((float)pnt2d.X, (float)pnt2d.Y));
                            }
                            else //если дуга
                            {
                                //получение объекта дуги
                                CircularArc3d arcSeg = p2.GetArcSegmentAt(vtx);

                                ////получение длины дуги
                                double fArcLen = arcSeg.GetLength(arcSeg.GetInterval().LowerBound,
                                    arcSeg.GetInterval().UpperBound, Tolerance);

                                //определение числа участков аппроксимации из дуги
                                int steps = (int)Math.Round(fArcLen /
                                    arcSeg.Radius / (SvgNest.Config.numapprox * DegreesToRadians));

                                //получение координат аппроксимации
                                var samplePnts = arcSeg.GetSamplePoints(steps);
                                // The sample count is the sweep angle in radians (arc length
                                // divided by radius) divided by the step angle. For example, a
                                // quarter arc of radius 10 has length 15.708 and sweep 1.5708;
                                // with numapprox 10 the step is 0.1745, so the count rounds to 9.
                                // Every sampled point is appended in curve order.
                                for (int i = 0; i < samplePnts.Length; i++)
                                    poly.Points.Add(new PointF((float)samplePnts[i].Point.X, (float)samplePnts[i].Point.Y));
                            }
                    }
                    // With bulges, fewer than 3 collected points cannot enclose an area, so the
                    // entity is rejected before any segments are built.
                    if (poly.Points.Count < 3) //если полилиния состоит из двух точек, то она не учитывается
                    {
                        return false;
                    }
                }
                else
                {
                    // Without bulges, only a single vertex is rejected here; a two-vertex polyline
                    // still produces segments, and the contour point check after joining decides.
                    if (vtcs < 2) //если полилиния состоит из одной точки, то она не учитывается
                    {
                        return false;
                    }
                    // Vertices are copied as they are, with coordinates narrowed to float for
                    // PointF.
                    for (int vtx = 0; vtx < vtcs; vtx++)//формирование массива с кооржинатами
                    {
                        Point2d pnt2d = p2.GetPoint2dAt(vtx);
                        poly.Points.Add(new PointF((float)pnt2d.X, (float)pnt2d.Y));
                    }
                }
                //формирование списка линий полигона
                for (int i = 0; i < poly.Points.Count; i++)
                {
                    // The modulo wraps the last point back to the first; for 4 points the segments
                    // are 0-1, 1-2, 2-3 and 3-0.
                    PointF p1 = poly.Points[i];
                    PointF p2p = poly.Points[(i + 1) % poly.Points.Count];
                    elements.Add(new LineElement { Start = p1, End = p2p });
                }
            }
            else if (entity.Id.ObjectClass.DxfName == "POLYLINE") //для 2D полилинии (3 вариант)
            {
                // POLYLINE is the older heavyweight 2D polyline, whose vertices are separate
                // database objects.
                Polyline2d z = (Polyline2d)entity;
                if (z == null)
                {
                    return false;
                }

                // For a simple polyline, the points stay in vertex order and are closed by the
                // same wrap-around as above.
                var poly = new LocalContour(); //здесь будем хранить все точки по контуру многоугольника
                                               //если  полилиния не оптимизированная
                if (z.PolyType == Poly2dType.SimplePoly)
                {
                    // Enumerating a Polyline2d yields vertex ids, and each vertex is opened for
                    // read in the caller's transaction.
                    foreach (ObjectId vId in z)
                    {
                        //получение координат
                        var v = (Vertex2d)acTrans.GetObject(vId, OpenMode.ForRead);

                        poly.Points.Add(new PointF((float)v.Position.X, (float)v.Position.Y));
                    }
                    // Polylines with fewer than 3 vertices are rejected before segments are built.
                    if (poly.Len < 3) //если полилиния состоит из двух точек, то она не учитывается
                    {
                        return false;
                    }
                    //формирование списка линий полигона
                    for (int i = 0; i < poly.Points.Count; i++)
                    {
                        PointF p1 = poly.Points[i];
                        PointF p2 = poly.Points[(i + 1) % poly.Points.Count];

                        // The last segment joins the final vertex back to the first, closing the
                        // contour.
                        elements.Add(new LineElement { Start = p1, End = p2 });
                    }
                }
                else
                {
                    // Fitted or splined 2D polylines are sampled along the curve parameter instead
                    // of reading vertices, so the sampled shape follows the smoothed curve.
                    // The segment count is the curve length divided by approxlen, capped at
                    // approxmaxseg. For example, length 100 with approxlen 5 gives 20 segments,
                    // unless the cap is smaller.
                    var approxSegNum = (int)Math.Min(Math.Round(z.Length / SvgNest.Config.approxlen), SvgNest.Config.approxmaxseg);
                    // The parameter range is split evenly; for example, a parameter span of 4 with
                    // 20 segments gives a step of 0.2.
                    var stepParam = (z.EndParam - z.StartParam) / approxSegNum;
                    // The first segment starts at StartPoint, and the loop's first point is taken
                    // at StartParam too, so that first segment has zero length and is removed by
                    // the threshold filter.
                    var startPt = new PointF((float)z.StartPoint.X, (float)z.StartPoint.Y);
                    // The loop stops before EndParam, so the final point is added separately
                    // below.
                    for (double param = z.StartParam; param < z.EndParam; param += stepParam)
                    {
                        var endPt = z.GetPointAtParameter(param);
                        var pt = new PointF((float)endPt.X, (float)endPt.Y);
                        elements.Add(new LineElement { Start = startPt, End = pt });
                        startPt = pt;
                    }
                    // Closes the last gap to EndPoint; the segment joining to the beginning, if
                    // needed, is left to ConnectElements.
                    elements.Add(new LineElement { Start = startPt,
                        End = new PointF((float)z.EndPoint.X, (float)z.EndPoint.Y) });
                }
            }
            else if (entity.Id.ObjectClass.DxfName == "CIRCLE")//круг
            {
                Circle c = (Circle)entity;
                if (c == null)
                {
                    return false;
                }

                // Points are computed from the center and radius instead of read from the entity,
                // so the density is set only by numapprox.
                LocalContour circle = new LocalContour();
                // The angle runs from 0 up to and including 360. When numapprox divides 360
                // evenly, the last point repeats the first. For example, numapprox 10 gives 37
                // points, and the zero-length wrap segment below is dropped by RemoveThreshold.
                for (double angle = 0; angle <= 360; angle += SvgNest.Config.numapprox)
                {
                    // The angle is kept in degrees for the loop and converted to radians only for
                    // Cos and Sin.
                    double x = c.Center.X + c.Radius * Math.Cos(angle * Math.PI / 180.0);
                    double y = c.Center.Y + c.Radius * Math.Sin(angle * Math.PI / 180.0);

                    circle.Points.Add(new PointF((float)x, (float)y));
                }

                // Segments join consecutive points, and the last one wraps back to the first, so
                // the contour closes even when numapprox does not divide 360.
                for (int i = 1; i <= circle.Points.Count; i++)
                {
                    PointF p1 = circle.Points[i - 1];
                    PointF p2 = circle.Points[i % circle.Points.Count];

                    elements.Add(new LineElement { Start = p1, End = p2 });
                }
            }
            else if (entity.Id.ObjectClass.DxfName == "ELLIPSE")//эллипсы
            {
                Ellipse e = (Ellipse)entity;
                if (e == null)
                {
                    return false;
                }

                // The Curve base type gives parameter access shared by the ellipse and spline
                // branches.
                Curve crv = e;
                // The parameter span is in radians, so multiplying by 180 over pi gives degrees,
                // and dividing by numapprox gives the step count. A full ellipse spans 2 pi, which
                // is 360 degrees; with numapprox 10 that gives 36 steps. Abs keeps the count
                // positive if the span is negative.
                int steps = (int)Math.Round(Math.Abs((crv.EndParam - crv.StartParam) * 180 / (SvgNest.Config.numapprox * Math.PI)));
                // Each step covers the same slice of parameter, not the same arc length, so points
                // crowd where the ellipse parameterization does.
                double stepParam = (crv.EndParam - crv.StartParam) / steps;
                var startPt = new PointF((float)e.StartPoint.X, (float)e.StartPoint.Y);
                // The loop starts one step past StartParam, so there is no zero-length first
                // segment, unlike the polyline and spline branches.
                for (double param = crv.StartParam + stepParam; param < crv.EndParam; param += stepParam)
                {
                    var endPt = crv.GetPointAtParameter(param);
                    var pt = new PointF((float)endPt.X, (float)endPt.Y);
                    elements.Add(new LineElement { Start = startPt, End = pt });
                    startPt = pt;
                }
                // For a full ellipse EndPoint equals StartPoint, so this last segment closes the
                // outline.
                elements.Add(new LineElement { Start = startPt,
                    End = new PointF((float)e.EndPoint.X, (float)e.EndPoint.Y) });
            }
            else if (entity.Id.ObjectClass.DxfName == "SPLINE")//сплайны
            {
                Spline sp = (Spline)entity;
                if (sp == null)
                {
                    return false;
                }
                // The spline is handled through its Curve base so distance and parameter queries
                // can be used.
                Curve crv = sp;
                // The spline's length is measured as the difference of distances at the end and
                // start parameters.
                double startDist = crv.GetDistanceAtParameter(crv.StartParam);
                // The segment count is the length divided by approxlen, capped at approxmaxseg;
                // for example, length 250 with approxlen 5 gives 50 segments unless the cap is
                // lower.
                var steps = (int)Math.Min(Math.Round((crv.GetDistanceAtParameter(crv.EndParam) - startDist)
                    / SvgNest.Config.approxlen), SvgNest.Config.approxmaxseg);
                // The parameter span is split evenly, so segments are equal in parameter, not
                // necessarily in length.
                double stepParam = (crv.EndParam - crv.StartParam) / steps;

                var startPt = new PointF((float)crv.StartPoint.X, (float)crv.StartPoint.Y);
                // As in the fitted polyline branch, the first point is taken at StartParam and
                // repeats the start point, which gives a zero-length segment that the threshold
                // filter drops.
                for (double param = crv.StartParam; param < crv.EndParam; param += stepParam)
                {
                    var endPt = crv.GetPointAtParameter(param);
                    var pt = new PointF((float)endPt.X, (float)endPt.Y);
                    elements.Add(new LineElement { Start = startPt, End = pt });
                    startPt = pt;
                }
                // The loop stops before EndParam, so the spline's EndPoint is joined explicitly.
                elements.Add(new LineElement { Start = startPt,
                    End = new PointF((float)crv.EndPoint.X, (float)crv.EndPoint.Y) });
            }
            else
            {
                // Unsupported types are reported in the editor with their DXF name, and nothing is
                // added to s.
                Editor ed = doc.Editor;
                ed.WriteMessage(Properties.Resources.unsup_ent, entity.Id.ObjectClass.DxfName);
                return false;
            }
            //удаление линий, длина которых меньше заданной настройками
            elements = elements.Where(z => z.Start.DistTo(z.End) > DxfParser.RemoveThreshold).ToList();
            //поиск контура полигона
            var shapes = DxfParser.ConnectElements(elements.ToArray());
            //из контура формирование полигона
            s.Outers.AddRange(shapes);
            // ConnectElements has already joined the segments; any contour left with fewer than 3
            // points makes the whole entity fail, even though its shapes are already in s.Outers.
            if (s.Outers.Any(z => z.Points.Count < 3))
            {
                return false;
            }
            // The entity gave at least one usable contour, and all its contours now sit in
            // s.Outers.
            return true;
        }

        //Функция формирует общий список линий из всех выбранных элементов САПР-системы
        private bool makeElements(Document doc, Transaction acTrans, SelectionSet acSSet,
            ref List<ObjectId> oids, ref List<LineElement> elems)
        {
            // makeElements gathers segments from every selected entity into one shared list. Each
            // entity that contributes segments has its id recorded in oids; unsupported types only
            // produce a message.
            foreach (SelectedObject acSSObj in acSSet)
            {
                // Each selected object is opened for read in the caller's transaction; nothing is
                // modified.
                DBObject entity = acTrans.GetObject(acSSObj.ObjectId, OpenMode.ForRead);
                // Same conversion as makeDetail, but a bad entity uses continue so the rest of the
                // selection is still read, and segments go to the shared elems list.
                if (entity.Id.ObjectClass.DxfName == "LWPOLYLINE") //для 2D полилинии
                {
                    // Points for this entity only; its segments are appended to elems after the
                    // bulge or straight branch.
                    LocalContour poly = new LocalContour();

                    Polyline p2 = (Polyline)entity;
                    if (p2 == null)
                    {
                        continue;
                    }

                    int vtcs = p2.NumberOfVertices;
                    if (p2.HasBulges)
                    {
                        for (int vtx = 0; vtx < vtcs; vtx++)
                        {
                            if (p2.GetSegmentType(vtx) != SegmentType.Coincident)//совпадающие точки не учитываются
                                if (p2.GetBulgeAt(vtx) == 0) //если сегмент линия, то просто координаты берутся
                                {
                                    Point2d pnt2d = p2.GetPoint2dAt(vtx);
                                    poly.Points.Add(new PointF((float)pnt2d.X, (float)pnt2d.Y));
                                }
                                else //если дуга
                                {
                                    // The arc interval is fetched once and reused for both bounds
                                    // of the length call.
                                    CircularArc3d arcSeg = p2.GetArcSegmentAt(vtx);
                                    Interval interval = arcSeg.GetInterval();
                                    double fArcLen = arcSeg.GetLength(interval.LowerBound, interval.UpperBound, Tolerance);

                                    //определение числа участков аппроксимации из дуги
                                    int steps = (int)Math.Round(fArcLen /
                                        arcSeg.Radius / (SvgNest.Config.numapprox * DegreesToRadians));

                                    var samplePnts = arcSeg.GetSamplePoints(steps);
                                    for (int i = 0; i < samplePnts.Length; i++)
                                        poly.Points.Add(new PointF((float)samplePnts[i].Point.X, (float)samplePnts[i].Point.Y));
                                }
                        }
                        // A bulged polyline with fewer than 3 points is skipped, and its id is not
                        // recorded.
                        if (poly.Points.Count < 3) //если полилиния состоит из двух точек, то она не учитывается
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // A single-vertex polyline is skipped; two vertices still give two
                        // opposite segments.
                        if (vtcs < 2) //если полилиния состоит из одной точки, то она не учитывается
                        {
                            continue;
                        }
                        for (int vtx = 0; vtx < vtcs; vtx++)
                        {
                            Point2d pnt2d = p2.GetPoint2dAt(vtx);
                            poly.Points.Add(new PointF((float)pnt2d.X, (float)pnt2d.Y));
                        }
                    }
                    //формирование списка линий полигона
                    for (int i = 0; i < poly.Points.Count; i++)
                    {
                        PointF p1 = poly.Points[i];
                        PointF p2p = poly.Points[(i + 1) % poly.Points.Count];
                        elems.Add(new LineElement { Start = p1, End = p2p });
                    }
                    // The id is recorded only after the entity's segments were added, so oids
                    // holds exactly the entities that contributed.
                    oids.Add(entity.ObjectId);
                }
                else if (entity.Id.ObjectClass.DxfName == "POLYLINE") //для 2D полилинии (3 вариант)
                {
                    Polyline2d z = (Polyline2d)entity;
                    if (z == null)
                    {
                        continue;
                    }

                    var poly = new LocalContour();
                    // Simple polylines use their vertices; fitted or splined ones are sampled
                    // along the parameter, as in makeDetail.
                    if (z.PolyType == Poly2dType.SimplePoly)
                    {
                        foreach (ObjectId vId in z)
                        {
                            var v = (Vertex2d)acTrans.GetObject(vId, OpenMode.ForRead);

                            poly.Points.Add(new PointF((float)v.Position.X, (float)v.Position.Y));
                        }
                        // Too few vertices: skipped before segments or the id are added.
                        if (poly.Len < 3)
                        {
                            continue;
                        }
                        for (int i = 0; i < poly.Points.Count; i++)
                        {
                            PointF p1 = poly.Points[i];
                            PointF p2 = poly.Points[(i + 1) % poly.Points.Count];

                            elems.Add(new LineElement { Start = p1, End = p2 });
                        }
                    }
                    else
                    {
                        // The segment count is the length over approxlen, capped at approxmaxseg;
                        // for example, length 60 with approxlen 5 gives 12.
                        var approxSegNum = Math.Min((int)Math.Round(z.Length / SvgNest.Config.approxlen), SvgNest.Config.approxmaxseg);
                        var stepParam = (z.EndParam - z.StartParam) / approxSegNum;
                        var startPt = new PointF((float)z.StartPoint.X, (float)z.StartPoint.Y);
                        // The first point repeats StartPoint, giving a zero-length segment that
                        // the caller's threshold filter removes.
                        for (double param = z.StartParam; param < z.EndParam; param += stepParam)
                        {
                            var endPt = z.GetPointAtParameter(param);
                            var pt = new PointF((float)endPt.X, (float)endPt.Y);
                            elems.Add(new LineElement { Start = startPt, End = pt });
                            startPt = pt;
                        }
                        elems.Add(new LineElement { Start = startPt,
                            End = new PointF((float)z.EndPoint.X, (float)z.EndPoint.Y) });
                    }
                    // Recorded for both the simple and the sampled case.
                    oids.Add(entity.ObjectId);
                }
                else if (entity.Id.ObjectClass.DxfName == "CIRCLE")//круг
                {
                    Circle c = (Circle)entity;
                    if (c == null)
                    {
                        continue;
                    }

                    LocalContour circle = new LocalContour();
                    // Angles run 0 to 360 inclusive in numapprox steps; with numapprox 10 that is
                    // 37 points, the last equal to the first.
                    for (double angle = 0; angle <= 360; angle += SvgNest.Config.numapprox)
                    {
                        double x = c.Center.X + c.Radius * Math.Cos(angle * Math.PI / 180.0);
                        double y = c.Center.Y + c.Radius * Math.Sin(angle * Math.PI / 180.0);

                        circle.Points.Add(new PointF((float)x, (float)y));
                    }

                    // The wrap segment from the last point to the first has zero length when
                    // numapprox divides 360 and is filtered later.
                    for (int i = 1; i <= circle.Points.Count; i++)
                    {
                        PointF p1 = circle.Points[i - 1];
                        PointF p2 = circle.Points[i % circle.Points.Count];

                        elems.Add(new LineElement { Start = p1, End = p2 });
                    }
                    oids.Add(entity.ObjectId);
                }
                else if (entity.Id.ObjectClass.DxfName == "LINE")//отрезок
                {
                    // A line gives one open segment; only ConnectElements, joining it with
                    // segments from other entities, can make it part of a closed contour.
                    Line ln = (Line)entity;
                    elems.Add(new LineElement
                    {
                        Start = new PointF((float)ln.StartPoint.X, (float)ln.StartPoint.Y),
                        End = new PointF((float)ln.EndPoint.X, (float)ln.EndPoint.Y)
                    });
                    // LINE and ARC are accepted only in this method, since on their own they
                    // cannot form a closed contour.
                    oids.Add(entity.ObjectId);
                }
                else if (entity.Id.ObjectClass.DxfName == "ARC")//дуга
                {
                    Arc arc = (Arc)entity;
                    if (arc == null)
                    {
                        continue;
                    }

                    Curve crv = arc;
                    // Arc parameters are angles in radians, so a quarter arc spans pi/2; with
                    // numapprox 10 that is 90/10 = 9 steps.
                    int steps = (int)Math.Round(Math.Abs((crv.EndParam - crv.StartParam) * 180 / (SvgNest.Config.numapprox * Math.PI)));
                    double stepParam = (crv.EndParam - crv.StartParam) / steps;
                    var startPt = new PointF((float)arc.StartPoint.X, (float)arc.StartPoint.Y);
                    // Starting one step after StartParam avoids a zero-length first segment; the
                    // loop's last point is then joined to EndPoint below.
                    for (double param = crv.StartParam + stepParam; param < crv.EndParam; param += stepParam)
                    {
                        var endPt = crv.GetPointAtParameter(param);
                        var pt = new PointF((float)endPt.X, (float)endPt.Y);
                        elems.Add(new LineElement { Start = startPt, End = pt });
                        startPt = pt;
                    }
                    // The arc stays open; its end must meet another entity's segment for the
                    // contour to close.
                    elems.Add(new LineElement { Start = startPt,
                        End = new PointF((float)arc.EndPoint.X, (float)arc.EndPoint.Y) });
                    oids.Add(entity.ObjectId);
                }
                else if (entity.Id.ObjectClass.DxfName == "ELLIPSE")//эллипсы
                {
                    Ellipse e = (Ellipse)entity;
                    if (e == null)
                    {
                        continue;
                    }

                    Curve crv = e;
                    // The step count is the parameter span converted to degrees and divided by
                    // numapprox; a full ellipse with numapprox 10 gives 36 steps.
                    int steps = (int)Math.Round(Math.Abs((crv.EndParam - crv.StartParam) * 180 / (SvgNest.Config.numapprox * Math.PI)));
                    double stepParam = (crv.EndParam - crv.StartParam) / steps;
                    var startPt = new PointF((float)e.StartPoint.X, (float)e.StartPoint.Y);
                    // Intermediate points only; the start and end points come from the entity.
                    for (double param = crv.StartParam + stepParam; param < crv.EndParam; param += stepParam)
                    {
                        var endPt = crv.GetPointAtParameter(param);
                        var pt = new PointF((float)endPt.X, (float)endPt.Y);
                        elems.Add(new LineElement { Start = startPt, End = pt });
                        startPt = pt;
                    }
                    // A full ellipse ends where it starts, so this segment closes it.
                    elems.Add(new LineElement { Start = startPt,
                        End = new PointF((float)e.EndPoint.X, (float)e.EndPoint.Y) });
                    oids.Add(entity.ObjectId);
                }
                else if (entity.Id.ObjectClass.DxfName == "SPLINE")//сплайны
                {
                    Spline sp = (Spline)entity;
                    if (sp == null)
                    {
                        return false;
                    }
                    Curve crv = sp;
                    double startDist = crv.GetDistanceAtParameter(crv.StartParam);
                    // The segment count is the spline length over approxlen, capped at
                    // approxmaxseg.
                    var steps = Math.Min((int)Math.Round((crv.GetDistanceAtParameter(crv.EndParam) - startDist)
                        / SvgNest.Config.approxlen), SvgNest.Config.approxmaxseg);
                    double stepParam = (crv.EndParam - crv.StartParam) / steps;

                    var startPt = new PointF((float)crv.StartPoint.X, (float)crv.StartPoint.Y);
                    // The first point taken at StartParam repeats the start point, which gives a
                    // zero-length segment that the caller filters.
                    for (double param = crv.StartParam; param < crv.EndParam; param += stepParam)
                    {
                        var endPt = crv.GetPointAtParameter(param);
                        var pt = new PointF((float)endPt.X, (float)endPt.Y);
                        elems.Add(new LineElement { Start = startPt, End = pt });
                        startPt = pt;
                    }
                    elems.Add(new LineElement { Start = startPt,
                        End = new PointF((float)crv.EndPoint.X, (float)crv.EndPoint.Y) });
                    // The spline id is recorded after its segments.
                    oids.Add(entity.ObjectId);
                }
                else
                {
                    // An unsupported entity is reported and contributes neither segments nor an
                    // id; the loop goes on.
                    Editor ed = doc.Editor;
                    ed.WriteMessage(Properties.Resources.unsup_ent, entity.Id.ObjectClass.DxfName);
                }
            }
            // Returns true once the loop finishes; callers decide about empty or bad geometry by
            // checking the joined shapes.
            return true;
        }

        [CommandMethod("GSNestingGroup", "GSNestingSheet", CommandFlags.Modal)]
        [Obfuscation(Exclude = false, Feature = "rename")]
        public void AddSheets()
        {
            try
            {
                // Makes one sheet per selected entity, unlike AddSheet, which merges the whole
                // selection into one sheet.
                var doc = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage(Properties.Resources.add_sheets);
                //запрос объектов пользователем
                PromptSelectionResult acSSPrompt = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetSelection();
                // If the selection is cancelled nothing is added, but the sheets are still
                // reordered below.
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    using (Transaction acTrans = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                    {
                        SelectionSet acSSet = acSSPrompt.Value;

                        //поиск уже занятых Id
                        if (FindExistsSheetId(acSSet, context.sh_items))
                        {
                            // If any selected entity already belongs to a sheet, the whole
                            // selection is rejected; returning inside the using block disposes the
                            // transaction without committing.
                            MessageBox.Show(Properties.Resources.warn_sheet_exist, "GSNesting",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        foreach (SelectedObject acSSObj in acSSet)
                        {
                            // Read-only access: sheets are built from copies of the geometry.
                            DBObject entity = acTrans.GetObject(acSSObj.ObjectId, OpenMode.ForRead);
                            //вычисление данных
                            RawDetail s = new RawDetail();
                            // An entity that gives no valid contour is skipped.
                            if (!makeDetail(doc, acTrans, entity, ref s))
                                continue;
                            //создание полигона
                            NFP p2 = s.ToNfp();
                            // Called after the NFP is built; the sheet size below comes from the
                            // polygon's own calculated width and height.
                            s.BoundingBox();
                            //добавдение в список отображения
                            Sheet sh = new Sheet();
                            // The sheet takes the outer points and the child contours from the
                            // NFP, so holes in the source shape stay part of the sheet.
                            sh.Points = p2.Points;
                            sh.children = p2.children;
                            sh.Width = sh.WidthCalculated;
                            sh.Height = sh.HeightCalculated;
                            // The single source id lets FindExistsSheetId detect reuse and lets
                            // later steps find the original entity.
                            List<ObjectId> ent = new List<ObjectId>() { entity.ObjectId };
                            context.AddSheet(sh, ent);
                        }
                        // Committing a transaction that only read objects leaves the drawing
                        // unchanged.
                        acTrans.Commit();
                    }
                }
                // Runs after every entity is added, and also when the prompt was cancelled.
                context.ReorderSheets();
            }
            catch (System.Exception ex)
            {
                // Any exception is shown in full text in a message box instead of escaping the
                // command.
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }

        //поиск занятых id листов раскроя
        private bool FindExistsSheetId(SelectionSet acSSet,List<SheetItem> sh_items)
        {
            // Compares every selected id with every id of every sheet item in context.sh_items and
            // returns at the first match; the cost grows with selection size times stored ids.
            foreach (SelectedObject acSSObj in acSSet)
            foreach (var o in context.sh_items)
            foreach (var occ in o.objectIds)
                if (occ == acSSObj.ObjectId)
                    return true;
            return false;
        }

        //добавить лист раскроя, строя один полигон из всех выбранных элементов
        [CommandMethod("GSNestingGroup", "GSNestingSheet1", CommandFlags.Modal)]
        [Obfuscation(Exclude = false, Feature = "rename")]
        public void AddSheet()
        {
            try
            {
                // The whole selection becomes one sheet, built from segments joined across
                // entities, so lines and arcs can form its outline together.
                var doc = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage(Properties.Resources.add_sheet);

                //запрос пользователем
                PromptSelectionResult acSSPrompt = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetSelection();
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    SelectionSet acSSet = acSSPrompt.Value;

                    // As in AddSheets, one already-used entity rejects the whole selection.
                    if (FindExistsSheetId(acSSet, context.sh_items))
                    {
                        MessageBox.Show(Properties.Resources.warn_sheet_exist, "GSNesting",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        List<ObjectId> oids = new List<ObjectId>();
                        List<LineElement> elements = new List<LineElement>();

                        // Блокировка
                        using (Transaction acTrans = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                        {

                            // Fills oids and elements from the whole selection in one pass.
                            makeElements(doc, acTrans, acSSet, ref oids, ref elements);

                            // The segments already hold plain coordinates, so the transaction can
                            // end before joining.
                            acTrans.Commit();
                        }

                        // Drops very short segments, including the zero-length ones made by the
                        // curve sampling, before joining.
                        elements = elements.Where(z => z.Start.DistTo(z.End) > DxfParser.RemoveThreshold).ToList();
                        // Joins segments that share endpoints into contours; the result may hold
                        // several outlines.
                        LocalContour[] shapes = DxfParser.ConnectElements(elements.ToArray());
                        RawDetail s = new RawDetail();
                        s.Outers.AddRange(shapes);

                        // No contour could be formed, so the user is told and no sheet is created.
                        if (shapes.Length == 0)
                        {
                            doc.Editor.WriteMessage(Properties.Resources.wrong_ent);
                        }
                        else
                        if (s.Outers.Any(z => z.Points.Count < 3))
                        {
                            // A joined contour with fewer than 3 points cannot be a sheet outline.
                            doc.Editor.WriteMessage(Properties.Resources.few_points);
                        }
                        else
                        {
                            NFP p2 = s.ToNfp();
                            s.BoundingBox();
                            // Same sheet setup as AddSheets: points, children, and the calculated
                            // width and height.
                            Sheet sh = new Sheet();
                            sh.Points = p2.Points;
                            sh.children = p2.children;
                            sh.Width = sh.WidthCalculated;
                            sh.Height = sh.HeightCalculated;

                            // Every contributing entity id is stored with the sheet.
                            context.AddSheet(sh, oids);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }
        
        /// <summary>
        /// Добавить детали на раскрой. Вычисление
        /// </summary>
        //добавление элементов 
        [CommandMethod("NestingGroup", "GSNestingAdd", CommandFlags.Modal)]
        [CommandMethod("NestingGroup", "AA", CommandFlags.Modal)]
        [Obfuscation(Exclude = false, Feature = "rename")]
        public void AddParts()
        {
            try
            {
                // Makes one part of quantity 1 per selected entity, using makeDetail; entities
                // that fail are skipped silently here apart from makeDetail's own message.
                var doc = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage(Properties.Resources.add_details);
                //запрос деталей у пользователя
                PromptSelectionResult acSSPrompt = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetSelection();
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    // Блокировка
                    using (Transaction acTrans = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                    {
                        SelectionSet acSSet = acSSPrompt.Value;

                        foreach (SelectedObject acSSObj in acSSet)
                        {
                            DBObject entity = acTrans.GetObject(acSSObj.ObjectId, OpenMode.ForRead);
                            RawDetail s = new RawDetail();

                            if (!makeDetail(doc, acTrans, entity, ref s))
                                continue;

                            //добавдение в список
                            List<ObjectId> ent = new List<ObjectId>() { entity.ObjectId };
                            // Each part records its one source entity so copies of it can be
                            // placed later.
                            context.AddPart(s, ent, 1);
                        }
                        acTrans.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }

        //добавление элемента(из Prj-Form) 
        [CommandMethod("NestingGroup", "GSNestingAdd1", CommandFlags.Modal)]
        [Obfuscation(Exclude = false, Feature = "rename")]
        public void AddPart()
        {
            try
            {
                // Joins all selected entities into a single part of quantity 1.
                var doc = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage(Properties.Resources.add_detail);
                //запрос детали
                PromptSelectionResult acSSPrompt = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetSelection();
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    List<ObjectId> oids = new List<ObjectId>();
                    List<LineElement> elements = new List<LineElement>();

                    // Блокировка
                    using (Transaction acTrans = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                    {
                        SelectionSet acSSet = acSSPrompt.Value;

                        // The whole selection is merged into a single part, unlike AddParts, which
                        // makes one part per entity.
                        makeElements(doc, acTrans, acSSet, ref oids, ref elements);

                        acTrans.Commit();
                    }

                    // Removes short segments before joining, as in AddSheet.
                    elements = elements.Where(z => z.Start.DistTo(z.End) > DxfParser.RemoveThreshold).ToList();
                    LocalContour[] shapes = DxfParser.ConnectElements(elements.ToArray());

                    RawDetail s = new RawDetail();
                    s.Outers.AddRange(shapes);

                    // Reports an empty result or too few points instead of adding a part.
                    if (shapes.Length == 0)
                    {
                        doc.Editor.WriteMessage(Properties.Resources.wrong_ent);
                    }
                    else
                    if (s.Outers.Any(z => z.Points.Count < 3))
                    {
                        doc.Editor.WriteMessage(Properties.Resources.few_points);
                    }
                    else
                    {
                        // The part records every entity that contributed segments.
                        context.AddPart(s, oids, 1);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Добавить иного количества детали на раскрой. Вычисление
        /// </summary>
        [CommandMethod("NestingGroup", "GSNestingAdd1N", CommandFlags.Modal)]
        [Obfuscation(Exclude = false, Feature = "rename")]
        public void AddPartWithQuantity()
        {
            try
            {
                // Same geometry path as AddPart, but the quantity is asked in a dialog before the
                // part is added.
                var doc = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage(Properties.Resources.add_detail);
                PromptSelectionResult acSSPrompt = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetSelection();
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    List<ObjectId> oids = new List<ObjectId>();
                    List<LineElement> elements = new List<LineElement>();

                    // Блокировка
                    using (Transaction acTrans = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                    {
                        SelectionSet acSSet = acSSPrompt.Value;

                        makeElements(doc, acTrans, acSSet, ref oids, ref elements);

                        acTrans.Commit();
                    }

                    elements = elements.Where(z => z.Start.DistTo(z.End) > DxfParser.RemoveThreshold).ToList();
                    LocalContour[] shapes = DxfParser.ConnectElements(elements.ToArray());

                    RawDetail s = new RawDetail();
                    s.Outers.AddRange(shapes);

                    if (shapes.Length == 0)
                    {
                        doc.Editor.WriteMessage(Properties.Resources.wrong_ent);
                    }
                    else
                    if (s.Outers.Any(z => z.Points.Count < 3))
                    {
                        doc.Editor.WriteMessage(Properties.Resources.few_points);
                    }
                    else
                    {
                        //количество деталей
                        Form_Qnt frm = new Form_Qnt(lastQnt, s);

                        // A cancelled dialog adds nothing and keeps the previous quantity.
                        if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // Remembered so the next call suggests the same count.
                            lastQnt = frm.qnt;
                            context.AddPart(s, oids, lastQnt);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Добавить детали из файла на раскрой. Вычисление
        /// </summary>
        [CommandMethod("NestingGroup", "GSNestingAddDxf", CommandFlags.Modal)]
        [Obfuscation(Exclude = false, Feature = "rename")]
        public void AddPartsFromFiles()
        {
            try
            {
                // Loads parts from DXF or SVG files; each file becomes one part of quantity 1,
                // named after the file.
                Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Properties.Resources.add_detail);
                System.Windows.Forms.OpenFileDialog od = new System.Windows.Forms.OpenFileDialog();
                // FilterIndex is 1-based: 1 selects the DXF filter and 2 the SVG filter.
                od.Filter = "Dxf files (*.dxf)|*.dxf|Svg files (*.svg)|*.svg";
                // Reopens the dialog on the filter used last time.
                od.FilterIndex = lastOpenFilterIndex;
                od.Multiselect = true;
                if (od.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                for (int i = 0; i < od.FileNames.Length; i++)
                {
                    // Stores the chosen filter for the next call; the value is the same on every
                    // pass.
                    lastOpenFilterIndex = od.FilterIndex;
                    try
                    {
                        RawDetail s = new RawDetail();
                        // The parser is chosen from the file extension, ignoring case.
                        if (od.FileNames[i].ToLower().EndsWith("dxf"))
                            s = DxfParser.LoadDxf(od.FileNames[i]);
                        else if (od.FileNames[i].ToLower().EndsWith("svg"))
                            s = SvgParser.LoadSvg(od.FileNames[i]);

                        // A file whose contours include one with fewer than 3 points is reported
                        // and not added.
                        if (s.Outers.Any(z => z.Points.Count < 3))
                        {
                            Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Properties.Resources.few_points);
                        }
                        else
                        {
                            string name = Path.GetFileName(od.FileNames[i]);

                            // A file part has no drawing entity, so its id list holds only
                            // ObjectId.Null; copyEnt skips null ids, so when copyOriginals is set,
                            // nothing is copied for such parts.
                            List<ObjectId> ent = new List<ObjectId>() { ObjectId.Null };
                            // The file name is passed as the part's name.
                            context.AddPart(s, ent, 1, name);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A file that cannot be read is named with the reason, and the rest go on.
                        Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                            "\n" + Path.GetFileName(od.FileNames[i]) + ": " + ex.Message);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Запустить раскрой. Вычисление
        /// </summary>
        [CommandMethod("GSNestingGroup", "GSNesting", CommandFlags.Modal)]
        [CommandMethod("GSNestingGroup", "RR", CommandFlags.Modal)]
        [Obfuscation(Exclude = false, Feature = "rename")]
        public void RunNesting()
        {
            // Rebuilds the sheet and polygon lists from the stored items, then shows the nesting
            // dialog and draws the result when asked.
            var doc = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            //проверка объектов
            if (context.sh_items.Count < 1)
            {
                // Nesting needs at least one sheet and one part; either missing ends the command
                // with a message.
                doc.Editor.WriteMessage(Properties.Resources.no_sheets);
                return;
            }
            if (context.part_items.Count < 1)
            {
                doc.Editor.WriteMessage(Properties.Resources.no_parts);
                return;
            }
            //формирование списков листов и деталей
            context.Sheets.Clear();
            // Polygons and PolygonsPar are rebuilt together and must stay the same length: entry j
            // of PolygonsPar is the part item index of polygon j.
            context.Polygons.Clear();
            context.PolygonsPar.Clear();
            // Sheets are numbered 0, 1, 2 in the order of sh_items through their source field.
            int src = 0;
            foreach (var sh in context.sh_items)
            {
                sh.item.source = src;
                src++;
                context.Sheets.Add(sh.item);
            }
            src = 0;
            for (int j = 0; j < context.part_items.Count; j++)
            {
                // Each part item is added once per unit of its quantity. With quantities 2 and 1,
                // the sources are 0, 1 and 2, and PolygonsPar becomes 0, 0, 1.
                for (int q = context.part_items[j].qnt; q > 0; q--)
                {
                    // The source is set on the item just before Background.clone is called, and
                    // the counter continues across all parts.
                    context.part_items[j].item.source = src;
                    src++;
                    NFP clone = Background.clone(context.part_items[j].item);
                    context.Polygons.Add(clone);
                    context.PolygonsPar.Add(j);
                }
            }

            // Form1 receives the context by reference; the flag passed here is true, while
            // ShowResult passes false.
            Form1 formInterface = new Form1(ref context, true);

            // The dialog is shown again after each clear action. Code 1 draws the result and ends,
            // 2 clears the output layer, 3 erases the entities drawn so far, and any other value
            // ends.
            while (true)
            {
                formInterface.ShowDialog();

                if (formInterface.ReturnValue1 == 1) //запуск раскроя
                {
                    doc.Editor.WriteMessage("\n Sheets count - " + context.Sheets.Count.ToString());
                    doc.Editor.WriteMessage("\n Polygons count - " + context.Polygons.Count.ToString());
                    //формирование раскроя на листах
                    var id = Utils.LayersHelper.createLayer(MyPlugin.Config2.gsnesting_layer);
                    for (int j = 0; j < context.Polygons.Count; j++)
                    {
                        var p = context.Polygons[j];
                        // Only polygons that were placed are drawn; the others are ignored.
                        if (p.fitted)
                        {
                            // PolygonsPar leads back to the part item, whose source entities are
                            // copied.
                            var oids = context.part_items[context.PolygonsPar[j]].objectIds;
                            if (MyPlugin.Config2.copyOriginals)
                            {
                                // The offset is the part position relative to its sheet. For
                                // example, a part at (120, 30) on a sheet at (100, 0) moves by
                                // (20, 30), and a rotation of 90 degrees becomes pi/2 radians.
                                copyEnt(id, oids, -p.sheet.x + p.x, -p.sheet.y + p.y, Math.PI * (p.rotation / 180d), 
                                    ref context.current_all_oids);
                            }
                            else
                            {
                                // Without copying, the part is drawn as a closed polyline from its
                                // polygon points.
                                var pts = p.Points;
                                var l = new List<Point2d>();
                                foreach (var pt in pts)
                                    l.Add(new Point2d(pt.x, pt.y));
                                AddLightweightPolyline(id, l, -p.sheet.x + p.x, -p.sheet.y + p.y, Math.PI * (p.rotation / 180d),
                                    ref context.current_all_oids);

                                // Child contours are drawn with the same offset and rotation as
                                // their outer contour, so holes stay in place.
                                if (p.children != null)
                                    foreach (var p2r in p.children)
                                    {
                                        var p2 = p2r.Points;
                                        var l2 = new List<Point2d>();
                                        foreach (var pt in p2)
                                            l2.Add(new Point2d(pt.x, pt.y));
                                        AddLightweightPolyline(id, l2, -p.sheet.x + p.x, -p.sheet.y + p.y, Math.PI * (p.rotation / 180d),
                                            ref context.current_all_oids);
                                    }
                            }
                        }
                    }
                    // Ends the loop after drawing once.
                    break;
                }
                if (formInterface.ReturnValue1 == 2)//очистка результата работы
                {
                    string layerName = MyPlugin.Config2.gsnesting_layer;
                    string s = string.Format(Properties.Resources.warn_layer_erase, layerName);
                    // The message built from warn_layer_erase and the layer name is passed to
                    // DeleteAllEntitiesOnLayer together with the title.
                    Utils.DrawsHelper.DeleteAllEntitiesOnLayer(layerName, s, "GSNesting");
                    continue;
                }
                if (formInterface.ReturnValue1 == 3)// очистка контуров листов без вычисления
                {
                    // Erases exactly the entities recorded while drawing, then empties the list so
                    // they are not erased twice.
                    Utils.DrawsHelper.DeleteAllEntities(context.current_all_oids);
                    context.current_all_oids.Clear();
                    continue;
                }
                break;
            }
        }

        //метод копирования
        private void copyEnt(ObjectId layerId, List<ObjectId> ids, double dx,double dy,double rot, 
            ref List<ObjectId> all_oids
            )
        {
            // Clones each non-null source entity into the current space, rotates it about the
            // origin, shifts it by (dx, dy) and records the new id.
            Document doc = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                // Opened for write because the clones are appended to it.
                BlockTableRecord currentSpace = tran.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                foreach (var id in ids)
                {
                    if (!id.IsNull)
                    {
                        // The source is opened for read and cloned in memory; the clone is then
                        // appended as a new entity.
                        Entity newEnt = ((Entity)tran.GetObject(id, OpenMode.ForRead)).Clone() as Entity;
                        currentSpace.AppendEntity(newEnt);
                        
                        // Will rotate entity about the origin of the UCS and located in view plane
                        newEnt.TransformBy(Matrix3d.Rotation(rot, 
                            doc.Editor.CurrentUserCoordinateSystem.CoordinateSystem3d.Zaxis, new Point3d(0, 0, 0)));
                        // Will move entity by dx, dy
                        newEnt.TransformBy(Matrix3d.Displacement(new Point3d(0, 0, 0).GetVectorTo(new Point3d(dx, dy, 0))));

                        // With a null layer id the clone keeps its original layer.
                        if (!layerId.IsNull)
                            newEnt.LayerId = layerId;

                        // Registers the new entity with the transaction so it is committed with
                        // it.
                        tran.AddNewlyCreatedDBObject(newEnt, true);

                        // Recorded so the erase choice in the dialog can remove it.
                        all_oids.Add(newEnt.ObjectId);
                    }
                }
                tran.Commit();
            }
        }

        //метод отображения результата раскроя
        [CommandMethod("GSNestingGroup", "GSNestingResult", CommandFlags.Modal)]
        [Obfuscation(Exclude = false, Feature = "rename")]
        public void ShowResult()
        {
            // Shows the last result in Form1 without rebuilding Sheets and Polygons, so it works
            // on whatever lists context holds from the previous run.
            var doc = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            //проверка объектов
            if (context.sh_items.Count < 1)
            {
                doc.Editor.WriteMessage(Properties.Resources.no_sheets);
                return;
            }
            if (context.part_items.Count < 1)
            {
                doc.Editor.WriteMessage(Properties.Resources.no_parts);
                return;
            }

            // The flag passed here is false, unlike RunNesting.
            Form1 formInterface = new Form1(ref context, false);

            while (true)
            {
                formInterface.ShowDialog();
                if (formInterface.ReturnValue1 == 1) //запуск раскроя
                {
                    // Drawing follows the same rules as in RunNesting: fitted polygons only,
                    // shifted relative to the sheet and rotated about the origin.
                    doc.Editor.WriteMessage("\n count - " + context.Polygons.Count.ToString());
                    //формирование раскроя на листах
                    var id = Utils.LayersHelper.createLayer(MyPlugin.Config2.gsnesting_layer);
                    for (int j = 0; j < context.Polygons.Count; j++)
                    {
                        var p = context.Polygons[j];
                        if (p.fitted)
                        {
                            var oids = context.part_items[context.PolygonsPar[j]].objectIds;
                            if (MyPlugin.Config2.copyOriginals)
                            {
                                copyEnt(id, oids, -p.sheet.x + p.x, -p.sheet.y + p.y, Math.PI * (p.rotation / 180d), 
                                    ref context.current_all_oids);
                            }
                            else
                            {
                                var pts = p.Points;
                                var l = new List<Point2d>();
                                foreach (var pt in pts)
                                    l.Add(new Point2d(pt.x, pt.y));
                                AddLightweightPolyline(id, l, -p.sheet.x + p.x, -p.sheet.y + p.y, Math.PI * (p.rotation / 180d),
                                    ref context.current_all_oids);

                                if (p.children != null)
                                    foreach (var p2r in p.children)
                                    {
                                        var p2 = p2r.Points;
                                        var l2 = new List<Point2d>();
                                        foreach (var pt in p2)
                                            l2.Add(new Point2d(pt.x, pt.y));
                                        AddLightweightPolyline(id, l2, -p.sheet.x + p.x, -p.sheet.y + p.y, Math.PI * (p.rotation / 180d),
                                            ref context.current_all_oids);
                                    }
                            }
                        }
                    }
                    break;
                }
                if (formInterface.ReturnValue1 == 2)//очистка слоя
                {
                    string layerName = MyPlugin.Config2.gsnesting_layer;
                    string s = string.Format(Properties.Resources.warn_layer_erase, layerName);
                    Utils.DrawsHelper.DeleteAllEntitiesOnLayer(layerName, s, "GSNesting");
                    continue;
                }
                if (formInterface.ReturnValue1 == 3)// очистка контуров листов без вычисления
                {
                    Utils.DrawsHelper.DeleteAllEntities(context.current_all_oids);
                    context.current_all_oids.Clear();
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Создает полилинию в пространстве модели
        /// </summary>
        /// <param name="layerId">Идентификатор слоя</param>
        /// <param name="pts">Вершины</param>
        /// <param name="dx">отступ Х</param>
        /// <param name="dy">отступ У</param>
        /// <param name="rot">вращение</param>
        public static void AddLightweightPolyline(ObjectId layerId, List<Point2d> pts,
            double dx, double dy, double rot,
            ref List<ObjectId> all_oids
        )
        {
            // Adds a closed polyline to model space, rotated about the origin and then shifted by
            // (dx, dy), and records its id; copyEnt writes to the current space instead.
            Document doc = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tran.GetObject(db.BlockTableId,
                        OpenMode.ForRead) as BlockTable;

                BlockTableRecord btr = tran.GetObject(bt[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite) as BlockTableRecord;

                using (Polyline pl = new Polyline())
                {
                    foreach (var pt in pts)
                    {
                        // Each vertex is inserted at index 0, so the polyline stores the points in
                        // reverse order; the closed shape is the same.
                        pl.AddVertexAt(0, pt, 0, 0, 0);
                    }

                    // Appended before the transforms; closing joins the last vertex to the first.
                    btr.AppendEntity(pl);
                            // Will rotate entity about the origin of the UCS and located in view plane
                    pl.Closed = true;
                    // Rotation about the UCS Z axis through the origin, then displacement, as in
                    // copyEnt.
                    pl.TransformBy(Matrix3d.Rotation(rot, doc.Editor.CurrentUserCoordinateSystem.CoordinateSystem3d.Zaxis
                        , new Point3d(0, 0, 0)));
                    // Will move entity by dx, dy
                    pl.TransformBy(Matrix3d.Displacement(new Point3d(0, 0, 0).GetVectorTo(new Point3d(dx,dy,0))));
                    
                    // A null layer id leaves the polyline on the current default layer.
                    if (!layerId.IsNull)
                        pl.LayerId = layerId;

                    tran.AddNewlyCreatedDBObject(pl, true);

                    // The id is recorded for later erasing by the caller.
                    all_oids.Add(pl.ObjectId);
                }
                tran.Commit();
            }
        }

        /// <summary>
        /// Открыть окно выбора Листов и деталей для раскроя
        /// </summary>
        [CommandMethod("GSNestingGroup", "GSNestingProject", CommandFlags.Modal)]
        public void GSNestingProject()
        {
            // The project form stays open in a loop. Codes 1 to 4 run the matching add command and
            // then refresh the form, and any other code closes it.
            Form_Project frm = new Form_Project(ref context);

            while (true)
            {
                frm.ShowDialog();
                if (frm.ReturnValue1 == 1)
                {
                    // The sheet count before AddSheet tells addSheets where new entries start.
                    var c = context.sh_items.Count;
                    AddSheet();
                    frm.addSheets(c);
                    continue;
                }
                if (frm.ReturnValue1 == 2)
                {
                    // The part count is taken before the call, so addParts receives the index from
                    // which new parts start.
                    var c = context.part_items.Count;
                    AddParts();
                    frm.addParts(c);
                    continue;
                }
                if (frm.ReturnValue1 == 3)
                {
                    var c = context.part_items.Count;
                    AddPart();
                    frm.addParts(c);
                    continue;
                }
                if (frm.ReturnValue1 == 4)
                {
                    // Same count-before-call pattern, for parts loaded from files.
                    var c = context.part_items.Count;
                    AddPartsFromFiles();
                    frm.addParts(c);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Открыть окно настроек
        /// </summary>
        [CommandMethod("GSNestingGroup", "GSNestingConfig", CommandFlags.Modal)]
        public void GSNestingConfig()
        {
            // Opens the settings dialog modally; nothing is read back here.
            Form_Settings frm = new Form_Settings();

            frm.ShowDialog();
        }
        /// <summary>
        /// Открыть окно со сведениями о программе
        /// </summary>
        [CommandMethod("GSNestingGroup", "GSNestingAbout", CommandFlags.Modal)]
        public void GSNestingAbout()
        {
            // Opens the about dialog modally.
            Form_About frm = new Form_About();

            frm.ShowDialog();
        }


        // This function adds an AcDbPolyline to the drawing
        [CommandMethod("AddL")]
        public static void AddL()
        {
            // Draws a fixed three-point closed polyline at the origin with no rotation.
            var db = Gssoft.Gscad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // Define the vertices of our Polyline
            var pts = new List<Point2d> {
                new Point2d(4, 2),
                new Point2d(6, 4),
                new Point2d(12, 7)
            };

            List<ObjectId> oids = new List<ObjectId>();
            // With a null layer id the layer is left unchanged, and the collected id is not used
            // afterwards.
            AddLightweightPolyline(ObjectId.Null, pts, 0, 0, 0, ref oids);
        }

        [CommandMethod("XXX")]
        public void SaveConfig()
        {
            // Writes the current plugin settings through Config2.SaveSettings.
            MyPlugin.Config2.SaveSettings();
        }
    }


}
