/*
 * Checks the refusals and error paths the jobs rest on: wrong host versions, no project or
 * standards off, groups that are unreferenced, missing or empty, locked files, rejected new names,
 * name clashes and over-long display texts. Each test builds its files through Ui and asserts the
 * message-box texts Ui kept, in the order they were shown, together with dialog fields and file
 * contents.
 */
using System;
using System.IO;
using Xunit;

namespace C_PSRenamer.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void VersionCheck_RefusesAnotherVersionAndOneThatDoesNotParse()
        {
            var ui = new Ui();
            // The stub answers ACADVER with Version.ToString(), so 20.0 appears as is in the first
            // message; the load with 1.2.3 gives the second one.
            var output = ui.LoadAndPump(null, new Version(20, 0));
            output += ui.LoadAndPump(null, new Version(1, 2, 3));
            Assert.Equal(new[]
            {
                "Falsche AutocadArchitecture-Version:\nPROSTILREN wurde nicht gestartet :\n\nDie Version : 20.0 wird nicht unterstützt!",
                "Das Programm \"PROSTILREN\" konnte nicht geladen werden."
            }, ui.Messages);
            Assert.DoesNotContain("wurde geladen", output);
        }

        [Fact]
        public void Psrenamer_WithoutProjectOrWithStandardsOff_OnlyShowsAMessage()
        {
            var ui = new Ui();
            ui.Load(null);
            // With no steps the step timer never acts; only the box timer closes what is shown.
            ui.Psrenamer();
            ui.Load(ui.WriteSampleProject("Ohne Standards", standardsEnabled: false));
            ui.Psrenamer();
            // P-17 comes from the Number attribute that WriteProject always writes, and the
            // project name from the .apj file's name.
            Assert.Equal(new[]
            {
                "Derzeit ist kein Projekt aktiv!\nBitte zuerst ein Projekt aktivieren.",
                "ProjektNummer  :  P-17\nAktives Projekt     : Ohne Standards\n\nProjektstandards für das Projekt Ohne Standards aktivieren!" +
                "\nDieses Programm benötigt aktive Stilvorlagen.\nBefehl: PROJECTSTANDARDS"
            }, ui.Messages);
        }

        [Fact]
        public void GroupButton_ShowsUnreferencedMissingAndEmptyGroups()
        {
            var ui = new Ui();
            ui.WriteSampleProject();
            var missing = Path.Combine(ui.Folder, "Fehlt.dwg");
            // WriteProject overwrites the Testprojekt.apj of WriteSampleProject but keeps its
            // drawings, so slabs now come only from A.dwg, windows from a file never written, and
            // no standard lists AEC_DIM_STYLE.
            ui.Load(ui.WriteProject("Testprojekt", true,
                "<Standard Path='Standards/A.dwg' Objects='AEC_SLAB_STYLE'/><Standard Path='Fehlt.dwg' Objects='AEC_WINDOW_STYLE'/>"));
            string[] unreferenced = null, notFound = null, empty = null;
            string notFoundFile = null;
            var emptyEnabled = true;
            ui.Psrenamer(d => Ui.Click(d, "AEC_DIM_STYLE"),
                d => unreferenced = Ui.Items(d),
                d => Ui.Click(d, "AEC_WINDOW_STYLE"),
                d => { notFound = Ui.Items(d); notFoundFile = d.Textbutton_StilDateiName.Text; },
                d => Ui.Click(d, "AEC_SLAB_STYLE"),
                d => { empty = Ui.Items(d); emptyEnabled = d.Box_StilNamen.Enabled; });
            Assert.Equal(new[] { "Diese Stilgruppe ist nicht referenziert!", "Dies kann in den Projektstandards geändert werden.", "Befehl : PROJECTSTANDARDS" }, unreferenced);
            // The full path of the missing template is shown, since the stub makes every Standard
            // path absolute.
            Assert.Equal(new[] { "Die zugehörige Stilvorlage :", missing, "wurde nicht gefunden!" }, notFound);
            Assert.Equal(missing, notFoundFile);
            // A.dwg's slab section has its header but no entry, which gives this text and a
            // disabled list.
            Assert.Equal(new[] { "In der Stilvorlagendatei ist für diese Stilgruppe", "noch kein Stil erstellt worden!" }, empty);
            Assert.False(emptyEnabled);
            Assert.Empty(ui.Messages);
        }

        [Fact]
        public void LockedFiles_StopTheGroupAndTheRenameWithTheirMessages()
        {
            var ui = new Ui();
            ui.Load(ui.WriteSampleProject());
            var template = Path.Combine(ui.Folder, "Standards", "A.dwg");
            var drawing = Path.Combine(ui.Folder, "EG.dwg");
            // The stub takes the user from the lock file's first line and the computer from its
            // second; the message shows computer first, then user.
            ui.Write("Standards/A.dwl", "mueller\nPC-7\n");
            string[] lockedItems = null;
            FileStream held = null;
            // The template is held with FileShare.None only while the wall group loads, and the
            // drawing only during the rename click, so each step meets one locked file.
            ui.Psrenamer(d => { held = File.Open(template, FileMode.Open, FileAccess.ReadWrite, FileShare.None); Ui.Click(d, "AEC_WALL_STYLE"); },
                d => { lockedItems = Ui.Items(d); held.Dispose(); Ui.Click(d, "AEC_DOOR_STYLE"); },
                d => d.Box_StilNamen.SelectedItem = "Drehtür",
                d => { held = File.Open(drawing, FileMode.Open, FileAccess.ReadWrite, FileShare.None); d.StilName_Neu.Text = "Schiebetür"; d.Button_Rename.PerformClick(); held.Dispose(); });
            Assert.Equal(new[] { "Eine Stilvorlage", "ist schreibgeschützt oder geöffnet!" }, lockedItems);
            Assert.Equal(new[]
            {
                "Es sind Projektdateien geöffnet! \nBitte ALLE Projektzeichnungen schließen!\n->Der Vorgang wird abgebrochen.",
                "Folgende Dateien sind betroffen :\n" + template,
                "Bei diesen Nutzer sind Projektdateien geöffnet:\nPC-7: mueller",
                "Es sind Projektdateien schreibgeschützt! \nBitte bei ALLEN Projektdateien den Schreibschutz entfernen.\n->Der Vorgang wird abgebrochen.",
                "Folgende Dateien sind betroffen :\n" + drawing
            }, ui.Messages);
            Assert.Contains("Drehtür", ui.Read("Standards/A.dwg"));
            // Both files still hold Drehtür: the stopped rename changed neither the template nor
            // the drawing.
            Assert.Contains("Drehtür", ui.Read("EG.dwg"));
        }

        [Fact]
        public void Umbenennen_ChecksTheNamesBeforeItRenames()
        {
            var ui = new Ui();
            ui.Load(ui.WriteSampleProject());
            Action<DialogFenster> rename = d => d.Button_Rename.PerformClick();
            // In order: rename in the empty slab group, rename with nothing selected, then a name
            // with a semicolon, an empty name and the unchanged name, each giving one of the five
            // messages.
            ui.Psrenamer(d => Ui.Click(d, "AEC_SLAB_STYLE"), rename,
                d => Ui.Click(d, "AEC_WALL_STYLE"),
                d => { d.StilName_Neu.Text = "Neu"; rename(d); },
                d => d.Box_StilNamen.SelectedItem = "Beton 200",
                d => { d.StilName_Neu.Text = "Beton;200"; rename(d); },
                d => { d.StilName_Neu.Text = ""; rename(d); },
                d => { d.StilName_Neu.Text = "Beton 200"; rename(d); });
            Assert.Equal(new[]
            {
                "In der Vorlagendatei ist in dieser \nStilgruppe kein Stil definiert!",
                "Bitte einen aufgelisteten Stil auswählen.",
                "Der neue Stilname enthält unerlaubte Zeichen! : \n< > / \" : ; , ? * | =  \\ \nBitte den Namen neu eingeben.",
                "Bitte den neuen Stilnamen eintragen!",
                "Alter und neuer Stilname sind gleich!\nDaher erfolgte keine Umbenennung."
            }, ui.Messages);
            Assert.Contains("Beton 200", ui.Read("Standards/B.dwg"));
        }

        [Fact]
        public void Umbenennen_MovesAStyleThatHasTheNewNameToTheNextFreeNumber()
        {
            var ui = new Ui();
            ui.Write("Eins.dwg", "[AEC_WALL_STYLES]\nAlt\nNeu\n");
            ui.Write("Zwei.dwg", "[AEC_WALL_STYLES]\nAlt\nNeu\nNeu_1\n");
            ui.Load(ui.WriteProject("Testprojekt", true,
                "<Standard Path='Eins.dwg' Objects='AEC_WALL_STYLE'/><Standard Path='Zwei.dwg' Objects='AEC_WALL_STYLE'/>"));
            ui.Psrenamer(d => Ui.Click(d, "AEC_WALL_STYLE"),
                d => d.Box_StilNamen.SelectedItem = "Alt",
                d => { d.StilName_Neu.Text = "Neu"; d.Button_Rename.PerformClick(); });
            // The stub's SetName throws on a name in use, and the existing Neu ends up at the
            // lowest free suffix in its own slot: Neu_1 in Eins.dwg, Neu_2 in Zwei.dwg, where
            // Neu_1 is taken.
            Assert.Equal(new[] { "[AEC_WALL_STYLES]", "Neu", "Neu_1" }, ui.Read("Eins.dwg"));
            Assert.Equal(new[] { "[AEC_WALL_STYLES]", "Neu", "Neu_2", "Neu_1" }, ui.Read("Zwei.dwg"));
        }

        [Fact]
        public void LongProjectNameAndTemplatePath_AreCutToTheirLastCharacters()
        {
            var ui = new Ui();
            // 100 characters; the dialog shows three dots and the last 80, all q.
            var name = new string('p', 20) + new string('q', 80);
            var template = ui.Write(new string('v', 70) + "/Vorlage.dwg", "[AEC_WALL_STYLES]\nStandard\n");
            // template is an absolute path, and Path.Combine in the stub returns a rooted second
            // part unchanged, so the project points at it as written.
            ui.Load(ui.WriteProject(name, true, "<Standard Path='" + template + "' Objects='AEC_WALL_STYLE'/>"));
            string project = null, file = null;
            ui.Psrenamer(d => Ui.Click(d, "AEC_WALL_STYLE"),
                d => { project = d.Textbutton_AktivesProjekt.Text; file = d.Textbutton_StilDateiName.Text; });
            Assert.Equal("..." + new string('q', 80), project);
            Assert.Equal("..." + template.Substring(template.Length - 65), file);
        }
    }
}
