/*
 * Drives the nesting window end to end: each test feeds a command script to a Session and answers
 * the windows that open with steps built from Quantity, AfterNest and Ui.Click. It then reads the
 * drawing back through Session.Drawn and checks the boxes that Extent computes. Steps run in
 * order, one per showing of a window, and a step that returns false is tried again on the next
 * timer tick, which is how AfterNest waits for the nesting to progress. The one test that changes
 * MyPlugin.Config2.copyOriginals sets it back in a finally block.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Gssoft.Gscad.DatabaseServices;
using Xunit;
using Application = Gssoft.Gscad.ApplicationServices.Core.Application;

namespace NestingApp.Tests
{
    public class NestingWindowTests
    {
        /// <summary>
        /// Layer that placed copies are expected on; the Session.Drawn filters below match it by
        /// exact name, while the case test shows that Apply reuses a layer whose name differs only
        /// in case.
        /// </summary>
        private const string Layer = "GSNesting_Details";

        // A 1000 x 500 sheet at (5000, 0); a 200 x 100 rectangle 3 times and a circle of radius 60.
        private static readonly string[] SheetAndParts =
        {
            "PLINE C 5000,0 6000,0 6000,500 5000,500", "GSNestingSheet", "6",
            "PLINE C 0,0 200,0 200,100 0,100", "GSNestingAdd1N", "7", "CIRCLE 0,300 60", "GSNestingAdd", "8"
        };

        /// <summary>
        /// Answers the quantity window that GSNestingAdd1N opens. The result of Click is always
        /// true, so the step is used up on its first try.
        /// </summary>
        private static Func<Form, bool> Quantity(int qnt)
        {
            return f =>
            {
                // Find uses Single, so it throws unless exactly one control on the form has this
                // name.
                Ui.Find<NumericUpDown>(f, "numericQnt").Value = qnt;
                return Ui.Click("buttonOK")(f);
            };
        }

        // Waits for the nest to run, then clicks.
        private static Func<Form, bool> AfterNest(string button)
        {
            // The && short-circuits, so the button is not clicked before the context reports two
            // iterations; until then the step returns false and is retried every tick.
            return f => ((Form1)f).context.Iterations >= 2 && Ui.Click(button)(f);
        }

        /// <summary>
        /// Returns the box as [minX, minY, maxX, maxY]. For example, the circle at (0,300) with
        /// radius 60 gives [-60, 240, 60, 360]. Any entity that is not a Circle is cast to
        /// Polyline, and only its vertices count, so arc bulges are not included. The
        /// MaxValue/MinValue seed is replaced by the first vertex.
        /// </summary>
        private static double[] Extent(Entity e)
        {
            var pts = e is Circle c
                ? new[] { c.Center.X - c.Radius, c.Center.Y - c.Radius, c.Center.X + c.Radius, c.Center.Y + c.Radius }
                : Enumerable.Range(0, ((Polyline)e).NumberOfVertices).Select(((Polyline)e).GetPoint2dAt)
                    .Aggregate(new[] { double.MaxValue, double.MaxValue, double.MinValue, double.MinValue },
                        (b, p) => new[] { Math.Min(b[0], p.X), Math.Min(b[1], p.Y), Math.Max(b[2], p.X), Math.Max(b[3], p.Y) });
            return pts;
        }

        [Fact]
        public void GSNesting_says_when_there_are_no_sheets_or_no_parts()
        {
            // The first GSNesting runs on an empty drawing, and RR runs after a sheet exists but
            // before any part, so between them both messages must appear.
            var output = new Session("GSNesting", "PLINE C 0,0 10,0 10,10", "GSNestingSheet", "6", "RR").Run();

            Assert.Contains("No sheets to nest on: add sheets first.", output);
            Assert.Contains("No parts to nest: add parts first.", output);
        }

        [Fact]
        public void GSNesting_draws_a_copy_of_every_placed_part_inside_its_sheet()
        {
            // GSNesting comes last, so the window opens only after the sheet and the parts exist.
            var s = new Session(SheetAndParts.Concat(new[] { "GSNesting" }).ToArray());
            s.Run(Quantity(3), AfterNest("buttonApply"));

            var drawn = Session.Drawn("LWPOLYLINE", Layer).Concat(Session.Drawn("CIRCLE", Layer)).ToList();
            // Three copies of the rectangle plus the one circle.
            Assert.Equal(4, drawn.Count);
            var boxes = drawn.Select(Extent).ToList();
            // Every box must lie within the sheet's 5000..6000 by 0..500, with a 1e-6 tolerance.
            Assert.All(boxes, b => Assert.True(b[0] >= 5000 - 1e-6 && b[1] >= -1e-6 && b[2] <= 6000 + 1e-6 && b[3] <= 500 + 1e-6));
            // Each pair of boxes must be separated along x or y, and touching edges are allowed.
            // Boxes that are disjoint imply shapes that are disjoint, so this check is stricter
            // than actual overlap.
            for (int i = 0; i < 4; i++)
                for (int j = i + 1; j < 4; j++)
                    Assert.True(boxes[i][2] <= boxes[j][0] + 1e-6 || boxes[j][2] <= boxes[i][0] + 1e-6
                        || boxes[i][3] <= boxes[j][1] + 1e-6 || boxes[j][3] <= boxes[i][1] + 1e-6);
            // The originals stay on layer 0: the sheet outline, the rectangle and the circle.
            Assert.Equal(3, Session.Drawn("LWPOLYLINE", "0").Count + Session.Drawn("CIRCLE", "0").Count);
        }

        [Fact]
        public void The_window_buttons_draw_erase_what_was_drawn_and_clear_the_layer_after_asking()
        {
            var s = new Session(SheetAndParts.Concat(new[] { "GSNesting", "GSNesting", "GSNesting" }).ToArray());
            // Wraps a step so that the count on the layer is asserted on the same tick, just
            // before the wrapped click.
            Func<int, Func<Form, bool>, Func<Form, bool>> expect = (count, then) => f =>
            {
                Assert.Equal(count, Session.Drawn("LWPOLYLINE", Layer).Count + Session.Drawn("CIRCLE", Layer).Count);
                return then(f);
            };
            // After "No" the four drawn entities must still be there; after "Yes" the layer must
            // be empty before Close.
            s.Run(Quantity(3), AfterNest("buttonApply"),
                AfterNest("buttonEraseDrawn"), expect(0, Ui.Click("buttonApply")),
                Ui.Click("buttonClearLayer"), Ui.Click("No"), expect(4, Ui.Click("buttonClearLayer")), Ui.Click("Yes"),
                expect(0, Ui.Click("buttonClose")));
        }

        // A sheet and a part for a drawing whose handle 6 is taken by a layer added first.
        private static readonly string[] OnePart =
        {
            "PLINE C 5000,0 6000,0 6000,500 5000,500", "PLINE C 0,0 200,0 200,100 0,100", "GSNestingSheet", "7", "GSNestingAdd", "8"
        };

        /// <summary>
        /// Called before s.Run, so the layer record is created before any scripted entity and takes
        /// the handle that OnePart's comment refers to.
        /// </summary>
        private static ObjectId AddLayer(string name, bool erased)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var record = new LayerTableRecord { Name = name };
                ((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite)).Add(record);
                tr.AddNewlyCreatedDBObject(record, true);
                // An erased record is still left in the layer table, which is what the
                // erased-layer test relies on.
                record.Erase(erased);
                tr.Commit();
                return record.ObjectId;
            }
        }

        [Fact]
        public void Apply_draws_on_the_layer_that_exists_under_the_name_in_another_case()
        {
            var s = new Session(OnePart.Concat(new[] { "GSNesting" }).ToArray());
            // The record's name differs from Layer only in case, and it must exist before the run
            // so that Apply finds it.
            var layer = AddLayer(Layer.ToUpperInvariant(), false);
            s.Run(AfterNest("buttonApply"));

            // Drawn keeps drawing order, so the last polyline is the copy made by Apply, not one
            // of the originals.
            Assert.Equal(layer, Session.Drawn("LWPOLYLINE").Last().LayerId);
        }

        [Fact]
        public void An_erased_layer_record_stops_neither_drawing_nor_clearing_the_layer()
        {
            var s = new Session(OnePart.Concat(new[] { "GSNesting", "GSNesting" }).ToArray());
            // Leaves an erased record in the layer table while Apply and Clear layer do their
            // work.
            AddLayer("Purged", true);
            s.Run(AfterNest("buttonApply"), f =>
            {
                Assert.Single(Session.Drawn("LWPOLYLINE", Layer));
                return Ui.Click("buttonClearLayer")(f);
            }, Ui.Click("Yes"), Ui.Click("buttonClose"));

            Assert.Empty(Session.Drawn("LWPOLYLINE", Layer));
        }

        [Fact]
        public void Without_copyOriginals_outlines_and_holes_are_drawn_and_unplaced_parts_are_not()
        {
            // The rectangle and circle 7 and 8 join into one part with a hole. The 3000-wide strip
            // cannot fit on the 1000-wide sheet, so it stays unplaced.
            var s = new Session("PLINE C 5000,0 6000,0 6000,500 5000,500", "GSNestingSheet", "6",
                "PLINE C 0,0 200,0 200,100 0,100", "CIRCLE 100,50 20", "GSNestingAdd1", "7 8",
                "PLINE C 0,0 3000,0 3000,10 0,10", "GSNestingAdd", "9", "GSNesting");
            MyPlugin.Config2.copyOriginals = false;
            try
            {
                s.Run(AfterNest("buttonApply"));
            }
            finally
            {
                // Restored even when Run throws, because the value is static and shared with the
                // other tests.
                MyPlugin.Config2.copyOriginals = true;
            }

            var drawn = Session.Drawn("LWPOLYLINE", Layer).Cast<Polyline>().ToList();
            // Only the part's outline and its hole are drawn; the unplaced strip is not.
            Assert.Equal(2, drawn.Count);
            Assert.All(drawn, p => Assert.True(p.Closed));
            Assert.Equal(4, drawn[0].NumberOfVertices);
            // The hole comes back as a polyline whose vertex width is the circle's diameter, 2 ×
            // 20 = 40, with precision 0 allowing for flattening.
            Assert.Equal(40, Extent(drawn[1])[2] - Extent(drawn[1])[0], 0);
            Assert.Empty(Session.Drawn("CIRCLE", Layer));
        }

        [Fact]
        public void GSNestingResult_shows_the_last_placement_and_draws_it_again()
        {
            var s = new Session(SheetAndParts.Concat(new[] { "GSNesting", "GSNestingResult" }).ToArray());
            int iterations = -1;
            s.Run(Quantity(3), AfterNest("buttonApply"), f =>
            {
                // The result window's context still holds the nesting run by the earlier
                // GSNesting.
                iterations = ((Form1)f).context.Iterations;
                return Ui.Click("buttonApply")(f);
            });

            Assert.True(iterations >= 2);
            var first = Session.Drawn("LWPOLYLINE", Layer).Select(Extent).ToList();
            // Two draws of the three rectangles give six; the circle is excluded by the LWPOLYLINE
            // filter.
            Assert.Equal(6, first.Count);
            // The second three boxes equal the first three in the same order, so GSNestingResult
            // redraws the same placement.
            Assert.Equal(first.Take(3), first.Skip(3));
        }

        [Fact]
        public void SS_nests_the_test_sheet_and_rectangles_and_draws_their_outlines()
        {
            var s = new Session("AA2", "AArect", "SS");
            var output = s.Run(f =>
            {
                // Start is clicked only while the button reads "Start", so a retry after the text
                // has changed does not click it again.
                if (Ui.Find<Button>(f, "buttonStart").Text == "Start")
                    Ui.Click("buttonStart")(f);
                return AfterNest("buttonClose")(f);
            });

            Assert.Contains("count - 7", output);
            var drawn = Session.Drawn("LWPOLYLINE").Select(Extent).ToList();
            Assert.Equal(7, drawn.Count);
            // Every outline must lie within 0..3000 by 0..1200.
            Assert.All(drawn, b => Assert.True(b[0] >= -1e-6 && b[1] >= -1e-6 && b[2] <= 3000 + 1e-6 && b[3] <= 1200 + 1e-6));
        }
    }
}
