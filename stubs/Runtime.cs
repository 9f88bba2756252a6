// Stand-in for the CAD host's runtime API (Autodesk.AutoCAD.Runtime): only what the plug-in and
// the example host call. The real host can't be had here.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public enum CommandFlags
    {
        Modal = 0
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags)
        {
            GroupName = groupName;
            GlobalName = globalName;
            Flags = flags;
        }

        public string GroupName { get; }
        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    /// <summary>A runtime class, known here by its DXF name alone.</summary>
    public class RXClass
    {
        public RXClass(string dxfName)
        {
            DxfName = dxfName;
        }

        public string DxfName { get; }
    }
}
