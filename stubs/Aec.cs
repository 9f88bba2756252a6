// Stand-in for the CAD host's architecture and project API (Autodesk.Aec, Autodesk.Aec.Project):
// only what the plug-in calls, plus the setter a host makes a project current with. A project is
// an XML file <Location>/<Name>.apj:
//   <Project Number="..." StandardsEnabled="true">
//     <Standard Path="..." Objects="DXF_NAME DXF_NAME" />   (a style template and what it applies to)
//     <Drawing Path="..." />                                 (a project drawing)
//   </Project>
// Relative paths are relative to the project's folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Aec
{
    public enum BuiltInType
    {
        None = 0
    }
}

namespace Autodesk.Aec.Project
{
    public class ProjectBaseServices
    {
        public static ProjectBaseServices Service { get; } = new ProjectBaseServices();

        public ProjectBaseManager ProjectManager { get; } = new ProjectBaseManager();
    }

    public class ProjectBaseManager
    {
        /// <summary>The current project's .apj file, or null; the host sets it.</summary>
        public string CurrentProjectFile { get; set; }

        public bool HasCurrentProject => CurrentProjectFile != null;

        public ProjectFileName CurrentProjectFileName => new ProjectFileName(
            Path.GetDirectoryName(Path.GetFullPath(CurrentProjectFile)),
            Path.GetFileNameWithoutExtension(CurrentProjectFile));

        public Project OpenProject(OpenMode mode, string location, string name)
        {
            return new Project(Path.Combine(location, name + ".apj"));
        }
    }

    public class ProjectFileName
    {
        public ProjectFileName(string location, string name)
        {
            Location = location;
            Name = name;
        }

        public string Location { get; }
        public string Name { get; }
    }

    public class Project
    {
        private readonly List<ProjectFile> _files;

        internal Project(string apjFile)
        {
            var root = XDocument.Load(apjFile).Root;
            var folder = Path.GetDirectoryName(Path.GetFullPath(apjFile));
            Configuration = new ProjectConfiguration(
                (string)root.Attribute("Number") ?? "",
                (bool?)root.Attribute("StandardsEnabled") ?? false,
                root.Elements("Standard").Select(s => new ProjectStandardFileInfo(
                    Path.GetFullPath(Path.Combine(folder, (string)s.Attribute("Path"))),
                    ((string)s.Attribute("Objects") ?? "").Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries)))
                    .ToList());
            _files = root.Elements("Drawing")
                .Select(d => new ProjectFile(Path.GetFullPath(Path.Combine(folder, (string)d.Attribute("Path")))))
                .ToList();
        }

        public ProjectConfiguration Configuration { get; }

        public IEnumerable<ProjectFile> GetAllFiles()
        {
            return _files;
        }
    }

    public class ProjectConfiguration
    {
        internal ProjectConfiguration(string number, bool isStandardsEnabled, List<ProjectStandardFileInfo> standardFiles)
        {
            Number = number;
            IsStandardsEnabled = isStandardsEnabled;
            StandardFiles = standardFiles;
        }

        public string Number { get; }
        public bool IsStandardsEnabled { get; }
        public IEnumerable<ProjectStandardFileInfo> StandardFiles { get; }
    }

    public class ProjectStandardFileInfo
    {
        private readonly string[] _dxfNames;

        internal ProjectStandardFileInfo(string path, string[] dxfNames)
        {
            Path = path;
            _dxfNames = dxfNames;
        }

        public string Path { get; }

        public IEnumerable<RXClass> GetApplicableObjects()
        {
            return _dxfNames.Select(n => new RXClass(n));
        }
    }

    public class ProjectFile
    {
        internal ProjectFile(string drawingFullPath)
        {
            DrawingFullPath = drawingFullPath;
        }

        public string FileName => Path.GetFileName(DrawingFullPath);
        public string DrawingFullPath { get; }
    }
}
