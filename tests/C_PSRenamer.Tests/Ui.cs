using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using ExampleHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace C_PSRenamer.Tests
{
    /// <summary>
    /// Drives the plug-in as the example host joins it, on a project that a test writes into a
    /// temporary folder. Message boxes are modal: a timer closes them and keeps their texts.
    /// </summary>
    internal sealed class Ui
    {
        public readonly string Folder = Directory.CreateDirectory(
            Path.Combine(Path.GetTempPath(), "psrenamer-" + Guid.NewGuid().ToString("N"))).FullName;
        public readonly List<string> Messages = new List<string>();
        public PluginHost Host;

        /// <summary>Two templates for the walls, one of them also for doors and for slabs (empty), one drawing.</summary>
        public string WriteSampleProject(string name = "Testprojekt", bool standardsEnabled = true)
        {
            Write("Standards/A.dwg", "[AEC_WALL_STYLES]\nMauerwerk 240\nBeton 200\n[AEC_DOOR_STYLES]\nDrehtür\n[AEC_SLAB_STYLES]\n");
            Write("Standards/B.dwg", "[AEC_WALL_STYLES]\nBeton 200\nTrockenbau 100\n");
            Write("EG.dwg", "[AEC_WALL_STYLES]\nBeton 200\n[AEC_DOOR_STYLES]\nDrehtür\n");
            return WriteProject(name, standardsEnabled,
                "<Standard Path='Standards/A.dwg' Objects='AEC_WALL_STYLE AEC_DOOR_STYLE AEC_SLAB_STYLE'/>" +
                "<Standard Path='Standards/B.dwg' Objects='AEC_WALL_STYLE'/><Drawing Path='EG.dwg'/>");
        }

        public string WriteProject(string name, bool standardsEnabled, string content)
        {
            return Write(name + ".apj", "<Project Number='P-17' StandardsEnabled='" +
                (standardsEnabled ? "true" : "false") + "'>" + content + "</Project>");
        }

        public string Write(string relativePath, string text)
        {
            var path = Path.Combine(Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public string[] Read(string relativePath)
        {
            return File.ReadAllLines(Path.Combine(Folder, relativePath));
        }

        /// <summary>Sets up the stand-in as the example host does and loads the plug-in.</summary>
        public void Load(string projectFile, Version version = null)
        {
            PluginHost.SetUp(projectFile, version ?? new Version(19, 1));
            Run(() => Host = new PluginHost(typeof(ProStilRenProg).Assembly.Location));
        }

        /// <summary>
        /// Loads the plug-in on a thread of its own, whose timers are only its own, and pumps its
        /// messages for 2.5 seconds; returns what the editor wrote.
        /// </summary>
        public string LoadAndPump(string projectFile, Version version)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    Load(projectFile, version);
                    var until = DateTime.Now.AddSeconds(2.5);
                    while (DateTime.Now < until) Application.DoEvents();
                }
                catch (Exception e) { failure = e; }
            });
            thread.Start();
            thread.Join();
            Console.SetOut(console);
            if (failure != null) throw failure;
            return output.ToString();
        }

        /// <summary>Types PSRENAMER; the steps run one a timer tick on the open dialog.</summary>
        public void Psrenamer(params Action<DialogFenster>[] steps)
        {
            Run(() => Host.Run("PSRENAMER"), steps);
        }

        /// <summary>
        /// Runs the action while one timer takes the steps, one a tick, and clicks Beenden after
        /// the last; another timer closes each message box and keeps its text. Mono raises no tick
        /// of a timer whose handler still runs, so the steps can't overlap.
        /// </summary>
        public void Run(Action action, params Action<DialogFenster>[] steps)
        {
            var queue = new Queue<Action<DialogFenster>>(steps);
            Exception failure = null;
            var ticks = 0;
            var boxes = new Timer { Interval = 50 };
            boxes.Tick += delegate
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
                if (box == null) return;
                Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.Close();
            };
            var stepper = new Timer { Interval = 50 };
            stepper.Tick += delegate
            {
                var dialog = Application.OpenForms.OfType<DialogFenster>().FirstOrDefault(f => f.Visible);
                if (dialog != null && ++ticks > 200) dialog.Hide();
                else if (dialog == null || Application.OpenForms.Cast<Form>().Any(f => f.Visible && f != dialog)) return;
                else if (queue.Count == 0 || failure != null) dialog.Button_Ok.PerformClick();
                else
                {
                    try { queue.Dequeue()(dialog); }
                    catch (Exception e) { failure = e; }
                }
            };
            boxes.Start();
            stepper.Start();
            try { action(); }
            finally
            {
                boxes.Dispose();
                stepper.Dispose();
            }
            if (failure != null) throw failure;
        }

        public static void Click(DialogFenster dialog, string buttonName)
        {
            ((Button)dialog.Controls.Find(buttonName, true).Single()).PerformClick();
        }

        public static string[] Items(DialogFenster dialog)
        {
            return dialog.Box_StilNamen.Items.Cast<object>().Select(i => i.ToString()).ToArray();
        }
    }
}
