// Part of the CAD stand-in: the editor's prompts and selections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.Geometry;

namespace Gssoft.Gscad.EditorInput
{
    public enum PromptStatus { None, OK, Cancel, Error }

    public sealed class SelectedObject
    {
        internal SelectedObject(ObjectId id) => ObjectId = id;

        public ObjectId ObjectId { get; }
    }

    public sealed class SelectionSet : IEnumerable<SelectedObject>
    {
        readonly ObjectId[] ids;
        internal SelectionSet(ObjectId[] ids) => this.ids = ids;
        public int Count => ids.Length;
        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
        public IEnumerator<SelectedObject> GetEnumerator() => ids.Select(id => new SelectedObject(id)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class SelectionFilter
    {
        public SelectionFilter(TypedValue[] value) => Values = value;

        internal TypedValue[] Values { get; }
    }

    public sealed class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, List<ObjectId> ids = null)
        {
            Status = ids != null && ids.Count == 0 ? PromptStatus.Error : status;
            Value = ids?.Count > 0 ? new SelectionSet(ids.ToArray()) : null;
        }

        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public sealed class PromptPointOptions
    {
        public PromptPointOptions(string message) => Message = message;

        public string Message { get; set; }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
    }

    public sealed class PromptPointResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) => (Status, Value) = (status, value);

        public PromptStatus Status { get; }
        public Point3d Value { get; }
    }

    // It also holds the command line's input and output. A leading "\n" starts a new line only when needed; input
    // not typed at a terminal is echoed.
    public sealed class Editor
    {
        readonly TextReader input;
        readonly TextWriter output;
        readonly bool echo;
        readonly Database db;
        bool atLineStart = true;

        internal Editor(TextReader input, TextWriter output, Database db) =>
            (this.input, this.output, echo, this.db) = (input, output, input != Console.In || Console.IsInputRedirected, db);

        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        internal void Write(string text)
        {
            if (atLineStart && text.StartsWith("\n"))
                text = text.Substring(1);
            if (text.Length == 0)
                return;
            output.Write(text);
            output.Flush();
            atLineStart = text.EndsWith("\n");
        }

        internal string Read()
        {
            string line = input.ReadLine();
            if (echo || line == null)
                output.WriteLine(line);
            output.Flush();
            atLineStart = true;
            return line;
        }

        // "a,b,..." as finite invariant-culture numbers, or null.
        internal static double[] Numbers(string text)
        {
            var values = text.Split(',').Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture,
                out double v) ? v : double.NaN).ToArray();
            return values.All(v => Math.Abs(v) <= double.MaxValue) ? values : null;
        }

        public void WriteMessage(string message, params object[] parameter)
        {
            Write(parameter != null && parameter.Length > 0 ? string.Format(message, parameter) : message);
        }

        // Every message is flushed as written.
        public void UpdateScreen() { }

        // Reads entity handles (hex) separated by spaces or commas.
        public PromptSelectionResult GetSelection()
        {
            Write("\nSelect objects: ");
            string line = Read();
            if (string.IsNullOrWhiteSpace(line))
                return new PromptSelectionResult(PromptStatus.Cancel);
            var ids = new List<ObjectId>();
            foreach (var word in line.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (long.TryParse(word, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out long handle)
                    && db.Find(handle) is Entity entity && !entity.IsErased)
                {
                    if (!ids.Contains(entity.Id))
                        ids.Add(entity.Id);
                }
                else
                    Write("\n*Invalid selection*: " + word);
            }
            Write("\n" + ids.Count + " found");
            return new PromptSelectionResult(PromptStatus.OK, ids);
        }

        // Reads x,y[,z]; with UseBasePoint, @dx,dy[,dz] is taken relative to BasePoint.
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            Write(options.Message);
            string line = Read()?.Trim();
            if (string.IsNullOrEmpty(line))
                return new PromptPointResult(PromptStatus.Cancel, default(Point3d));
            bool relative = options.UseBasePoint && line.StartsWith("@");
            var n = Numbers(relative ? line.Substring(1) : line);
            if (n == null || n.Length < 2 || n.Length > 3)
            {
                Write("\nInvalid point.");
                return new PromptPointResult(PromptStatus.Error, default(Point3d));
            }
            var v = new Vector3d(n[0], n[1], n.Length > 2 ? n[2] : 0);
            return new PromptPointResult(PromptStatus.OK, relative ? options.BasePoint.Add(v) : new Point3d(v.X, v.Y, v.Z));
        }

        // Entities matching every value (DXF name or layer; comma-separated alternatives, any case).
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            return new PromptSelectionResult(PromptStatus.OK, db.Space.Entities
                .Where(e => !e.IsErased && filter.Values.All(v => Matches(e, v))).Select(e => e.Id).ToList());
        }

        static bool Matches(Entity e, TypedValue v)
        {
            // Only group codes 0 and 8 are handled; any other code matches nothing, so such a
            // filter selects nothing, unlike the CAD.
            string actual = v.TypeCode == (int)DxfCode.Start ? e.DxfName : v.TypeCode == (int)DxfCode.LayerName ? e.LayerName : null;
            // Alternatives are compared as plain text, so wildcards such as * match only
            // themselves, while the CAD treats them as patterns.
            return actual != null && Convert.ToString(v.Value, CultureInfo.InvariantCulture).Split(',')
                .Any(a => string.Equals(a.Trim(), actual, StringComparison.OrdinalIgnoreCase));
        }
    }
}
