// Part of the CAD stand-in: command attributes and extension applications.
using System;

namespace Gssoft.Gscad.Runtime
{
    [Flags]
    public enum CommandFlags { Modal = 0, Transparent = 1, UsePickSet = 2 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) => GlobalName = globalName;

        // Commands are keyed by global name only.
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags) => GlobalName = globalName;

        public string GlobalName { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public sealed class RXClass
    {
        internal RXClass(string dxfName) => DxfName = dxfName;

        public string DxfName { get; }
    }
}
