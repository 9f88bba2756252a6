/*
 * Runs each job a user does with the plug-in, end to end. Every test writes a project into a fresh
 * temporary folder through Ui, loads the plug-in as the example host does, types PSRENAMER and
 * hands Ui step actions that its timer runs on the open dialog, one a tick, clicking Beenden after
 * the last. The asserts then check the values copied out in the steps, the files rewritten on
 * disk, and the message-box texts Ui kept, which stay empty when a job goes through.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace C_PSRenamer.Tests
{
    /// <summary>One short test a job, as a user runs it in the example host.</summary>
    public class JobTests
    {
        private const string LoadMessage = "Das Programm \"PSRENAMER\" wurde geladen. Aufruf mit Befehl: PSRENAMER";

        [Fact]
        public void Loading_PrintsTheLoadMessageOnceTheEditorIsReady()
        {
            // LoadAndPump pumps messages for 2.5 seconds after loading, so output the plug-in
            // writes from a timer is caught; Single fails if the message never comes or comes
            // twice.
            var output = new Ui().LoadAndPump(null, new Version(19, 1));
            Assert.Single(Regex.Matches(output, Regex.Escape(LoadMessage)).Cast<Match>());
        }

        [Fact]
        public void Psrenamer_OpensTheDialogForTheCurrentProject()
        {
            var ui = new Ui();
            ui.Load(ui.WriteSampleProject());
            string title = null, project = null;
            string[] items = null;
            // Values are copied out inside the step, because Ui clicks Button_Ok after the last
            // step and the asserts only run once the dialog is hidden.
            ui.Psrenamer(d => { title = d.Text; project = d.Textbutton_AktivesProjekt.Text; items = Ui.Items(d); });
            Assert.Equal("PROJEKTSTIL-RENAMER", title);
            Assert.Equal("Testprojekt", project);
            Assert.Equal(new[] { "Es wurde noch keine Projekt-Stilgruppe ausgewählt!" }, items);
            Assert.Empty(ui.Messages);
        }

        [Fact]
        public void GroupButton_ListsTheMergedSortedNamesOfAllItsTemplates()
        {
            var ui = new Ui();
            ui.Load(ui.WriteSampleProject());
            string[] items = null;
            string file = null;
            ui.Psrenamer(d => Ui.Click(d, "AEC_WALL_STYLE"),
                d => { items = Ui.Items(d); file = d.Textbutton_StilDateiName.Text; });
            // Walls are in both templates: A.dwg gives Mauerwerk 240 and Beton 200, B.dwg Beton
            // 200 and Trockenbau 100, so the list holds three names, Beton 200 once, in
            // alphabetical order.
            Assert.Equal(new[] { "Beton 200", "Mauerwerk 240", "Trockenbau 100" }, items);
            Assert.Equal("Dieser Stil hat mehrere StilvorlagenDateien", file);
        }

        [Fact]
        public void SelectingAName_FillsBothNameFields()
        {
            var ui = new Ui();
            ui.Load(ui.WriteSampleProject());
            string old = null, neu = null;
            ui.Psrenamer(d => Ui.Click(d, "AEC_WALL_STYLE"),
                d => d.Box_StilNamen.SelectedItem = "Mauerwerk 240",
                d => { old = d.StilName_Alt.Text; neu = d.StilName_Neu.Text; });
            Assert.Equal("Mauerwerk 240", old);
            Assert.Equal("Mauerwerk 240", neu);
        }

        [Fact]
        public void Umbenennen_RenamesInEveryTemplateAndDrawingAndInTheList()
        {
            var ui = new Ui();
            ui.Load(ui.WriteSampleProject());
            string[] items = null;
            ui.Psrenamer(d => Ui.Click(d, "AEC_WALL_STYLE"),
                d => d.Box_StilNamen.SelectedItem = "Beton 200",
                d => { d.StilName_Neu.Text = "Beton 250"; d.Button_Rename.PerformClick(); },
                // The old name stays in its field; a second rename finds it nowhere and changes nothing.
                d => { d.StilName_Neu.Text = "Beton 300"; d.Button_Rename.PerformClick(); },
                d => items = Ui.Items(d));
            Assert.Equal(new[] { "Beton 250", "Mauerwerk 240", "Trockenbau 100" }, items);
            // The stub's SetName renames an entry in place, so Beton 250 keeps Beton 200's slot
            // after Mauerwerk 240, and the empty slab section survives the rewrite as a bare
            // header line.
            Assert.Equal(new[] { "[AEC_WALL_STYLES]", "Mauerwerk 240", "Beton 250", "[AEC_DOOR_STYLES]", "Drehtür", "[AEC_SLAB_STYLES]" }, ui.Read("Standards/A.dwg"));
            Assert.Equal(new[] { "[AEC_WALL_STYLES]", "Beton 250", "Trockenbau 100" }, ui.Read("Standards/B.dwg"));
            Assert.Equal(new[] { "[AEC_WALL_STYLES]", "Beton 250", "[AEC_DOOR_STYLES]", "Drehtür" }, ui.Read("EG.dwg"));
            Assert.Empty(ui.Messages);
        }

        [Fact]
        public void Beenden_HidesTheDialogAndPsrenamerOpensItAgain()
        {
            var ui = new Ui();
            ui.Load(ui.WriteSampleProject());
            DialogFenster first = null, second = null;
            ui.Psrenamer(d => { first = d; d.Button_Ok.PerformClick(); });
            Assert.False(first.Visible);
            ui.Psrenamer(d => second = d);
            // A second PSRENAMER shows the same dialog object again, not a new one.
            Assert.Same(first, second);
        }
    }
}
