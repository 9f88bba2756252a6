/*
 * Runs the PSRENAMER command. It first checks that a project is active and has project standards
 * enabled, then shows a dialog in which each button stands for a style group. Clicking a group
 * finds the project's standard template drawings registered for that DXF class, reads the style
 * names from the named dictionary given by the button, and lists them sorted. Renaming first
 * checks that no template or project drawing is locked. It then opens each template, followed by
 * the project's other drawings, as a side database, renames the dictionary entry and saves the
 * file in place. The click handlers share state through instance fields, while a static text and a
 * stop flag drive a separate progress window thread around each file.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

using System.Threading;

using Autodesk.Aec;
using Autodesk.Aec.Project;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;

using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace C_PSRenamer
{
    public class ProStilRenProg
    {
        /// <summary>
        /// Toggles the dialog: hides it when it is already visible, otherwise shows it modally,
        /// which blocks until the Ok button hides the form.
        /// </summary>
        public void Showdialog()
        {
            if (DialogFenster.Visible)
            { DialogEnd(); }
            else
            { DialogFenster.ShowDialog(); }
        }

               
        /// <summary>
        /// Created lazily by DialogInit and reused across command runs as long as it is not
        /// disposed.
        /// </summary>
        internal DialogFenster DialogFenster;
        /// <summary>
        /// Template drawing paths for the selected style group, refilled on each group click; while
        /// it is empty the rename button does nothing.
        /// </summary>
        internal StringCollection StilDateiNamen = new StringCollection();
        internal string StilDateiNameOld = "";
        /// <summary>
        /// Named-objects dictionary key taken from the clicked button's AccessibleDescription;
        /// OpenStilDatei and RenameStile look it up.
        /// </summary>
        internal string StilDictionary = "";
        /// <summary>
        /// Sorted, duplicate-free style names merged from every template of the selected group.
        /// </summary>
        internal List<string> StilNamen = new List<string>();
        /// <summary>
        /// Distinct DXF class names covered by any standard file of the current project, filled by
        /// GetStilDictRef.
        /// </summary>
        internal StringCollection StilDictRef = new StringCollection();

        /// <summary>
        /// Resolved when the class is constructed, so the project service must be available at that
        /// moment.
        /// </summary>
        internal ProjectBaseManager ProjMgr = ProjectBaseServices.Service.ProjectManager;
        /// <summary>
        /// Static, so it holds the project opened by the most recent StartProgram call.
        /// </summary>
        internal static Project Projectcurrent;

        /// <summary>
        /// Registers the modal command PSRENAMER in the command group ALTETIXPLUGINS.
        /// </summary>
        [CommandMethod("ALTETIXPLUGINS", "PSRENAMER", CommandFlags.Modal)]
        public void StartProgram()
        {
            if (!ProjMgr.HasCurrentProject)
            {
                System.Windows.MessageBox.Show("Derzeit ist kein Projekt aktiv!\nBitte zuerst ein Projekt aktivieren.");
                return;
            }

            var projDir = ProjMgr.CurrentProjectFileName.Location;
            var projNam = ProjMgr.CurrentProjectFileName.Name;

            // The project is opened read-only; only its configuration and file list are used
            // later.
            Projectcurrent = ProjMgr.OpenProject(OpenMode.ForRead, projDir, projNam);
            var projNr = Projectcurrent.Configuration.Number;

            // Without enabled project standards there are no standard files, so no style group
            // could be resolved.
            if (!Projectcurrent.Configuration.IsStandardsEnabled)
            {
                System.Windows.MessageBox.Show("ProjektNummer  :  " + projNr +
                                "\nAktives Projekt     : " + projNam +
                                "\n\nProjektstandards für das Projekt " + projNam +
                                " aktivieren!" +
                                "\nDieses Programm benötigt aktive Stilvorlagen." +
                                "\nBefehl: PROJECTSTANDARDS", "ProjektStilRenamer-Information");
                return;
            }

            // Cleared so the first group click in this run is never swallowed by the repeat-click
            // guard in ButtonStilDictClick.
            LastButtonStilDictClicked = "";
            // Must run before the dialog is shown, because ButtonStilDictClick checks StilDictRef.
            GetStilDictRef();
            DialogInit(projNam);
            Showdialog();
        }

        /// <summary>
        /// Button name of the last style group handled; a repeated click on the same group is
        /// ignored.
        /// </summary>
        internal static string LastButtonStilDictClicked = "";

        private void DialogInit(string projNam)
        {
            // Handlers are wired only on a fresh form, so reusing the form does not attach them a
            // second time. Every control in the style group panel is cast to Button, so the panel
            // may hold only buttons.
            if (DialogFenster == null || DialogFenster.IsDisposed)
            {
                DialogFenster = new DialogFenster();
                foreach (Button c in DialogFenster.Panel_StilDictionaries.Controls)
                {
                    c.Click += ButtonStilDictClick;
                }

                DialogFenster.Box_StilNamen.Click += BoxStilNamenClick;
                // Both a click and a change of selection copy the selected name into the old and
                // new name fields.
                DialogFenster.Box_StilNamen.SelectedIndexChanged += BoxStilNamenClick;

                DialogFenster.Button_Rename.Click += ButtonRenameClick;
                DialogFenster.Button_Ok.Click += ButtonOkClick;
            }

            DialogFenster.StilName_Alt.Text = "";
            DialogFenster.StilName_Neu.Text = "";

            DialogFenster.Box_StilNamen.Items.Clear();
            DialogFenster.Box_StilNamen.Items.Add("Es wurde noch keine Projekt-Stilgruppe ausgewählt!");
            DialogFenster.Box_StilNamen.Enabled = false;

            string projName = projNam;
            // Keeps the tail of long names: a 100-character name shows as "..." plus its last 80
            // characters, 83 in all.
            if (projName.Length > 80) projName = "..." + projName.Substring(projName.Length - 80);
            DialogFenster.Textbutton_AktivesProjekt.Text = projName;


            // Clears the selection state so a rename cannot act on a group picked in an earlier
            // run.
            StilDateiNameOld = "";
            StilDictionary = "";
            StilNamen.Clear();
        }

        private void DialogEnd()
        {
            DialogFenster.Hide();
        }

        /// <summary>
        /// Shows status or error lines in the disabled list box instead of style names and puts the
        /// given text on the template file button.
        /// </summary>
        private void DialogReset(string textbuttonStilDateiName, StringCollection boxStilNamen)
        {
            DialogFenster.StilName_Alt.Text = "";
            DialogFenster.StilName_Neu.Text = "";

            DialogFenster.Textbutton_StilDateiName.Text = textbuttonStilDateiName;

            DialogFenster.Box_StilNamen.Items.Clear();
            foreach (string c in boxStilNamen)
                DialogFenster.Box_StilNamen.Items.Add(c);
            DialogFenster.Box_StilNamen.Enabled = false;
        }


        /// <summary>
        /// The button's Name is the DXF class name and its AccessibleDescription the dictionary
        /// key.
        /// </summary>
        private void ButtonStilDictClick(object sender, EventArgs e)
        {
            DialogFenster.StilName_Alt.Text = "";
            DialogFenster.StilName_Neu.Text = "";

            var btn = (Button)sender;
            // beugt unendl. Schleife im Anschluss mit Messagebox ab!
            if (btn.Name == LastButtonStilDictClicked) return;
            LastButtonStilDictClicked = btn.Name;

            var stilDictDxf = btn.Name;
            // A group whose class no project standard file applies to gets an explanatory message
            // instead of a list.
            if (!StilDictRef.Contains(stilDictDxf))

            {
                var message = new StringCollection
                {
                    "Diese Stilgruppe ist nicht referenziert!", "Dies kann in den Projektstandards geändert werden.",
                    "Befehl : PROJECTSTANDARDS"
                };
                DialogReset("Keine Stilvorlage", message);
                return;
            }

            StilDictionary = btn.AccessibleDescription;

            // GetStilDateiNamen clears and refills StilDateiNamen itself and returns the same
            // collection.
            StilDateiNamen = GetStilDateiNamen(stilDictDxf);

            // Stops at the first missing template and shows its path instead of the list.
            foreach (string name in StilDateiNamen)
            {
                if (!File.Exists(name))
                {
                    var message = new StringCollection
                        { "Die zugehörige Stilvorlage :", name ?? "", "wurde nicht gefunden!" };
                    DialogReset(name, message);
                    return;
                }

                //Anzeige der Vorlagennamen...
                if (StilDateiNamen.Count == 1)
                {
                    string weg = name;
                    // Same tail truncation as the project name, here to the last 65 characters
                    // after "...".
                    if (weg.Length > 65) weg = "..." + weg.Substring(weg.Length - 65);
                    DialogFenster.Textbutton_StilDateiName.Text = weg;
                }
                else DialogFenster.Textbutton_StilDateiName.Text = "Dieser Stil hat mehrere StilvorlagenDateien";

                // Update repaints at once, since the following file reads block the UI thread.
                DialogFenster.Textbutton_StilDateiName.Update();
            }


            StilNamen.Clear();
            DialogFenster.Box_StilNamen.Items.Clear();
            DialogFenster.Box_StilNamen.Items.Add("Die " + btn.Text + " werden von der Vorlagendatei eingelesen...");
            DialogFenster.Box_StilNamen.Update();


            //$/Filelocked abprüfen..
            var indexproBar = 1;

            // All templates are checked for locks before any is read; one locked file aborts the
            // whole read and lists the locked files.
            var AnzLocked = new StringCollection();
            foreach (string filename in StilDateiNamen)
            {
                if (IsFileLocked(filename)) AnzLocked.Add(filename);
            }

            if (AnzLocked.Count > 0)
            {
                DialogReset("Problem mit Stilvorlage", new StringCollection() { "Eine Stilvorlage", "ist schreibgeschützt oder geöffnet!" });
                FileLockedMessage(AnzLocked);
                return;
            }
            //..end

            foreach (string filename in StilDateiNamen)
            {
                // Sets the static text first, because ThreadProg reads it when the new progress
                // form is created.
                SetProBarTextfromFileCount(indexproBar, StilDateiNamen.Count, " Stilvorlagendatei wird gelesen :\n", filename);
                ThreadRun();

                // Names from every template file are merged into StilNamen, without duplicates.
                OpenStilDatei(filename); //sammelt dabei die Stilnamen..

                // Ends the progress form's worker loop; the short sleep gives the form time to
                // close before the next file.
                ThreadStop = true;
                Thread.Sleep(100);
                indexproBar++;
            }

            // Empties the shared text so a later progress window started without
            // SetProBarTextfromFileCount falls back to its default text.
            _probarText = "";

            // FillBoxList enables the list, or shows a notice and keeps it disabled when no style
            // was found.
            FillBoxList();
        }

        // Stil in der Stilliste auswählen..
        private void BoxStilNamenClick(object sender, EventArgs e)
        {
            var lbx = (ListBox)sender;
            try
            {
                // SelectedItem is null when nothing is selected; the resulting exception is caught
                // and both name fields are cleared.
                var stilName = lbx.SelectedItem.ToString();
                DialogFenster.StilName_Alt.Text = stilName;
                DialogFenster.StilName_Neu.Text = stilName;
            }
            catch
            {
                DialogFenster.StilName_Alt.Text = "";
                DialogFenster.StilName_Neu.Text = "";
            }
        }


        /// <summary>
        /// Validates the new name and checks locks on every file involved. It then renames the
        /// style in the templates, then in the remaining project drawings.
        /// </summary>
        private void ButtonRenameClick(object sender, EventArgs e)
        {
            string stilNameAlt = DialogFenster.StilName_Alt.Text;
            string stilNameNeu = DialogFenster.StilName_Neu.Text;

            //Mein Lesen hat ergeben, daß diese Zeichen im Namen nicht erlaubt sind...
            List<char> verboteneZeichen = new List<char>()
                { '<', '>', '/', '\"', ':', ',', ';', '?', '*', '|', '=', '\''};

            // The first forbidden character found shows a message and cancels the rename.
            foreach (var zeichen in verboteneZeichen)
            {
                if (!stilNameNeu.Contains(zeichen.ToString())) continue;
                MessageBox.Show("Der neue Stilname enthält unerlaubte Zeichen! : " +
                                "\n< > / \" : ; , ? * | =  \\ " +
                                "\nBitte den Namen neu eingeben.");
                return;
            }

            // No group has been loaded yet, so there is nothing to rename and no message is shown.
            if (StilDateiNamen.Count == 0) return;
            
            // The checks run in this order, so an empty style list wins over any name problem. An
            // empty new name is reported only when an old name is set; with both empty the user is
            // asked to select a style.
            if (StilNamen.Count == 0)
            {
                MessageBox.Show("In der Vorlagendatei ist in dieser " +
                                "\nStilgruppe kein Stil definiert!");
            }
            else if (stilNameNeu == "" && stilNameAlt != "")
            {
                MessageBox.Show("Bitte den neuen Stilnamen eintragen!");
            }
            else if (stilNameNeu == stilNameAlt && stilNameAlt != "")
            {
                MessageBox.Show("Alter und neuer Stilname sind gleich!" +
                                "\nDaher erfolgte keine Umbenennung.");
            }
            else if (stilNameAlt == "")
            {
                MessageBox.Show("Bitte einen aufgelisteten Stil auswählen.");
            }
            else
            {
                //$/Filelocked abprüfen..
                var anzLocked = new StringCollection();
                foreach (string filename in StilDateiNamen)
                {
                    if (IsFileLocked(filename)) anzLocked.Add(filename);
                }

                // Template paths are left out of this list, so templates are not renamed a second
                // time.
                var ProjFileCol = GetProjektDateien();

                foreach (string filename in ProjFileCol)
                {
                    if (IsFileLocked(filename)) anzLocked.Add(filename);
                }

                // Any locked template or drawing aborts before a single file is changed.
                if (anzLocked.Count > 0)
                {
                    FileLockedMessage(anzLocked);
                    return;
                }
                //..end



                var indexproBar = 1;
                // Templates are renamed first, then the list entry (if the old name is still
                // listed), then every project drawing. Each file gets its own progress window.
                foreach (string filename in StilDateiNamen)
                {
                    SetProBarTextfromFileCount(indexproBar, StilDateiNamen.Count, " Stilvorlagendatei wird aktualisiert :\n", filename);

                    ThreadStop = false;
                    ThreadRun();

                    // RenameStile opens, changes and saves the file; a file that has become locked
                    // by now only gets a message and is skipped.
                    RenameStile(filename, stilNameAlt, stilNameNeu); //...arbeitet mit progBarshow!

                    ThreadStop = true;
                    Thread.Sleep(100);
                    indexproBar++;
                }

                // IndexOf returns -1 when the old name is not in the list, and the list is then
                // left unchanged.
                var indexAlt = DialogFenster.Box_StilNamen.Items.IndexOf(stilNameAlt);
                if (indexAlt >= 0) DialogFenster.Box_StilNamen.Items[indexAlt] = stilNameNeu;
                DialogFenster.Box_StilNamen.Update();


                indexproBar = 1;
                foreach (string filename in ProjFileCol)
                {
                    SetProBarTextfromFileCount(indexproBar, ProjFileCol.Count, " Projektdatei wird aktualisiert :\n", filename);


                    ThreadStop = false;
                    ThreadRun();

                    RenameStile(filename, stilNameAlt, stilNameNeu);  //...arbeitet mit progBarshow!

                    ThreadStop = true;
                    Thread.Sleep(100);
                    indexproBar++;
                }
            }
        }



        private void ButtonOkClick(object sender, EventArgs e)
        {
            DialogEnd();
        }

        /// <summary>
        /// Collects each DXF class name once across all standard files of the current project.
        /// </summary>
        private void GetStilDictRef()
        {
            StilDictRef.Clear();

            foreach (ProjectStandardFileInfo std in Projectcurrent.Configuration.StandardFiles)
            {
                var RXCol = std.GetApplicableObjects();

                foreach (RXClass dxf in RXCol)
                {
                    if (!StilDictRef.Contains(dxf.DxfName))
                        StilDictRef.Add(dxf.DxfName);
                }
            }
        }

        /// <summary>
        /// Adds a standard file's path for each applicable class whose DXF name matches, so one
        /// group can map to several template files.
        /// </summary>
        private StringCollection GetStilDateiNamen(string stilDictDxf)
        {
            StilDateiNamen.Clear();

            foreach (ProjectStandardFileInfo std in Projectcurrent.Configuration.StandardFiles)
            {
                var RXCol = std.GetApplicableObjects();

                foreach (RXClass dxf in RXCol)
                {
                    if (dxf.DxfName == stilDictDxf) StilDateiNamen.Add(std.Path);
                }
            }

            return StilDateiNamen;
        }

        /// <summary>
        /// Returns every project drawing path except the group's templates; entries with an empty
        /// file name are skipped.
        /// </summary>
        private StringCollection GetProjektDateien()
        {
            var ret = new StringCollection();

            foreach (ProjectFile pf in Projectcurrent.GetAllFiles())
            {
                if (pf.FileName == "") continue;

                if (!StilDateiNamen.Contains(pf.DrawingFullPath))
                    ret.Add(pf.DrawingFullPath);
            }

            return ret;
        }

        private void OpenStilDatei(string stilDateiName)
        {
            // A locked template is skipped without a message, so its styles are missing from the
            // list.
            if (IsFileLocked(stilDateiName)) return;


            // The active document is locked while the side database is read; the database is built
            // without a default drawing and without a document.
            using (DocumentLock doclock = Doc.LockDocument())
            using (var db = new Database(false, true))

            {
                db.ReadDwgFile(stilDateiName, FileShare.Read, true, "");
                using (var trans = db.TransactionManager.StartTransaction())
                {
                    var nod = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                    // A template without the group's dictionary adds no names.
                    if (nod.Contains(StilDictionary))
                    {
                        var stilDict = (DBDictionary)trans.GetObject(nod.GetAt(StilDictionary), OpenMode.ForRead);

                        foreach (DBDictionaryEntry stilName in stilDict)
                            if (!StilNamen.Contains(stilName.Key))
                                StilNamen.Add(stilName.Key);

                        // Sorting after each file keeps the merged list in order.
                        StilNamen.Sort();
                    }

                    trans.Commit();
                }
                
                // Loads whatever is still unread and releases the file.
                db.CloseInput(true);
            }
        }

        /// <summary>
        /// Renames the dictionary entry stilNameAlt to stilNameNeu in one drawing and saves the
        /// drawing over itself.
        /// </summary>
        private void RenameStile(string fileName, string stilNameAlt, string stilNameNeu)
        {
            if (IsFileLocked(fileName))
            {
                System.Windows.MessageBox.Show("\nDie Datei :\n" + fileName + "\nkann nicht geöffnet werden!");
                return;
            }

            using (DocumentLock doclock = Doc.LockDocument())
            using (var db = new Database(false, true))

            {
                db.ReadDwgFile(fileName, FileShare.ReadWrite, true, "");
                using (var trans = db.TransactionManager.StartTransaction())
                {
                    var nod = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                    if (nod.Contains(StilDictionary))
                    {
                        var stilDict = (DBDictionary)trans.GetObject(nod.GetAt(StilDictionary), OpenMode.ForWrite);

                        var nr = 1;
                        // Finds a free name for an entry that already has the new name: with
                        // "Wand" and "Wand_1" taken, the loop tries "Wand_1" and stops at
                        // "Wand_2".
                        var altAlt = stilNameNeu;

                        //erzeugt bei vorhandenem stilNameNeu_! und einem neuen NameNeu keine Probs ...
                        while (stilDict.Contains(altAlt))
                        {
                            altAlt = stilNameNeu + "_" + nr;
                            nr++;
                        }

                        // Hier kann der Fall "WallStyleLibrary" auftreten, daß die Stilvorlage 2 mal geöffnet ist!
                        // Dabei wird nur ein einziger Stil angelegt - nämlich der rename-Alte. Daher ist der Rename-Alte nochmal zu überschreiben.
                        if (stilDict.Contains(stilNameNeu) && stilDict.Contains(stilNameAlt))
                        {
                            // The existing entry with the new name moves to the free name first,
                            // so the old entry can take the new name without a key clash.
                            stilDict.SetName(stilNameNeu, altAlt);
                        }

                        // A drawing without the old name is still saved, but its dictionary is
                        // unchanged.
                        if (stilDict.Contains(stilNameAlt)) stilDict.SetName(stilNameAlt, stilNameNeu);
                    }

                    trans.Commit();
                }

                // Saves over the file it was read from in the newest DWG format, keeping its
                // security parameters.
                db.SaveAs(db.Filename, true, DwgVersion.Newest, db.SecurityParameters);
                db.CloseInput(true);
            }
        }

        /// <summary>
        /// Fills the list box from StilNamen.
        /// </summary>
        private void FillBoxList()
        {
            DialogFenster.Box_StilNamen.Enabled = true;
            DialogFenster.Box_StilNamen.Items.Clear();

            foreach (var stilName in StilNamen)
            {
                DialogFenster.Box_StilNamen.Items.Add(stilName);
            }

            if (StilNamen.Count == 0)
            {
                DialogFenster.Box_StilNamen.Items.Add("In der Stilvorlagendatei ist für diese Stilgruppe");
                DialogFenster.Box_StilNamen.Items.Add("noch kein Stil erstellt worden!");
                DialogFenster.Box_StilNamen.Enabled = false;
            }
        }

        /// <summary>
        /// Both fields take the document that is active when the class is constructed; Doc is
        /// locked during every side-database read and write.
        /// </summary>
        internal Editor Ed = Application.DocumentManager.MdiActiveDocument.Editor;
        internal Document Doc = Application.DocumentManager.MdiActiveDocument;

        /// <summary>
        /// Counts a file as locked when it cannot be opened for exclusive read-write access. Any
        /// exception, such as a missing file or denied access, also yields true.
        /// </summary>
        protected virtual bool IsFileLocked(string fileName)
        {
            var file = new FileInfo(fileName);
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch
            {
                return true;
            }
            finally
            {
                // The handle is closed at once so the check itself does not keep the file locked.
                if (stream != null) stream.Close();
            }

            return false;
        }

        /// <summary>
        /// Shows up to three message boxes: the abort notice, the locked files and, when known, the
        /// computers and users holding them.
        /// </summary>
        private static void FileLockedMessage(StringCollection lockedfiles)
        {
            if (!(lockedfiles.Count > 0)) return;

            var anzWhoHasInfo = new StringCollection();

            foreach (string filename in lockedfiles)
            {
                // Entries without a user name are left out; each "computer: user" pair is listed
                // once.
                WhoHasInfo inf = Application.GetWhoHasInfo(filename);
                if (string.IsNullOrEmpty(inf.UserName) || string.IsNullOrWhiteSpace(inf.UserName))
                {                    
                    continue;
                }

                if (!anzWhoHasInfo.Contains(inf.ComputerName + ": " + inf.UserName))
                    anzWhoHasInfo.Add(inf.ComputerName + ": " + inf.UserName);
            }

            var schreibgesch = "schreibgeschützt! " +
                "\nBitte bei ALLEN Projektdateien den Schreibschutz entfernen.";
            var allFilesText = "Folgende Dateien sind betroffen :";
            foreach (string filename in lockedfiles)
            {
                allFilesText = allFilesText + "\n" + filename;
            }

            // Over 600 characters, only the last 600 are kept and a note is appended.
            if (allFilesText.Length > 600)
                allFilesText =
                    allFilesText.Substring(allFilesText.Length - 600) + "...und weitere Dateien.";

            string weitereNutzer = "";
            if (anzWhoHasInfo.Count > 0)
            {
                weitereNutzer = "Bei diesen Nutzer sind Projektdateien geöffnet:";
                foreach (string nutzer in anzWhoHasInfo)
                {
                    weitereNutzer = weitereNutzer + "\n" + nutzer;
                }

                // When a holder is known, the message says the files are open rather than
                // write-protected.
                schreibgesch = "geöffnet! " +
                    "\nBitte ALLE Projektzeichnungen schließen!";
            }

            if (weitereNutzer.Length > 600)
                weitereNutzer = weitereNutzer.Substring(weitereNutzer.Length - 600) + "...und weitere Nutzer.";

            MessageBox.Show("Es sind Projektdateien " + schreibgesch + "\n" +
                "->Der Vorgang wird abgebrochen.");
            MessageBox.Show(allFilesText);
            if (anzWhoHasInfo.Count > 0)
                MessageBox.Show(weitereNutzer);
        }

        /// <summary>
        /// Shared between the UI thread, which sets it, and the progress thread, which reads it in
        /// ThreadProg.
        /// </summary>
        private static volatile string _probarText = "";

        /// <summary>
        /// Builds, for example, "2/3 Stilvorlagendatei wird gelesen :" plus the quoted file name on
        /// a new line. A name without a directory separator shows empty quotes.
        /// </summary>
        private static void SetProBarTextfromFileCount(int zaehler, int summe, string vorText, string dateiName)
        {
            var dateiAnzeige = "";
            if (dateiName.Contains(Path.DirectorySeparatorChar.ToString()))
                dateiAnzeige = dateiName.Substring(dateiName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            dateiAnzeige = "      \"" + dateiAnzeige + "\"";

            _probarText = zaehler + "/" + summe + vorText + dateiAnzeige;
        }

        /// <summary>
        /// Stop signal polled by the progress form's worker; setting it true closes the current
        /// progress window.
        /// </summary>
        internal static volatile bool ThreadStop;

        /// <summary>
        /// Starts one progress window on a new thread; if reading ACADVER throws, the flag stays
        /// true and no window is shown.
        /// </summary>
        private static void ThreadRun()
        {
            ThreadStop = false;
            try
            {
                Application.TryGetSystemVariable("ACADVER");
            }
            catch
            {
                ThreadStop = true;
                return;
            }
            // The thread ends when its modal progress form hides itself and ShowDialog returns.
            var myThread = new Thread(ThreadProg);
            myThread.Start();
        }

        /// <summary>
        /// Runs on the progress thread; ShowDialog blocks here until the worker ends after
        /// ThreadStop and the form hides itself.
        /// </summary>
        private static void ThreadProg()
        {
            var progressBarForm = new ProgressBarForm();
            if (_probarText == "")
                _probarText = "Die Zeichnungsdatenbank wird gelesen";
            progressBarForm.InfoText.Text = _probarText;
            progressBarForm.ShowDialog();
        }
    }
}
