// Stand-in for the CAD host's application and editor API (Autodesk.AutoCAD.ApplicationServices,
// Autodesk.AutoCAD.EditorInput): only what the plug-in calls, plus the setters a host sets it up with.
using System;
using System.IO;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        /// <summary>The version the host reports; the host may set another.</summary>
        public static Version Version { get; set; } = new Version(19, 1);

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        /// <summary>Throws for a system variable the host doesn't know.</summary>
        public static object GetSystemVariable(string name)
        {
            var value = TryGetSystemVariable(name);
            if (value == null) throw new ArgumentException("Unknown system variable " + name, nameof(name));
            return value;
        }

        /// <summary>Answers null for a system variable the host doesn't know.</summary>
        public static object TryGetSystemVariable(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "ACADVER": return Version.ToString();
                case "RIBBONSTATE": return DocumentManager.MdiActiveDocument == null ? 0 : 1;
                default: return null;
            }
        }

        /// <summary>Reads who holds a drawing from its lock file beside it (same name, extension .dwl).</summary>
        public static WhoHasInfo GetWhoHasInfo(string fileName)
        {
            var lockFile = Path.ChangeExtension(fileName, ".dwl");
            var lines = File.Exists(lockFile) ? File.ReadAllLines(lockFile) : new string[0];
            return new WhoHasInfo(lines.Length > 0 ? lines[0] : "", lines.Length > 1 ? lines[1] : "");
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentCollection
    {
        /// <summary>The active document; the host sets it.</summary>
        public Document MdiActiveDocument { get; set; }
    }

    public class Document
    {
        public Editor Editor { get; } = new Editor();

        public DocumentLock LockDocument()
        {
            return new DocumentLock();
        }
    }

    public sealed class DocumentLock : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class WhoHasInfo
    {
        public WhoHasInfo(string userName, string computerName)
        {
            UserName = userName;
            ComputerName = computerName;
        }

        public string UserName { get; }
        public string ComputerName { get; }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>The command line: messages go to standard output.</summary>
    public class Editor
    {
        public void WriteMessage(string message)
        {
            Console.Write(message);
            Console.Out.Flush();
        }
    }
}
