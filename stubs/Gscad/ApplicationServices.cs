// Part of the CAD stand-in: the document, the document manager and the system variables.
using System;
using System.Collections.Generic;
using System.Globalization;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;

namespace Gssoft.Gscad.ApplicationServices
{
    public sealed class Document
    {
        internal Document(Database database, Editor editor) => (Database, Editor) = (database, editor);

        public Database Database { get; }
        public Editor Editor { get; }
        public TransactionManager TransactionManager => Database.TransactionManager;

        // No LISP here: it shows the string the CAD would run.
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // The activate, wrapUpInactiveDoc and echoCommand flags are ignored here.
            Editor.Write("\nCommand queued: " + command);
        }
    }

    public sealed class DocumentCollection
    {
        public Document MdiActiveDocument { get; internal set; }
    }
}

namespace Gssoft.Gscad.ApplicationServices.Core
{
    public static class Application
    {
        /// <summary>
        /// Only these two variables exist here, unlike the real application, which has many; any
        /// other name throws on get and on set.
        /// </summary>
        static readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["CMDECHO"] = (short)1,
            ["NOMUTT"] = (short)0
        };
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name) => Variables.TryGetValue(name, out var value)
            ? value : throw new ArgumentException("eInvalidInput: no system variable " + name);

        // Stored in the variable's own type (short).
        public static void SetSystemVariable(string name, object value)
        {
            Variables[name] = Convert.ChangeType(value, GetSystemVariable(name).GetType(), CultureInfo.InvariantCulture);
        }
    }
}
