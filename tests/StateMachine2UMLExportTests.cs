/*
 * Exercises StateMachine2UMLExporter end to end on a sample schema and on small schema files
 * written at run time. Sample loads Paths.SampleSchema for export, Export writes the Defect record
 * type to a fresh temp folder, and Rows turns a DataTable into a sorted string array. The expected
 * Defect states and flows are shared with the converter tests, which read the exported files back.
 * Failure cases check the boolean result, the exact LastError text from the exporter's own
 * resources, and that earlier data or files are left as they were.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml;
using StateMachine2UML;
using Xunit;

namespace Tests
{
    public class StateMachine2UMLExportTests
    {
        // The sample's Defect at its last revision: Opened renamed to Working, Postpone deleted.
        internal static readonly string[] DefectStates =
        {
            "Initial State:", "State:Assigned", "State:Closed", "State:Duplicated",
            "State:Resolved", "State:Submitted", "State:Working"
        };
        internal static readonly string[] DefectFlows =
        {
            "Assign:Submitted>Assigned", "Close:Resolved>Closed", "Duplicate:Submitted>Duplicated",
            "Open:Assigned>Working", "Reopen:Closed>Assigned", "Reopen:Duplicated>Assigned",
            "Reopen:Resolved>Assigned", "Resolve:Working>Resolved", "Submit:Initial State>Submitted"
        };

        /// <summary>
        /// Projects each row to a string and sorts with ordinal comparison, so the result depends
        /// on neither row order nor culture; Assert.Equal then compares the arrays element by
        /// element, so duplicates and counts matter too.
        /// </summary>
        internal static string[] Rows(DataTable table, Func<DataRow, string> text)
        {
            return table.Rows.Cast<DataRow>().Select(text).OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Reads the message from the exporter assembly's resources, so tests match LastError
        /// exactly without copying the text.
        /// </summary>
        static string Resource(string name)
        {
            return new ResourceManager("StateMachine2UML.Properties.Resources",
                typeof(StateMachine2UMLExporter).Assembly).GetString(name);
        }

        /// <summary>
        /// Each call builds a new exporter. On failure the assertion shows LastError as its
        /// message.
        /// </summary>
        static StateMachine2UMLExporter Sample()
        {
            var exporter = new StateMachine2UMLExporter();
            Assert.True(exporter.FillFromFile(Paths.SampleSchema, FillPurpose.Export), exporter.LastError);
            return exporter;
        }

        /// <summary>
        /// The file is always named Defect.xml, whatever the document type. The returned path is
        /// also used by UMLDiagramXMLConverterTests.
        /// </summary>
        internal static string Export(DocumentType type)
        {
            var exporter = Sample();
            string file = Path.Combine(Paths.NewTempFolder(), "Defect.xml");
            Assert.True(exporter.ExportToFile(file, type, "CQ", "Tracking", "Defect"), exporter.LastError);
            return file;
        }

        [Fact]
        public void FillFromFileAppliesTheLastRevision()
        {
            // Only one entity is expected, and states and flows are compared with their type or
            // end points included, so a rename or deletion that was not applied shows up as an
            // extra or missing row.
            DataSet ds = Sample().ExportableStateMachineDataSet;
            Assert.Equal(new[] { "Defect" }, Rows(ds.Tables["Entity"], r => (string)r["Name"]));
            Assert.Equal(DefectStates, Rows(ds.Tables["State"], r => r["Type"] + ":" + r["Name"]));
            Assert.Equal(DefectFlows, Rows(ds.Tables["Flow"], r => r["Name"] + ":" + r["FromState"] + ">" + r["ToState"]));
        }

        [Theory]
        [InlineData(DocumentType.Visio2003, "//v:Shape[@Master='23']/v:Shapes/v:Shape[@NameU='Name']/v:Text", "//v:Shape[@Master='25']/v:Text")]
        [InlineData(DocumentType.StarUML, "//XPD:OBJ[@type='UMLActionState']/XPD:ATTR[@name='Name']", "//XPD:OBJ[@type='UMLTransition']/XPD:ATTR[@name='Name']")]
        public void ExportToFileWritesEveryStateAndTransition(DocumentType type, string states, string flows)
        {
            var doc = new XmlDocument();
            doc.Load(Export(type));
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("v", "http://schemas.microsoft.com/visio/2003/core");
            ns.AddNamespace("XPD", "http://www.staruml.com");
            Func<string, string[]> texts = path => doc.SelectNodes(path, ns).Cast<XmlNode>()
                .Select(n => n.InnerText).OrderBy(s => s, StringComparer.Ordinal).ToArray();
            // Ordinal sorting puts "Initial State:" first, so Skip(1) drops it, and Substring(6)
            // strips "State:"; for example "State:Assigned" becomes "Assigned". The diagram is
            // expected to name only the ordinary states.
            Assert.Equal(DefectStates.Skip(1).Select(s => s.Substring(6)), texts(states));
            // Only the flow name is kept, for example "Assign:Submitted>Assigned" becomes
            // "Assign". The three "Reopen" entries stay separate, so each of them must be written.
            Assert.Equal(DefectFlows.Select(s => s.Remove(s.IndexOf(':'))), texts(flows));
        }

        [Fact]
        public void StarUMLCountsOnlyTransitionsItWrites()
        {
            // The minimal schema has one state, New, a Submit action into New and a Drop action
            // toward "Final State" that is legal in New.
            string schema = Path.Combine(Paths.NewTempFolder(), "task.txt");
            File.WriteAllText(schema,
                "ADD entitydef  ( \"Task\", \"\", Task , REQ_ENTITY , USER_OWNED_ENTITY , FALSE , \"\", \"\", FALSE )\n" +
                "ADD statedef  ( \"Task\", \"New\", \"\", 1, \"\", \"\")\n" +
                "ADD actiondef  ( \"Task\", \"Submit\", \"\", SUBMIT, \"\", \"\", \"New\", \"\", 0 )\n" +
                "ADD actiondef  ( \"Task\", \"Drop\", \"\", CHANGE_STATE, \"\", \"\", \"Final State\", \"\", 0 )\n" +
                "ADD state_legal_action  ( \"Task\", \"New\", \"Drop\")\n");
            var exporter = new StateMachine2UMLExporter();
            Assert.True(exporter.FillFromFile(schema, FillPurpose.Export), exporter.LastError);
            string file = Path.Combine(Paths.NewTempFolder(), "Task.uml");
            Assert.True(exporter.ExportToFile(file, DocumentType.StarUML, "CQ", "Tracking", "Task"), exporter.LastError);
            var doc = new XmlDocument();
            doc.Load(file);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("XPD", "http://www.staruml.com");
            // For both lists, the count stored in the "#Transitions" or "#OwnedViews" attribute
            // must equal the number of "Transitions[" or "OwnedViews[" objects actually present in
            // the file.
            foreach (string list in new[] { "Transitions", "OwnedViews" })
                Assert.Equal(doc.SelectSingleNode("//XPD:ATTR[@name='#" + list + "']", ns).InnerText,
                    doc.SelectNodes("//XPD:OBJ[starts-with(@name,'" + list + "[')]", ns).Count.ToString());
        }

        [Fact]
        public void ExportOfAnUnknownRecordTypeFails()
        {
            var exporter = Sample();
            string file = Path.Combine(Paths.NewTempFolder(), "none.vdx");
            // "Nothing" is not a record type in the sample, so the export must fail with NoData
            // and create no file.
            Assert.False(exporter.ExportToFile(file, DocumentType.Visio2003, "CQ", "Tracking", "Nothing"));
            Assert.Equal(Resource("NoData"), exporter.LastError);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void SchemaVersionsAndFieldsAreRead()
        {
            var exporter = Sample();
            // Versions are expected in this order, as number followed by description.
            Assert.Equal(new[] { "1 Initial revision", "2 Opened renamed to Working, Postpone removed" },
                exporter.GetSchemaVersions(Paths.SampleSchema).Select(v => v.VersionNumber + " " + v.VersionDescription));
            // The same exporter is filled again, this time for help text import, which fills
            // FieldList.
            Assert.True(exporter.FillFromFile(Paths.SampleSchema, FillPurpose.HelpTextImport), exporter.LastError);
            Assert.Equal(9, exporter.FieldList.Rows.Count);
            // The two description lines of the Notes field are expected joined by a single
            // newline.
            Assert.Equal("Free notes of the developer\nRequired when the defect is resolved",
                exporter.FieldList.Select("EntityName='Defect' and Name='Notes'")[0]["Description"]);
            Assert.Equal(new[] { "Defect" }, Rows(exporter.ExportableEntities, r => (string)r["Name"]));
        }

        [Fact]
        public void DeletingAMissingStateFailsAndKeepsTheData()
        {
            var exporter = Sample();
            string file = Path.Combine(Paths.NewTempFolder(), "bad.txt");
            // The file deletes a state that does not exist in Defect.
            File.WriteAllText(file,
                "ADD entitydef  ( \"Defect\", \"\", Defect , REQ_ENTITY , USER_OWNED_ENTITY , FALSE , \"\", \"\", FALSE )\n" +
                "DEL statedef  ( \"Defect\", \"Missing\", \"\", 1, \"\", \"\")\n");
            Assert.False(exporter.FillFromFile(file, FillPurpose.Export));
            Assert.Equal(Resource("InvalidStruture"), exporter.LastError);
            // After the failed fill, the state table still holds the seven rows from the sample.
            Assert.Equal(DefectStates.Length, exporter.ExportableStateMachineDataSet.Tables["State"].Rows.Count);
        }
    }
}
