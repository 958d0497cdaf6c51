/*
 * Connects a nesting context to the open drawing. Commands add random rectangular parts and a
 * fixed rectangle sheet to one shared context. ShowForm hands that context to a modal dialog, then
 * draws each polygon the dialog leaves as a closed lightweight polyline, placed by its rotation
 * and offset through AddLightweightPolyline. Other commands copy selected objects by a picked
 * displacement. The rest load or unload the nesting menu by queuing command strings to the active
 * document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DeepNestLib;
using Gssoft.Gscad.ApplicationServices;
using Gssoft.Gscad.ApplicationServices.Core;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;
using Gssoft.Gscad.Geometry;
using Gssoft.Gscad.Runtime;

using static MyPlugin;
using static MyPlugin.Config2;
using Application = Gssoft.Gscad.ApplicationServices.Core.Application;

namespace NestingApp
{
    [System.Reflection.Obfuscation(Exclude = false, Feature = "rename", ApplyToMembers = false)]
    public class NestingCommands
    {
        /// <summary>
        /// Parts and sheets are held by the shared context, so AddRandomRectangles and
        /// AddRectangleSheet build up that one state.
        /// </summary>
        private List<NFP> polygons => context.Polygons;

        /// <summary>
        /// Created with the instance, so commands run on the same NestingCommands object share its
        /// parts and sheets: AddRectangleSheet and AddRectangles add to it, and ShowForm passes it
        /// to the dialog.
        /// </summary>
        public NestingContext context = new NestingContext2();

        public NestingCommands()
        {
        }

        /// <summary>
        /// Both SS and SSS run this method.
        /// </summary>
        [CommandMethod("NestingGroup", "SS", CommandFlags.Modal)]
        [CommandMethod("NestingGroup", "SSS", CommandFlags.Modal)]
        [System.Reflection.Obfuscation(Exclude = false, Feature = "rename")]
        public void ShowForm()
        {
            Form1 form = new Form1(context);
            // ShowDialog blocks until the dialog closes, so the polygons read below are the ones
            // left in the form's context at that point.
            form.ShowDialog();
            var editor = Application.DocumentManager.MdiActiveDocument.Editor;

            editor.WriteMessage("\n count - " +
                                form.context.Polygons.Count);


            foreach (var polygon in form.context.Polygons)
            {
                var points = new List<Point2d>();

                foreach (var svgPoint in polygon.Points)
                {
                    // Points are copied unchanged in the polygon's own coordinates; rotation and
                    // offset are applied later, when the polyline is drawn.
                    points.Add(new Point2d(svgPoint.x, svgPoint.y));
                }


                // Converts degrees to radians; for example, a rotation of 90 gives PI * 0.5, about
                // 1.5708.
                AddLightweightPolyline(points, polygon.x, polygon.y,
                    Math.PI * (polygon.rotation / 180));
            }

            // A form shown with ShowDialog is not disposed when it closes, so it is closed and
            // disposed here after drawing.
            form.Close();
            form.Dispose();
        }

        /// <summary>
        /// Draws pts as one closed polyline in the active document's model space, rotated by rot
        /// radians about the origin and then moved by (dx, dy). Each call opens and commits its own
        /// transaction.
        /// </summary>
        public static void AddLightweightPolyline(List<Point2d> pts, double dx, double dy, double rot)
        {
            // get the current document and database
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            // start a transaction
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // open the Block table for read
                BlockTable acBlkTbl;
                acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                // open the Block table record Model space for write
                BlockTableRecord acBlkTblRec;
                acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                // create a lightweight polyline
                using (Polyline acPoly = new Polyline())
                {
                    // set the vertices of the polyline
                    foreach (var point2d in pts)
                    {
                        // Each vertex is inserted at index 0, so the points end up in reverse
                        // order. A, B, C becomes C, B, A, which is the same closed outline wound
                        // the other way.
                        acPoly.AddVertexAt(0, point2d, 0, 0, 0);
                    }

                    // The entity is in model space before it is closed and transformed, and it is
                    // registered with the transaction at the end.
                    acBlkTblRec.AppendEntity(acPoly);

                    acPoly.Closed = true;

                    var ucs = acDoc.Editor.CurrentUserCoordinateSystem;
                    var ecs = ucs.CoordinateSystem3d;

                    // Rotation comes before displacement, so the shape turns about its own local
                    // origin, around the current UCS Z axis. For example, a local point (10, 0)
                    // with rot = PI/2 becomes (0, 10), and dx = 100 then moves it to (100, 10).
                    acPoly.TransformBy(Matrix3d.Rotation(rot,
                        ecs.Zaxis
                        , new Point3d(0, 0, 0)));

                    Point3d _origin = new Point3d(0, 0, 0);
                    // The vector from the origin to (dx, dy, 0) is just (dx, dy, 0).
                    Vector3d direction = _origin.GetVectorTo(new Point3d(dx, dy, 0));
                    acPoly.TransformBy(Matrix3d.Displacement(direction));

                    // add the new object to the transaction
                    acTrans.AddNewlyCreatedDBObject(acPoly, true);
                }

                // save the new object to the database
                acTrans.Commit();
            }
        }

        [CommandMethod("Test", "AA2", CommandFlags.Modal)]
        [System.Reflection.Obfuscation(Exclude = false, Feature = "rename")]
        public void AddRectangleSheet()
        {
            var sheets = new List<Sheet>();
            var source = context.GetNextSheetSource();

            var rect = new RectangleSheet
            {
                Name = "rectSheet111",
                Height = 1200.0,
                Width = 3000.0
            };
            rect.Rebuild();

            sheets.Add(rect);

            foreach (var sheet in sheets)
            {
                sheet.source = source;
                context.Sheets.Add(sheet);
            }

            // Runs once, after all new sheets are in the context.
            context.ReorderSheets();
        }

        /// <summary>
        /// Adds seven rectangles with x in 100..2099, y in 0..1999, width in 10..69 and height in
        /// 5..64.
        /// </summary>
        private void AddRandomRectangles()
        {
            int num = 7;
            Random rnd = new Random();
            for (int i = 0; i < num; i++)
            {
                int x = rnd.Next(2000) + 100;
                int y = rnd.Next(2000);
                int width = rnd.Next(60) + 10;
                int height = rnd.Next(60) + 5;

                var nfp = new NFP();

                var source = 0;
                // The new source is one past the current maximum, and an empty list starts at 0.
                // Sources 0, 1 and 4 give 5. The maximum is taken before the new part is added, so
                // its unset source is not read.
                if (polygons.Any())
                {
                    source = polygons.Max(z => z.source.Value) + 1;
                }
                polygons.Add(nfp);
                nfp.source = source;
                nfp.x = x;
                nfp.y = y;

                // Points start empty, so the four corners (0,0), (w,0), (w,h), (0,h) are the whole
                // outline, in local coordinates placed by x and y.
                nfp.Points = new SvgPoint[0];

                nfp.AddPoint(new SvgPoint(0, 0));
                nfp.AddPoint(new SvgPoint(width, 0));
                nfp.AddPoint(new SvgPoint(width, height));
                nfp.AddPoint(new SvgPoint(0, height));
            }
        }


        [CommandMethod("Test", "AArect", CommandFlags.Modal)]
        [System.Reflection.Obfuscation(Exclude = false, Feature = "rename")]
        public void AddRectangles()
        {
            AddRandomRectangles();
        }



        /// <summary>
        /// Draws a closed triangle through three fixed points, with no rotation or offset.
        /// </summary>
        [CommandMethod("AddL")]
        public static void AddL()
        {
            AddLightweightPolyline(new List<Point2d>()
            {
                new Point2d(4, 2),
                new Point2d(6, 4),
                new Point2d(12, 7)
            }, 0,0, 0);
        }

        /// <summary>
        /// Registers AAA with an empty body, so running it changes nothing.
        /// </summary>
        [CommandMethod("AAA")]
        public void EmptyCommand()
        {
        }

        /// <summary>
        /// Copies the selected objects from a base point to a destination point. If any of the
        /// three prompts does not return OK, the command ends with nothing changed.
        /// </summary>
        [CommandMethod("CMD")]
        public static void Cmd()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptSelectionResult selectionRes = ed.GetSelection();

            if (selectionRes.Status != PromptStatus.OK)
                return;

            PromptPointOptions prOpts = new PromptPointOptions(
                "\nSpecify base point: "
            );
            PromptPointResult pr = ed.GetPoint(prOpts);

            if (pr.Status != PromptStatus.OK)
                return;

            Point3d ptOrigin = pr.Value;
            prOpts.Message = "\nSpecify destination point: ";
            // With a base point set, the second prompt draws a rubber-band line from the first
            // pick.
            prOpts.UseBasePoint = true;
            prOpts.BasePoint = ptOrigin;
            pr = ed.GetPoint(prOpts);

            if (pr.Status != PromptStatus.OK)
                return;

            Point3d pt2 = pr.Value;
            // Picked points are in UCS coordinates, so the vector between them is turned into
            // world coordinates before building the displacement. Base (0,0) and destination
            // (10,5) give a move of (10,5) in the UCS.
            Matrix3d mt = Matrix3d.Displacement(
                ptOrigin.GetVectorTo(pt2).TransformBy(ed.CurrentUserCoordinateSystem)
            );


            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var idList = new ObjectIdCollection(selectionRes.Value.GetObjectIds());
                var pairs = new IdMapping();
                // Clones into the current space; the mapping then holds original-to-clone id
                // pairs.
                db.DeepCloneObjects(idList, db.CurrentSpaceId, pairs, false);


                foreach (IdPair item in pairs)
                {
                    // Pairs that were not cloned are also in the mapping, and they are skipped.
                    if (item.IsCloned)
                    {
                        // The as-cast gives null for a cloned object that is not an Entity, which
                        // is not moved.
                        Entity ent = tr.GetObject(item.Value, OpenMode.ForWrite) as Entity;

                        ent?.TransformBy(mt);
                    }

                }

                tr.Commit();

            }
        }



        /// <summary>
        /// Like CMD, but copies only the first selected object, using Clone instead of a deep
        /// clone.
        /// </summary>
        [CommandMethod("CMD2")]
        public static void Cmd2()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
        
            Editor ed = doc.Editor;

            PromptSelectionResult selectionRes = ed.GetSelection();

            if (selectionRes.Status != PromptStatus.OK)
                return;

            PromptPointOptions prOpts = new PromptPointOptions(
                "\nSpecify base point: "
            );
            PromptPointResult pr = ed.GetPoint(prOpts);

            if (pr.Status != PromptStatus.OK)
                return;

            Point3d ptOrigin = pr.Value;
            prOpts.Message = "\nSpecify destination point: ";
            prOpts.UseBasePoint = true;
            prOpts.BasePoint = ptOrigin;
            pr = ed.GetPoint(prOpts);

            if (pr.Status != PromptStatus.OK)
                return;

            Point3d pt2 = pr.Value;
            Matrix3d mt = Matrix3d.Displacement(
                ptOrigin.GetVectorTo(pt2).TransformBy(ed.CurrentUserCoordinateSystem)
            );


            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var space = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

                var idList = new ObjectIdCollection(selectionRes.Value.GetObjectIds());

                // Clone gives a copy that is not in the database, so it has to be appended to the
                // space and registered with the transaction before commit.
                var newEnt =
                    (tr.GetObject(idList[0], OpenMode.ForRead) as Entity).Clone() as Entity;

                newEnt.TransformBy(mt);
                space.AppendEntity(newEnt);
                tr.AddNewlyCreatedDBObject(newEnt, true);
                tr.Commit();
            }
        }

        /// <summary>
        /// Queues MENUUNLOAD for the nesting menu group to the active document's command line.
        /// </summary>
        [CommandMethod("MNU0")]
        public static void UnloadNestingMenu()
        {
                 var doc = 
                  Application.DocumentManager.MdiActiveDocument; // Gets the current document object

                doc.SendStringToExecute("(command \"_.MENUUNLOAD\" \"GSNesting\") ", false, false, false);
        }



        [CommandMethod("GSNESTINGMENU")]
        public static void LoadNestingMenu()
        {
            var fileName = "gstarGSNesting.cuix";
            var fileName2 = "gstarGSNesting pol.cuix";

            if (!Directory.Exists(SettingsFolder))
                Directory.CreateDirectory(SettingsFolder);

            var p = Path.Combine(SettingsFolder, fileName);
            var p2 = Path.Combine(SettingsFolder, fileName2);

            // A file is copied from its ".0" template in the module folder only when missing, so
            // an existing copy in the settings folder is kept.
            if (!File.Exists(p))
            {
                File.Copy(Path.Combine(_modulepath, fileName + ".0"), p);
            }

            if (!File.Exists(p2))
            {
                File.Copy(Path.Combine(_modulepath, fileName2 + ".0"), p2);
            }

            // The menu is loaded only if both files are present.
            if (!File.Exists(p2) || !File.Exists(p))
                return;

            // CMDECHO is saved and set to 0 so the queued commands do not echo. It is restored by
            // the setvar at the end of the queued string, which runs after this method has
            // returned.
            var cmdEcho = Application.GetSystemVariable("CMDECHO");
            Application.GetSystemVariable("NOMUTT");

            Application.SetSystemVariable("CMDECHO", 0);

            var doc = Application.DocumentManager
                .MdiActiveDocument; // Gets the current document object
            // Unloads any loaded copy of the group before the load below is queued.
            doc.SendStringToExecute("(command \"_.MENUUNLOAD\" \"GSNesting\") ", false, false, false);

            // The second file is picked only when ilang is exactly "pl-PL"; any other value picks
            // the first.
            var pa = ilang != "pl-PL" ? fileName : fileName2;

            pa = Path.Combine(SettingsFolder, pa);

            // Backslashes are doubled because a backslash starts an escape inside a LISP string;
            // C:\a\b becomes C:\\a\\b.
            doc.SendStringToExecute("(command \"_.MENULOAD\" \""
                                    + pa.Replace(@"\",@"\\")
                                    + "\")"
                                    + "(setvar \"CMDECHO\" " + cmdEcho + ")"
                                    + "(princ) "
                , false, false, false);
        }

    }

}
