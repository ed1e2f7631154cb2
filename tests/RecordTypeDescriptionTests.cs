/*
 * Tests RecordTypeDescription on hand-built DataSets shaped like UMLDiagramXMLConverter's output.
 * Diagram turns a compact spec into one page with State and Flow tables, creating each state by
 * name the first time a flow mentions it. OldDefinition supplies the sample schema's Defect state
 * machine as the existing definition. The cases cover listing, validating and exporting a valid
 * page with CreateNew, one refusal per validation rule with its resource message, the ModifyExist
 * dialog for a renamed action answered from a timer, and ReplaceExist deleting the old states and
 * actions.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using RecordTypeExporter;
using StateMachine2UML;
using Xunit;

namespace Tests
{
    public class RecordTypeDescriptionTests
    {
        /// <summary>
        /// Each rule's message is a format string with a slot for the quoted page name.
        /// </summary>
        static readonly ResourceManager Messages = new ResourceManager("RecordTypeExporter.Properties.Resources", typeof(RecordTypeDescription).Assembly);

        /// <summary>
        /// Submit enters New from the initial state. Rest adds Work and Back between New and Done,
        /// plus an unnamed flow from Done to the final state, so Submit + Rest is a valid page.
        /// </summary>
        const string Submit = "Submit:Initial State>New|";
        const string Rest = "Work:New>Done|Back:Done>New|:Done>Final State";

        // The sample schema's record type Defect as drawn, with one action renamed.
        const string Defect = "Submit:Initial State>Submitted|Assign:Submitted>Assigned|Duplicate:Submitted>Duplicated|Open:Assigned>Working|"
            + "Resolve:Working>Resolved|Finish:Resolved>Closed|Reopen:Resolved>Assigned|Reopen:Closed>Assigned|Reopen:Duplicated>Assigned";

        /// <summary>
        /// One page "Page" in the tables that UMLDiagramXMLConverter gives: "Name:From>To" adds a
        /// flow and its states, "+Name" adds one more state of that name.
        /// </summary>
        static DataSet Diagram(string spec)
        {
            DataSet diagram = new DataSet();
            // The single page has ID "1" and name "Page", which the listing, Validate and message
            // checks rely on.
            diagram.Tables.Add("Page").Columns.AddRange(new[] { new DataColumn("ID"), new DataColumn("Name") });
            diagram.Tables["Page"].Rows.Add("1", "Page");
            DataTable states = diagram.Tables.Add("State");
            // Columns added by name alone hold strings, so every value is compared as a string.
            foreach (string column in "ID PageID Type Name".Split())
                states.Columns.Add(column);
            DataTable flows = diagram.Tables.Add("Flow");
            foreach (string column in "ID PageID Name FromID ToID FromName ToName Points LabelPos".Split())
                flows.Columns.Add(column);
            // RemoveEmptyEntries lets specs be joined even when a piece ends with "|", as Submit +
            // Rest + "|..." does.
            foreach (string part in spec.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // "+Name" always adds a row, even when the name exists, which is how the duplicate
                // states for NoSameStateName and OnlyOneInit are made.
                if (part.StartsWith("+"))
                {
                    AddState(states, part.Substring(1));
                    continue;
                }
                // "Work:New>Done" gives the name "Work" and the ends "New" and "Done".
                // ":Done>Final State" has an empty name, and "Loose:New>" has an empty target.
                string[] ends = part.Substring(part.IndexOf(':') + 1).Split('>');
                // Flow IDs follow the row count (f0, f1, ...), and Points and LabelPos stay empty.
                flows.Rows.Add("f" + flows.Rows.Count, "1", part.Substring(0, part.IndexOf(':')),
                    StateID(states, ends[0]), StateID(states, ends[1]), ends[0], ends[1], "", "");
            }
            return diagram;
        }

        /// <summary>
        /// Returns the ID of an existing state, or creates the state on its first mention. An empty
        /// name gives the ID "" and adds nothing.
        /// </summary>
        static string StateID(DataTable states, string name)
        {
            if (name.Length == 0)
                return "";
            bool literal = name == "Initial State" || name == "Final State";
            // Pseudostates are matched by Type because AddState leaves their Name empty, so every
            // flow from "Initial State" reuses the first initial state.
            DataRow found = states.Rows.Cast<DataRow>().FirstOrDefault(s => literal ? (string)s["Type"] == name : (string)s["Name"] == name);
            return found != null ? (string)found["ID"] : AddState(states, name);
        }

        static string AddState(DataTable states, string name)
        {
            bool literal = name == "Initial State" || name == "Final State";
            // Rows are never removed, so IDs built from the row count (s0, s1, ...) stay unique.
            string id = "s" + states.Rows.Count;
            // An ordinary state gets Type "State" and its name. A pseudostate gets its literal as
            // Type and an empty name.
            states.Rows.Add(id, "1", literal ? name : "State", literal ? "" : name);
            return id;
        }

        /// <summary>
        /// The export fill of the sample schema is the existing Defect definition that ModifyExist
        /// and ReplaceExist compare against.
        /// </summary>
        static DataSet OldDefinition()
        {
            StateMachine2UMLExporter exporter = new StateMachine2UMLExporter();
            Assert.True(exporter.FillFromFile(Paths.SampleSchema, FillPurpose.Export), exporter.LastError);
            return exporter.ExportableStateMachineDataSet;
        }

        static string[] Export(RecordTypeDescription description, ExportMode mode, DataSet old, string file)
        {
            // Page "1" is exported as record type "Defect" with "defect" as its lower-case form,
            // and the script is read back as windows-1251 lines.
            Assert.True(description.ExportToFile(file, "1", "Defect", "defect", mode, old, "", ""), description.LastError);
            return File.ReadAllLines(file, System.Text.Encoding.GetEncoding("windows-1251"));
        }

        [Fact]
        public void ValidPageIsListedValidatedAndExportedAsNewRecordType()
        {
            RecordTypeDescription description = new RecordTypeDescription(Diagram(Submit + Rest));
            string[][] list = description.GetDiagramList();
            Assert.Equal(new[] { "1" }, list[0]);
            Assert.Equal(new[] { "Page" }, list[1]);
            // IsPageValid is null until Validate has run on the page, true after it passes, and
            // false after it fails.
            Assert.Null(description.IsPageValid("1"));
            Assert.True(description.Validate("1"), description.LastError);
            Assert.True(description.IsPageValid("1"));

            string file = Path.Combine(Paths.NewTempFolder(), "defect.txt");
            string[] lines = Export(description, ExportMode.CreateNew, OldDefinition(), file);
            // States are numbered in order of first appearance: New is 1 and Done is 2. Submit is
            // SUBMIT and the others are CHANGE_STATE. Only Work and Back are legal actions of a
            // state, because Submit leaves the initial state and the unnamed final flow adds none.
            Assert.Contains("ADD entitydef  ( \"Defect\", \"\", defect , REQ_ENTITY , USER_OWNED_ENTITY , FALSE , \"\", \"\", FALSE )", lines);
            Assert.Contains("ADD statedef  ( \"Defect\", \"New\", \"\", 1, \"\", \"\")", lines);
            Assert.Contains("ADD statedef  ( \"Defect\", \"Done\", \"\", 2, \"\", \"\")", lines);
            Assert.Contains("ADD actiondef  ( \"Defect\", \"Submit\", \"\", SUBMIT, \"\", \"\", \"New\", \"\", 0 )", lines);
            Assert.Contains("ADD actiondef  ( \"Defect\", \"Work\", \"\", CHANGE_STATE, \"\", \"\", \"Done\", \"\", 0 )", lines);
            Assert.Contains("ADD actiondef  ( \"Defect\", \"Back\", \"\", CHANGE_STATE, \"\", \"\", \"New\", \"\", 0 )", lines);
            Assert.Contains("ADD state_legal_action  ( \"Defect\", \"New\", \"Work\")", lines);
            Assert.Contains("ADD state_legal_action  ( \"Defect\", \"Done\", \"Back\")", lines);
            Assert.Equal(2, lines.Count(l => l.Contains("state_legal_action")));

            DataSet diagram = Diagram(Submit + Rest);
            // A state of type "Action State" still exports as an ordinary statedef with the same
            // number.
            diagram.Tables["State"].Select("Name='Done'")[0]["Type"] = "Action State";
            lines = Export(new RecordTypeDescription(diagram), ExportMode.CreateNew, OldDefinition(), file);
            Assert.Contains("ADD statedef  ( \"Defect\", \"Done\", \"\", 2, \"\", \"\")", lines);
        }

        [Theory]
        [InlineData("MustInit", Rest)]
        [InlineData("OnlyOneInit", Submit + Rest + "|+Initial State")]
        [InlineData("MustInitFlow", "+Initial State|" + Rest)]
        [InlineData("OnlyOneInitFlow", Submit + Rest + "|Again:Initial State>Done")]
        [InlineData("FinalFlowsWithoutNames", Submit + "Work:New>Done|Back:Done>New|End:Done>Final State")]
        [InlineData("StatesWithFlows", Submit + Rest + "|Drop:New>Lost")]
        [InlineData("NoSelfFlows", Submit + Rest + "|Stay:New>New")]
        [InlineData("SameFlowNameSameEnd", Submit + Rest + "|Work:Lost>New|Out:New>Lost")]
        [InlineData("FlowMustHaveName", Submit + Rest + "|:New>Lost|Out:Lost>New")]
        [InlineData("FlowMustHaveStates", Submit + Rest + "|Loose:New>")]
        [InlineData("RusEng_Dgt", Submit + Rest + "|Go on:Done>Lost|Out:Lost>New")]
        [InlineData("MaxNameLen", Submit + Rest + "|Abcdefghijklmnopqrstuvwxyz:Done>Lost|Out:Lost>New")]
        [InlineData("NoSameStateName", Submit + Rest + "|+New")]
        [InlineData("NoSameFlows", Submit + Rest + "|Again:New>Done")]
        public void EachRuleRefusesAPageThatBreaksIt(string rule, string spec)
        {
            RecordTypeDescription description = new RecordTypeDescription(Diagram(spec));
            Assert.False(description.Validate("1"));
            string message = Messages.GetString(rule);
            // Either placement of the quoted page name is accepted, because a message may put it
            // before or after its slot.
            Assert.True(description.LastError.Contains(string.Format(message, "\"Page\" "))
                || description.LastError.Contains(string.Format(message, " \"Page\"")), description.LastError);
            Assert.False(description.IsPageValid("1"));
        }

        /// <summary>Answers the export's dialog from a timer of the dialog's own message loop.</summary>
        static bool ExportAnswering(DialogResult answer, RecordTypeDescription description, DataSet old, string file)
        {
            // This Windows Forms timer ticks on the thread's message loop, which the modal dialog
            // keeps running while ExportToFile blocks. Ticks that find no FormError open simply
            // return.
            Timer timer = new Timer { Interval = 200 };
            string asked = null;
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.OfType<FormError>().FirstOrDefault();
                if (dialog == null)
                    return;
                // The dialog's single Label holds the question, which must name both the old
                // action "Close" and the new "Finish".
                asked = dialog.Controls.OfType<Label>().Single().Text;
                // Setting DialogResult closes the modal form and hands the answer back to
                // ExportToFile.
                dialog.DialogResult = answer;
            };
            timer.Start();
            bool result = description.ExportToFile(file, "1", "Defect", "defect", ExportMode.ModifyExist, old, "", "");
            // Disposing stops the timer, so it cannot answer a dialog from a later export.
            timer.Dispose();
            Assert.Contains("\"Close\"", asked);
            Assert.Contains("\"Finish\"", asked);
            return result;
        }

        [Fact]
        public void ModifyExistAsksWhetherARenamedActionIsRenamed()
        {
            string file = Path.Combine(Paths.NewTempFolder(), "defect.txt");
            // The Defect spec is the sample's Defect with Close renamed Finish, which makes
            // ModifyExist ask about the rename.
            RecordTypeDescription description = new RecordTypeDescription(Diagram(Defect));
            Assert.True(ExportAnswering(DialogResult.OK, description, OldDefinition(), file), description.LastError);
            string[] lines = File.ReadAllLines(file, System.Text.Encoding.GetEncoding("windows-1251"));
            // With OK, Close is renamed to Finish, unchanged states and actions become MOD lines
            // under their own names, and nothing is deleted.
            Assert.Contains("MOD actiondef  ( \"Defect\", \"Close\", \"Finish\", CHANGE_STATE, \"\", \"\", \"Closed\", \"\", 0 )", lines);
            Assert.Contains("MOD actiondef  ( \"Defect\", \"Duplicate\", \"\", DUPLICATE, \"\", \"\", \"Duplicated\", \"\", 0 )", lines);
            Assert.Contains("MOD statedef  ( \"Defect\", \"Submitted\", \"Submitted\", 1, \"\", \"\")", lines);
            Assert.DoesNotContain(lines, l => l.StartsWith("DEL actiondef") || l.StartsWith("DEL statedef"));

            description = new RecordTypeDescription(Diagram(Defect));
            DataSet old = OldDefinition();
            // With Cancel, the export returns false and LastError ends with the UserCancel text.
            Assert.False(ExportAnswering(DialogResult.Cancel, description, old, file));
            Assert.EndsWith(Messages.GetString("UserCancel"), description.LastError);
            // The file written by the first export is gone after the cancelled one.
            Assert.False(File.Exists(file));

            // The same description and old DataSet still give the rename when reused after a
            // cancel.
            Assert.True(ExportAnswering(DialogResult.OK, description, old, file), description.LastError);
            Assert.Contains("MOD actiondef  ( \"Defect\", \"Close\", \"Finish\", CHANGE_STATE, \"\", \"\", \"Closed\", \"\", 0 )",
                File.ReadAllLines(file, System.Text.Encoding.GetEncoding("windows-1251")));
        }

        [Fact]
        public void ReplaceExistDeletesEveryOldStateAndAction()
        {
            string file = Path.Combine(Paths.NewTempFolder(), "defect.txt");
            // Against a two-state page, every old state gets a DEL line with number 0. Each old
            // action gets exactly one DEL line, even Reopen, which had three flows. The new states
            // are added from 1.
            string[] lines = Export(new RecordTypeDescription(Diagram(Submit + Rest)), ExportMode.ReplaceExist, OldDefinition(), file);
            foreach (string state in "Submitted Assigned Working Resolved Closed Duplicated".Split())
                Assert.Contains("DEL statedef  ( \"Defect\", \"" + state + "\", \"\", 0, \"\", \"\")", lines);
            foreach (string action in "Submit Assign Duplicate Open Resolve Close Reopen".Split())
                Assert.Single(lines, l => l.StartsWith("DEL actiondef  ( \"Defect\", \"" + action + "\""));
            Assert.Contains("MOD entitydef  ( \"Defect\", \"\",  , REQ_ENTITY , USER_OWNED_ENTITY , FALSE , \"\", \"\", FALSE )", lines);
            Assert.Contains("ADD statedef  ( \"Defect\", \"New\", \"\", 1, \"\", \"\")", lines);
        }
    }
}
