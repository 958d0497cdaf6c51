// Part of the CAD stand-in: the command line that loads plug-ins and runs their commands and its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Gssoft.Gscad.ApplicationServices;
using Gssoft.Gscad.ApplicationServices.Core;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;
using Gssoft.Gscad.Geometry;
using Gssoft.Gscad.Runtime;

namespace Gssoft.Gscad
{
    public sealed class CommandLine
    {
        static readonly Dictionary<string, (string Syntax, Func<List<string>, Entity> Make)> Drawing =
            new Dictionary<string, (string, Func<List<string>, Entity>)>
        {
            ["LINE"] = ("LINE x1,y1 x2,y2", w => new Line { StartPoint = Point(Count(w, 2, 2)[0]), EndPoint = Point(w[1]) }),
            ["PLINE"] = ("PLINE [C] x,y[,bulge] x,y[,bulge] ...", Pline),
            ["POLYLINE"] = ("POLYLINE [C] [FIT] x,y x,y ...", w => new Polyline2d
            {
                Closed = Flag(w, "C"),
                PolyType = Flag(w, "FIT") ? Poly2dType.FitCurvePoly : Poly2dType.SimplePoly,
                Vertices = Count(w, 2).Select(p => new Vertex2d { Position = Point(p) }).ToList()
            }),
            ["CIRCLE"] = ("CIRCLE cx,cy r", w => new Circle { Center = Point(Count(w, 2, 2)[0]), Radius = Number(w[1], 0) }),
            ["ARC"] = ("ARC cx,cy r startDeg endDeg", w => new Arc
            {
                Center = Point(Count(w, 4, 4)[0]),
                Radius = Number(w[1], 0),
                StartAngle = Entity.Norm(Number(w[2]) * Math.PI / 180),
                EndAngle = Entity.Norm(Number(w[3]) * Math.PI / 180)
            }),
            ["ELLIPSE"] = ("ELLIPSE cx,cy mx,my ratio", w =>
            {
                var axis = new Point3d().GetVectorTo(Point(Count(w, 3, 3)[1]));
                Need(axis.Length > 0);
                return new Ellipse { Center = Point(w[0]), MajorAxis = axis, RadiusRatio = Number(w[2], 0, 1) };
            }),
            ["SPLINE"] = ("SPLINE [C] x,y x,y ...", w =>
            {
                bool closed = Flag(w, "C");
                return new Spline(Count(w, 2).Select(Point), closed);
            })
        };

        readonly Document doc;
        readonly Editor ed;
        readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<Type, object> commandObjects = new Dictionary<Type, object>();
        readonly List<IExtensionApplication> applications = new List<IExtensionApplication>();
        bool quit;

        public CommandLine(TextReader input, TextWriter output)
        {
            var db = new Database();
            doc = new Document(db, ed = new Editor(input, output, db));
            Application.DocumentManager.MdiActiveDocument = doc;
        }

        [STAThread]
        public static int Main(string[] args)
        {
            var commandLine = new CommandLine(Console.In, Console.Out);
            foreach (var path in args)
                commandLine.Load(path);
            commandLine.Run();
            return 0;
        }

        // Initializes the extension applications, then registers the commands; a name keeps its first command.
        public void Load(string dllPath)
        {
            Type[] types;
            try
            {
                types = Assembly.LoadFrom(Path.GetFullPath(dllPath)).GetTypes();
            }
            catch (Exception e)
            {
                Report("Loading " + dllPath, e);
                return;
            }
            foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract && typeof(IExtensionApplication).IsAssignableFrom(t)))
            {
                try
                {
                    var application = (IExtensionApplication)Activator.CreateInstance(type);
                    application.Initialize();
                    applications.Add(application);
                }
                catch (Exception e)
                {
                    Report(type.FullName + ".Initialize", e);
                }
            }
            int before = commands.Count;
            var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            foreach (var method in types.SelectMany(t => t.GetMethods(flags)).Where(m => m.GetParameters().Length == 0))
                foreach (CommandMethodAttribute attribute in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                    if (!commands.ContainsKey(attribute.GlobalName))
                        commands.Add(attribute.GlobalName, method);
            ed.Write("\n" + Path.GetFileName(dllPath) + " loaded: " + (commands.Count - before) + " commands.\n");
        }

        public void Run()
        {
            for (quit = false; !quit;)
            {
                ed.Write("\nCommand: ");
                string line = ed.Read();
                if (line == null)
                    break;
                Execute(line);
            }
            foreach (var application in applications)
            {
                try
                {
                    application.Terminate();
                }
                catch (Exception e)
                {
                    Report(application.GetType().FullName + ".Terminate", e);
                }
            }
            applications.Clear();
        }

        public void Execute(string line)
        {
            Application.DocumentManager.MdiActiveDocument = doc;
            var words = (line ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (words.Count == 0)
                return;
            // Leading underscores and dots are dropped and mean nothing here, whereas the CAD uses
            // them to pick the global name and the built-in command.
            string name = words[0].TrimStart('_', '.').ToUpperInvariant();
            words.RemoveAt(0);
            if (commands.TryGetValue(name, out var method))
                RunCommand(name, method);
            else if (name == "QUIT" || name == "EXIT")
                quit = true;
            else if (name == "LIST")
                List();
            else if (!Drawing.TryGetValue(name, out var command))
                ed.Write("\nUnknown command \"" + name + "\".");
            else
            {
                try
                {
                    Draw(command.Make(words));
                }
                catch (FormatException)
                {
                    ed.Write("\nInvalid input. Usage: " + command.Syntax);
                }
            }
        }

        // One object per command class serves all its commands.
        void RunCommand(string name, MethodInfo method)
        {
            try
            {
                method.Invoke(method.IsStatic ? null : CommandObject(method.DeclaringType), null);
            }
            catch (Exception e)
            {
                Report(name, e);
            }
        }

        // The one object of a command class that its commands run on, made on first use.
        public object CommandObject(Type type)
        {
            if (!commandObjects.TryGetValue(type, out var target))
                commandObjects.Add(type, target = Activator.CreateInstance(type));
            return target;
        }

        void Report(string where, Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            ed.Write("\n" + where + " failed: " + e.GetType().FullName + ": " + e.Message + "\n");
        }

        void Draw(Entity entity)
        {
            var db = doc.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(entity);
                tr.AddNewlyCreatedDBObject(entity, true);
                tr.Commit();
            }
            ed.Write("\n" + entity.DxfName + " " + entity.Handle + " created");
        }

        void List()
        {
            var entities = doc.Database.Space.Entities.Where(e => !e.IsErased).ToList();
            if (entities.Count == 0)
                ed.Write("\nThe drawing is empty.");
            foreach (var e in entities)
                ed.Write("\n" + e.Handle + " " + e.DxfName + " layer \"" + e.LayerName + "\" " + e.Describe());
        }

        static Entity Pline(List<string> words)
        {
            var pline = new Polyline { Closed = Flag(words, "C") };
            for (int i = 0; i < Count(words, 2).Count; i++)
            {
                var n = Editor.Numbers(words[i]);
                Need(n != null && (n.Length == 2 || n.Length == 3));
                // The last vertex of an open polyline starts no segment, so it takes no bulge.
                bool bulged = n.Length == 3 && (pline.Closed || i < words.Count - 1);
                pline.AddVertexAt(i, new Point2d(n[0], n[1]), bulged ? n[2] : 0, 0, 0);
            }
            return pline;
        }

        static void Need(bool condition)
        {
            if (!condition)
                throw new FormatException();
        }

        static List<string> Count(List<string> words, int min, int max = int.MaxValue)
        {
            Need(words.Count >= min && words.Count <= max);
            return words;
        }

        static bool Flag(List<string> words, string flag) =>
            words.RemoveAll(w => string.Equals(w, flag, StringComparison.OrdinalIgnoreCase)) > 0;

        static Point3d Point(string word)
        {
            var n = Editor.Numbers(word);
            Need(n != null && n.Length == 2);
            return new Point3d(n[0], n[1], 0);
        }

        // A number in (min, max].
        static double Number(string word, double min = double.MinValue, double max = double.MaxValue)
        {
            var n = Editor.Numbers(word);
            Need(n != null && n.Length == 1 && n[0] > min && n[0] <= max);
            return n[0];
        }
    }
}
