/*
 * Tests the Word XML documentation that WriteSchemaInfo writes and ReadDescriptions reads back,
 * using the sample schema filled for documentation. Titles gives each chapter a distinct marker,
 * so a test can search the file text for it. Filled and Write wrap the fill and the write and
 * assert that each succeeds. The cases cover a full document with a picture, the Include switches,
 * writing into an existing Word template, a fill stopped at the first revision, and the resource
 * texts given on failure.
 */
using System.Data;
using System.Drawing;
using System.IO;
using System.Resources;
using StateMachine2UML;
using Xunit;

namespace Tests
{
    public class Info2WordTests
    {
        /// <summary>
        /// This uses the same base name and assembly as the library's Resources class, so expected
        /// errors match the texts the exporter reports.
        /// </summary>
        static readonly ResourceManager Res = new ResourceManager(
            "StateMachine2UML.Properties.Resources", typeof(StateMachine2UMLExporter).Assembly);

        static SaveDocInfo Titles()
        {
            SaveDocInfo s = new SaveDocInfo();
            s.SchemaChapter = "CH-Schema"; s.SchemaCommonInfoChapter = "CH-Props";
            s.SchemaEntitiesRelationChapter = "CH-EntRel"; s.StatefulEntitiesChapter = "CH-Stateful";
            s.StatelessEntitiesChapter = "CH-Stateless"; s.DiagramChapter = "CH-Diagram";
            s.TransitionsMatrixChapter = "CH-Matrix"; s.ActionsChapter = "CH-Actions";
            s.FieldsChapter = "CH-Fields"; s.FieldsRelationChapter = "CH-FieldRel";
            s.BehaviorsChapter = "CH-Behavior"; s.CreatorInfo = "CH-Creator";
            return s;
        }

        /// <summary>
        /// The default 0 leads to SchemaVersion 2 in the checks below, while 1 stops at the first
        /// revision.
        /// </summary>
        static StateMachine2UMLExporter Filled(int version = 0)
        {
            StateMachine2UMLExporter e = new StateMachine2UMLExporter();
            Assert.True(e.FillFromFile(Paths.SampleSchema, FillPurpose.Documentation, version), e.LastError);
            return e;
        }

        static string Write(StateMachine2UMLExporter e, SaveDocInfo s, params EntityImage[] images)
        {
            // Each write goes to its own new temporary folder, so the outputs of different tests
            // never collide.
            string file = Path.Combine(Paths.NewTempFolder(), "doc.xml");
            Assert.True(e.WriteSchemaInfo(file, InfoFormat.WordDocument, images, s), e.LastError);
            return file;
        }

        [Fact]
        public void DocumentHoldsChaptersPictureAndGivesDescriptionsBack()
        {
            StateMachine2UMLExporter e = Filled();
            string file = Write(e, Titles(), new EntityImage("Defect", new Bitmap(40, 30)));
            string text = File.ReadAllText(file);
            // The markers are every chapter title, the inline picture parts made from the bitmap,
            // the Word progid, and texts taken from the schema.
            foreach (string s in new[] { "CH-Schema", "CH-Props", "CH-EntRel", "CH-Stateful", "CH-Stateless",
                "CH-Diagram", "CH-Matrix", "CH-Actions", "CH-Fields", "CH-FieldRel", "CH-Behavior", "CH-Creator",
                "<w:binData", "<v:imagedata", "progid=\"Word.Document\"", "Defect tracking sample schema",
                "Managers", "Defect_Resolve_Validation", "Working" })
                Assert.Contains(s, text);

            Assert.True(e.ReadDescriptions(file), e.LastError);
            Assert.Equal("Tracking", e.FieldsDescription.SchemaName);
            Assert.Equal(2, e.FieldsDescription.SchemaVersion);
            DataTable read = e.FieldsDescription.DescriptionData;
            int described = 0;
            foreach (DataRow f in e.DocumentationStateMachineDataSet.Tables["Field"].Rows)
            {
                // Every documentation field must come back exactly once under its entity and field
                // name, with its description unchanged.
                DataRow[] r = read.Select(string.Format("EntityName='{0}' and FieldName='{1}'", f["EntityName"], f["Name"]));
                Assert.Single(r);
                Assert.Equal(f["Description"].ToString(), r[0]["Description"].ToString());
                // Two descriptions in the sample span several lines, which shows that line breaks
                // survive the round trip.
                if (f["Description"].ToString().Contains("\n")) described++;
            }
            Assert.Equal(2, described);
        }

        [Fact]
        public void SwitchesDropTheirParts()
        {
            SaveDocInfo s = Titles();
            s.IncludeTransitionMatrix = s.IncludeActions = s.IncludeBehavior = false;
            s.IncludeSchemaProprties = s.IncludeEntityRelations = false;
            // UserDefined keeps user fields such as Headline and drops system fields such as dbid.
            // With no images passed, the diagram chapter is absent too.
            s.IncludeFields = IncludeFieldesType.UserDefined;
            s.IncludeFieldRelations = IncludeFieldsRelationsType.None;
            string text = File.ReadAllText(Write(Filled(), s));
            foreach (string t in new[] { "CH-Props", "CH-EntRel", "CH-Matrix", "CH-Actions", "CH-FieldRel",
                "CH-Behavior", "CH-Diagram", "help-text;Defect;dbid;" })
                Assert.DoesNotContain(t, text);
            Assert.Contains("help-text;Defect;Headline;", text);

            // With fields off, the fields chapter and every help-text marker are gone. Actions are
            // back on but without access control, so "Managers" disappears while
            // "Defect_Close_Commit" stays.
            s.IncludeFields = IncludeFieldesType.None;
            s.IncludeActions = true;
            s.IncludeActionsProperties.IncludeAccessControl = false;
            text = File.ReadAllText(Write(Filled(), s));
            Assert.DoesNotContain("CH-Fields", text);
            Assert.DoesNotContain("help-text;", text);
            Assert.DoesNotContain("Managers", text);
            Assert.Contains("Defect_Close_Commit", text);
        }

        [Fact]
        public void TemplateKeepsItsStyle()
        {
            string file = Path.Combine(Paths.NewTempFolder(), "template.xml");
            // This is a minimal template: a heading 1 style with the custom id CorpStyle42, one
            // paragraph of text, and a closing sectPr.
            File.WriteAllText(file, "<?xml version=\"1.0\"?><?mso-application progid=\"Word.Document\"?>"
                + "<w:wordDocument xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\">"
                + "<w:styles><w:style w:type=\"paragraph\" w:styleId=\"CorpStyle42\"><w:name w:val=\"heading 1\"/></w:style></w:styles>"
                + "<w:body><w:p><w:r><w:t>Template text</w:t></w:r></w:p><w:sectPr/></w:body></w:wordDocument>");
            StateMachine2UMLExporter e = Filled();
            Assert.True(e.WriteSchemaInfo(file, InfoFormat.WordTemplate, new EntityImage[0], Titles()), e.LastError);
            string text = File.ReadAllText(file);
            // The output keeps the template's style and text and refers to the heading by
            // CorpStyle42 rather than Heading1, while Heading2 still appears; the chapters go
            // before sectPr.
            foreach (string t in new[] { "w:styleId=\"CorpStyle42\"", "w:val=\"CorpStyle42\"", "Template text", "CH-Fields", "Heading2" })
                Assert.Contains(t, text);
            Assert.DoesNotContain("Heading1", text);
            Assert.True(text.IndexOf("CH-Fields") < text.IndexOf("<w:sectPr"));
            // A file written into a template reads back like a fresh document.
            Assert.True(e.ReadDescriptions(file), e.LastError);
            Assert.Equal(2, e.FieldsDescription.SchemaVersion);
        }

        [Fact]
        public void FirstRevisionStopsThere()
        {
            // At revision 1 the document has Opened and Postpone but no Working, and it reads back
            // as version 1.
            StateMachine2UMLExporter e = Filled(1);
            string file = Write(e, Titles());
            string text = File.ReadAllText(file);
            Assert.Contains("Opened", text);
            Assert.Contains("Postpone", text);
            Assert.DoesNotContain("Working", text);
            Assert.True(e.ReadDescriptions(file), e.LastError);
            Assert.Equal(1, e.FieldsDescription.SchemaVersion);
        }

        [Fact]
        public void ErrorsGiveResourceTexts()
        {
            StateMachine2UMLExporter e = Filled();
            string file = Path.Combine(Paths.NewTempFolder(), "doc.xml");
            // An image for an entity the schema lacks makes the write fail with the EntityNotFound
            // text.
            Assert.False(e.WriteSchemaInfo(file, InfoFormat.WordDocument,
                new[] { new EntityImage("Nobody", new Bitmap(4, 4)) }, Titles()));
            Assert.Equal(Res.GetString("EntityNotFound"), e.LastError);

            SaveDocInfo s = Titles();
            // A document written without fields holds no descriptions, so reading it fails with
            // InvalidDescription.
            s.IncludeFields = IncludeFieldesType.None;
            Assert.False(e.ReadDescriptions(Write(e, s)));
            Assert.Equal(Res.GetString("InvalidDescription"), e.LastError);
        }
    }
}
