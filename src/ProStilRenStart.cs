/*
 * Checks at load time that the host reports version 19.1 and that an Aec type can be used, and
 * announces the PSRENAMER command once the editor is ready. The version is the first four
 * characters of the application version parsed as a decimal. Any other value, a parse failure or a
 * failing Aec type access sets AcadVersionOk to false and shows a message. On success, a
 * one-second Windows Forms timer retries until the ribbon state can be read and an editor exists,
 * then writes the notice once.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace C_PSRenamer
{
    public class ProStilRenStart : IExtensionApplication
    {
        internal static bool AcadVersionOk = true;

        void IExtensionApplication.Initialize()
        {
            decimal testVersion;
            // For a version string starting with "19.1" this parses to 19.1; if the first four
            // characters are not a number, the load fails.
            bool testparse = decimal.TryParse(Application.Version.ToString().Substring(0, 4), out testVersion);
            // testparse = true wenn Umwandlung OK

            if (!testparse)
            {
                AcadVersionOk = false;
                MessageBox.Show("Das Programm \"PROSTILREN\" konnte nicht geladen werden.");
            }
            else
            {
                try
                {
                    Autodesk.Aec.BuiltInType testArchitect = default(Autodesk.Aec.BuiltInType);
                }
                catch
                {
                    // Forcing zero makes any failure here end in the unsupported-version branch.
                    testVersion = 0;
                }

                if (testVersion != 19.1m)
                {
                    AcadVersionOk = false;
                    string message = "Falsche AutocadArchitecture-Version:" +
                        "\nPROSTILREN wurde nicht gestartet :\n\nDie Version : "
                        + testVersion + " wird nicht unterstützt!";
                    MessageBox.Show(message);
                }
                else
                {
                    var ticks = 0;
                    var timer = new Timer();
                    timer.Interval = 1000;
                    // Exceptions while the host is still starting are swallowed and the next tick
                    // tries again; after a successful write the timer is stopped and disposed.
                    timer.Tick += delegate
                    {
                        ticks++;
                        try
                        {
                            Application.GetSystemVariable("RIBBONSTATE");
                            if (Application.DocumentManager.MdiActiveDocument.Editor == null)
                                return;
                            WriteInfo();
                            timer.Stop();
                            timer.Dispose();
                        }
                        catch { }

                        // Gives up after 120 ticks, about two minutes at the 1000 ms interval.
                        if (ticks != 120) return;
                        timer.Stop();
                        timer.Dispose();
                    };
                    timer.Start();
                }
            }
        }

        void IExtensionApplication.Terminate()
        {
        }

        private static void WriteInfo()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ed.WriteMessage("\nDas Programm \"PSRENAMER\" wurde geladen. Aufruf mit Befehl: PSRENAMER\n");
        }
    }
}
