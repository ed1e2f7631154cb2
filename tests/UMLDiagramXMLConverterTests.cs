/*
 * Round-trips the exporter's Visio 2003 and StarUML output through UMLDiagramXMLConverterClass and
 * compares the resulting Page, State and Flow tables with the expectations in
 * StateMachine2UMLExportTests. The rebuilt data set is then checked with
 * RecordTypeDescription.Validate. A separate test checks that unreadable input or an unaccepted
 * document type gives null with LastError set. The SourceType alias separates the exporter's
 * DocumentType from the converter's.
 */
using System.Data;
using System.Linq;
using System.IO;
using System.Resources;
using RecordTypeExporter;
using UMLDiagramXMLConverter;
using Xunit;
using SourceType = StateMachine2UML.DocumentType;

namespace Tests
{
    public class UMLDiagramXMLConverterTests
    {
        [Theory]
        [InlineData(SourceType.Visio2003, DocumentType.Visio2003)]
        [InlineData(SourceType.StarUML, DocumentType.StarUML)]
        public void ExportedDiagramReadsBack(SourceType source, DocumentType type)
        {
            var converter = new UMLDiagramXMLConverterClass();
            DataSet ds = converter.ConvertXMLDocument(StateMachine2UMLExportTests.Export(source), type);
            Assert.True(ds != null, converter.LastError);
            // Exactly one page is expected, named after the exported record type.
            DataRow page = Assert.Single(ds.Tables["Page"].Rows.Cast<DataRow>());
            Assert.Equal("Defect", page["Name"]);
            Assert.Equal(StateMachine2UMLExportTests.DefectStates,
                StateMachine2UMLExportTests.Rows(ds.Tables["State"], r => r["Type"] + ":" + r["Name"]));
            // The converter names the flow end points FromName and ToName, unlike the exporter's
            // FromState and ToState.
            Assert.Equal(StateMachine2UMLExportTests.DefectFlows,
                StateMachine2UMLExportTests.Rows(ds.Tables["Flow"], r => r["Name"] + ":" + r["FromName"] + ">" + r["ToName"]));
            var description = new RecordTypeDescription(ds);
            // Validation takes the page's ID as a string.
            Assert.True(description.Validate(page["ID"].ToString()), description.LastError);
        }

        [Fact]
        public void BadInputGivesNull()
        {
            var converter = new UMLDiagramXMLConverterClass();
            string file = Path.Combine(Paths.NewTempFolder(), "plain.txt");
            File.WriteAllText(file, "not xml");
            // Text that is not XML must give null and some non-empty message.
            Assert.Null(converter.ConvertXMLDocument(file, DocumentType.Visio2003));
            Assert.False(string.IsNullOrEmpty(converter.LastError));
            // The same converter is reused, so LastError must be replaced by the WrongFileType
            // message for this cast value.
            Assert.Null(converter.ConvertXMLDocument(file, (DocumentType)7));
            Assert.Equal(new ResourceManager("UMLDiagramXMLConverter.Properties.Resources",
                typeof(UMLDiagramXMLConverterClass).Assembly).GetString("WrongFileType"), converter.LastError);
        }
    }
}
