/*
 * Runs scripted command-line sessions against the plug-in's drawing commands and checks what is
 * left drawn. A Session feeds its lines in order: commands, each followed by the answers to its
 * prompts. Run returns the text written, and Drawn lists the entities of one DXF name in drawing
 * order.
 */
using System.Linq;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.Geometry;
using Xunit;

namespace NestingApp.Tests
{
    public class CadCommandsTests
    {
        /// <summary>
        /// Vertices in index order, so a whole outline compares as one array.
        /// </summary>
        private static Point2d[] Vertices(Polyline p)
        {
            return Enumerable.Range(0, p.NumberOfVertices).Select(p.GetPoint2dAt).ToArray();
        }

        [Fact]
        public void AddL_draws_the_closed_triangle_and_AAA_does_nothing()
        {
            var s = new Session("AddL", "AAA");
            var output = s.Run();

            var triangle = (Polyline)Assert.Single(Session.Drawn("LWPOLYLINE"));
            Assert.True(triangle.Closed);
            Assert.Equal(new[] { new Point2d(12, 7), new Point2d(6, 4), new Point2d(4, 2) }, Vertices(triangle));
            Assert.DoesNotContain("Unknown command", output);
            Assert.DoesNotContain("failed", output);
        }

        [Fact]
        public void CMD_deep_clones_the_selection_from_base_to_destination()
        {
            var s = new Session("LINE 0,0 10,0", "CIRCLE 5,5 2", "CMD", "6 7", "0,0", "100,50");
            s.Run();

            var lines = Session.Drawn("LINE").Cast<Line>().ToList();
            Assert.Equal(2, lines.Count);
            Assert.Equal(new Point3d(0, 0, 0), lines[0].StartPoint);
            Assert.Equal(new Point3d(100, 50, 0), lines[1].StartPoint);
            Assert.Equal(new Point3d(110, 50, 0), lines[1].EndPoint);
            var circles = Session.Drawn("CIRCLE").Cast<Circle>().ToList();
            Assert.Equal(new Point3d(105, 55, 0), circles[1].Center);
        }

        [Fact]
        public void CMD2_copies_only_the_first_selected_entity()
        {
            var s = new Session("LINE 0,0 10,0", "CIRCLE 5,5 2", "CMD2", "6 7", "0,0", "100,50");
            s.Run();

            // The circle at handle 7 is selected but not copied.
            Assert.Equal(new Point3d(110, 50, 0), ((Line)Session.Drawn("LINE")[1]).EndPoint);
            Assert.Single(Session.Drawn("CIRCLE"));
        }

        [Fact]
        public void An_empty_answer_to_a_prompt_ends_CMD_with_nothing_changed()
        {
            // The empty destination answer cancels GetPoint before any copy is made.
            var s = new Session("LINE 0,0 10,0", "CMD", "6", "0,0", "");
            s.Run();

            Assert.Single(Session.Drawn("LINE"));
        }
    }
}
