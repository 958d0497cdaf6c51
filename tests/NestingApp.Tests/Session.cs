using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gssoft.Gscad;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;
using Xunit;
using Application = Gssoft.Gscad.ApplicationServices.Core.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NestingApp.Tests
{
    /// <summary>
    /// The CAD stand-in's command line with NestingApp.dll loaded, fed a script, on a fresh drawing.
    /// </summary>
    internal sealed class Session
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "nestingapp-tests-" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter Output = new StringWriter();
        public readonly CommandLine Line;

        static Session()
        {
            // The settings folder (roaming AppData) is a folder of the tests' own.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
        }

        public Session(params string[] script)
        {
            Line = new CommandLine(new StringReader(string.Join("\n", script) + "\n"), Output);
            Line.Load(typeof(MyPlugin).Assembly.Location);
        }

        public static string SettingsFile => Path.Combine(new Configs2().SettingsFolder, "settings.xml");

        public NestingContext2 Context => ((NestingCommands2)Line.CommandObject(typeof(NestingCommands2))).context;

        /// <summary>
        /// Runs the script to its end while the steps answer the windows; every step must be used.
        /// </summary>
        public string Run(params Func<Form, bool>[] steps)
        {
            using (var ui = new Ui(steps))
            {
                Line.Run();
                Assert.Equal(0, ui.Left);
            }
            return Output.ToString();
        }

        /// <summary>
        /// The drawing's live entities of that DXF name (and layer, when given), in drawing order.
        /// </summary>
        public static List<Entity> Drawn(string dxfName, string layer = null)
        {
            var filter = new List<TypedValue> { new TypedValue((int)DxfCode.Start, dxfName) };
            if (layer != null)
                filter.Add(new TypedValue((int)DxfCode.LayerName, layer));
            var doc = Application.DocumentManager.MdiActiveDocument;
            var res = doc.Editor.SelectAll(new SelectionFilter(filter.ToArray()));
            if (res.Status != PromptStatus.OK)
                return new List<Entity>();
            using (var tr = doc.Database.TransactionManager.StartTransaction())
                return res.Value.GetObjectIds().Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
        }
    }
}

namespace NestingApp.Tests
{
    /// <summary>
    /// Keeps the settings as they were before a test: saved through Configs2 and loaded back after
    /// it, with no settings.xml left.
    /// </summary>
    public abstract class KeepsSettings : IDisposable
    {
        private readonly string saved;

        protected KeepsSettings()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Session.SettingsFile));
            MyPlugin.Config2.SaveSettings();
            saved = File.ReadAllText(Session.SettingsFile);
            File.Delete(Session.SettingsFile);
        }

        public void Dispose()
        {
            File.WriteAllText(Session.SettingsFile, saved);
            new Configs2().LoadSettings();
            File.Delete(Session.SettingsFile);
        }

        protected static void WriteSettings(params string[] nameValues)
        {
            var xml = "<root>";
            for (int i = 0; i < nameValues.Length; i += 2)
                xml += "<setting name=\"" + nameValues[i] + "\" value=\"" + nameValues[i + 1] + "\" />";
            File.WriteAllText(Session.SettingsFile, xml + "</root>");
        }
    }
}
