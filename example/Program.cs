// Example host: does the CAD host's part for the plug-in and no more. It sets up the stand-in,
// loads C_PSRenamer.dll, calls Initialize of each IExtensionApplication in it, and runs the typed
// commands read from standard input, one a line, on its main thread.
//   mono ExampleHost.exe [project.apj] [--version 19.1]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Aec.Project;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ExampleHost
{
    public class PluginHost
    {
        private readonly List<IExtensionApplication> _extensions = new List<IExtensionApplication>();
        private readonly Dictionary<string, MethodInfo> _commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private static bool _pumping;

        /// <summary>Sets up the stand-in as the CAD host has it when a plug-in loads.</summary>
        public static void SetUp(string projectFile, Version version)
        {
            KeepSharedSyncContextPumping();
            AcadApplication.Version = version;
            AcadApplication.DocumentManager.MdiActiveDocument = new Document();
            ProjectBaseServices.Service.ProjectManager.CurrentProjectFile = projectFile;
            // The host's thread has its message queue when a plug-in loads; Mono starts no timer
            // on a thread without one.
            Application.DoEvents();
        }

        /// <summary>
        /// Mono's WinForms posts the BackgroundWorker events of the whole process to the one thread
        /// that first used its WindowsFormsSynchronizationContext. That thread is made here, and it
        /// keeps pumping, so those events are not held up while the main thread runs a command.
        /// </summary>
        private static void KeepSharedSyncContextPumping()
        {
            if (_pumping) return;
            _pumping = true;
            var ready = new ManualResetEvent(false);
            var pump = new Thread(() =>
            {
                new WindowsFormsSynchronizationContext().Dispose();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            pump.Start();
            ready.WaitOne();
        }

        /// <summary>Loads the plug-in, creates its extension applications and calls Initialize.</summary>
        public PluginHost(string pluginFile)
        {
            var types = Assembly.LoadFrom(pluginFile).GetTypes();
            foreach (var type in types.Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract))
                _extensions.Add((IExtensionApplication)Activator.CreateInstance(type));
            foreach (var method in types.SelectMany(t => t.GetMethods()))
                foreach (var command in method.GetCustomAttributes<CommandMethodAttribute>())
                    _commands[command.GlobalName] = method;
            foreach (var extension in _extensions) extension.Initialize();
        }

        /// <summary>Runs a typed command; its class gets one instance for the whole run.</summary>
        public void Run(string command)
        {
            if (!_commands.TryGetValue(command.Trim(), out var method))
            {
                Console.WriteLine("Unbekannter Befehl: \"" + command.Trim() + "\"");
                return;
            }

            object instance = null;
            if (!method.IsStatic && !_instances.TryGetValue(method.DeclaringType, out instance))
                _instances[method.DeclaringType] = instance = Activator.CreateInstance(method.DeclaringType);
            method.Invoke(instance, null);
        }

        public void Terminate()
        {
            foreach (var extension in _extensions) extension.Terminate();
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string projectFile = null;
            var version = new Version(19, 1);
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--version") version = Version.Parse(args[++i]);
                else projectFile = args[i];
            }

            PluginHost.SetUp(projectFile, version);
            var host = new PluginHost(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "C_PSRenamer.dll"));

            // The host's command line: lines are read on another thread and run on this one, which
            // pumps its window messages in between, as the host's main loop does.
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!commands.IsCompleted)
            {
                Application.DoEvents();
                if (commands.TryTake(out var command, 10) && command.Trim() != "") host.Run(command);
            }

            host.Terminate();
        }
    }
}
