/*
 * Covers the commands that turn selected entities into sheets and parts. Each test scripts some
 * entities, selects them by handle and runs a command, then inspects s.Context.sh_items or
 * part_items: the item's size and points, and the entity ids each one came from. Skipped entities
 * and failed contours are reported in the command output, which the tests search for the expected
 * messages.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NestingApp.Tests
{
    public class SheetsAndPartsTests
    {
        [Fact]
        public void GSNestingSheet_makes_a_sheet_of_each_closed_entity_and_refuses_one_in_use()
        {
            // The second GSNestingSheet picks the polyline again; the only window that opens is
            // the message box refusing it, which the step records and closes with OK.
            var s = new Session("PLINE C 0,0 3000,0 3000,1500 0,1500", "CIRCLE 5000,0 400", "GSNestingSheet", "6 7",
                "GSNestingSheet", "6");
            Form box = null;
            s.Run(f => { box = f; return Ui.Click("OK")(f); });

            Assert.Equal("GSNesting", box.Text);
            var sheets = s.Context.sh_items;
            Assert.Equal(2, sheets.Count);
            Assert.Equal(new[] { 3000.0, 1500.0 }, new[] { sheets[0].item.Width, sheets[0].item.Height });
            // The circle of radius 400 gives 800 × 800, checked to precision 0 because it is
            // flattened to points.
            Assert.Equal(800, sheets[1].item.Width, 0);
            Assert.Equal(800, sheets[1].item.Height, 0);
            Assert.Equal(s.Context.sh_items[1].objectIds.Single(), Session.Drawn("CIRCLE").Single().ObjectId);
        }

        [Fact]
        public void GSNestingSheet_skips_an_unsupported_or_degenerate_entity_and_keeps_the_others()
        {
            // A closed rectangle, an open two-point polyline and a line: only the rectangle
            // becomes a sheet.
            var s = new Session("PLINE C 0,0 300,0 300,100 0,100", "PLINE C 0,0 100,0", "LINE 0,0 10,0",
                "GSNestingSheet", "6 7 8", "GSNestingProject");
            int boxes = 0;
            var output = s.Run(f =>
            {
                if (f is Form_Project)
                    return Ui.Click("buttonClose")(f);
                // Any window other than the project window is counted and left unanswered, so
                // boxes must stay at 0 and no message box may appear.
                boxes++;
                f.Close();
                return false;
            });

            Assert.Contains("Unsupported entity: LINE", output);
            Assert.Equal(0, boxes);
            Assert.Equal(300, s.Context.sh_items.Single().item.Width);
        }

        [Fact]
        public void GSNestingSheet1_joins_lines_and_an_arc_into_one_sheet()
        {
            // Four lines and an arc of radius 25 centred at (75,50) close one outline. The top of
            // the arc reaches y = 50 + 25 = 75, so the height is 75.
            var s = new Session("LINE 0,0 100,0", "LINE 0,50 0,0", "ARC 75,50 25 0 180", "LINE 100,0 100,50",
                "LINE 50,50 0,50", "GSNestingSheet1", "6 7 8 9 A");
            s.Run();

            var sheet = s.Context.sh_items.Single();
            Assert.Equal(5, sheet.objectIds.Count);
            Assert.Equal(100, sheet.item.Width, 3);
            Assert.Equal(75, sheet.item.Height, 3);
            // The arc is flattened into many points, so there are more than 10.
            Assert.True(sheet.item.Points.Length > 10);
        }

        [Fact]
        public void A_selection_with_no_contour_or_too_few_points_adds_nothing()
        {
            var s = new Session("LINE 0,0 0,0", "LINE 0,0 100,0", "GSNestingSheet1", "6", "GSNestingSheet1", "7",
                "GSNestingAdd1", "7");
            var output = s.Run();

            Assert.Contains("The selected entities make no contour.", output);
            Assert.Equal(2, output.Split('\n').Count(l => l.Contains("A contour has fewer than 3 points.")));
            Assert.Empty(s.Context.sh_items);
            Assert.Empty(s.Context.part_items);
        }

        [Fact]
        public void GSNestingAdd_makes_a_part_of_each_closed_entity_with_curves_flattened()
        {
            // The bulge of 1 on (100,0) makes a semicircle of radius 50 out to x = 150. The
            // ellipse has a 100 semi-major axis at ratio 0.5, giving 200 × 100. The line and the
            // open polyline are not made into parts.
            var s = new Session("PLINE C 0,0 100,0,1 100,100 0,100", "ELLIPSE 500,0 100,0 0.5", "SPLINE C 0,500 100,500 100,600 0,600",
                "LINE 0,0 10,10", "PLINE C 0,0 100,0", "AA", "6 7 8 9 A");
            var output = s.Run();

            Assert.Contains("Unsupported entity: LINE", output);
            var parts = s.Context.part_items;
            Assert.Equal(3, parts.Count);
            Assert.All(parts, p => Assert.Equal(1, p.qnt));
            // The range allows for flattened chords falling short of the arc's outermost point at
            // 150.
            Assert.InRange(parts[0].item.WidthCalculated, 149, 150);
            Assert.Equal(2 + 180 / 10, parts[0].item.Points.Length);
            Assert.Equal(200, parts[1].item.WidthCalculated, 1);
            Assert.Equal(100, parts[1].item.HeightCalculated, 1);
            Assert.True(parts[2].item.Points.Length > 4);
        }

        [Fact]
        public void GSNestingAdd1_joins_the_selection_into_one_part_with_its_hole()
        {
            var s = new Session("LINE 0,0 200,0", "LINE 200,100 200,0", "LINE 200,100 0,100", "LINE 0,0 0,100",
                "CIRCLE 100,50 20", "GSNestingAdd1", "6 7 8 9 A");
            s.Run();

            var part = s.Context.part_items.Single();
            Assert.Equal(5, part.objectIds.Count);
            Assert.Equal(4, part.item.Points.Length);
            // The circle of radius 20 becomes the part's single child, 40 wide.
            Assert.Equal(40, part.item.children.Single().WidthCalculated, 1);
        }

        [Fact]
        public void GSNestingAddDxf_adds_a_part_per_readable_file_named_after_it()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Session.Folder, "files")).FullName;
            // A minimal DXF holding one closed LWPOLYLINE, 300 × 150.
            File.WriteAllText(Path.Combine(dir, "plate.dxf"), string.Join("\n", "0", "SECTION", "2", "ENTITIES", "0", "LWPOLYLINE",
                "8", "0", "90", "4", "70", "1", "10", "0", "20", "0", "10", "300", "20", "0", "10", "300", "20", "150", "10", "0", "20", "150",
                "0", "ENDSEC", "0", "EOF"));
            File.WriteAllText(Path.Combine(dir, "disc.svg"),
                "<svg xmlns=\"http://www.w3.org/2000/svg\"><circle cx=\"50\" cy=\"50\" r=\"40\" /></svg>");
            // This file cannot be read, so it must add no part while the other two still load.
            File.WriteAllText(Path.Combine(dir, "broken.dxf"), "not a drawing");
            // Mono's file dialog opens in the folder it last opened in, kept under the home folder, which an
            // earlier run may have deleted; here it opens in the files' folder.
            typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig").GetMethod("SetValue")
                .Invoke(null, new object[] { "FileDialog", "LastFolder", dir });
            var s = new Session("GSNestingAddDxf");
            s.Run(f =>
            {
                // The file name box is the combo with empty text; several paths are entered at
                // once, each in quotes.
                f.Controls.OfType<ComboBox>().Single(c => c.Text == "").Text =
                    string.Join(" ", new[] { "plate.dxf", "disc.svg", "broken.dxf" }.Select(n => "\"" + Path.Combine(dir, n) + "\""));
                return Ui.Click("Open")(f);
            });

            var parts = s.Context.part_items;
            // Parts are named after their files, and the unreadable file is left out.
            Assert.Equal(new[] { "plate.dxf", "disc.svg" }, parts.Select(p => p.item.Name));
            Assert.Equal(300, parts[0].item.WidthCalculated, 3);
            Assert.Equal(80, parts[1].item.WidthCalculated, 0);
            // A part loaded from a file has no drawing entity, so its only id is null.
            Assert.True(parts[0].objectIds.Single().IsNull);
        }
    }
}
