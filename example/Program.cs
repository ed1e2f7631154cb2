/*
 * Runs the libraries end to end on one schema text file. It can first report a licence file. It
 * fills a StateMachine2UMLExporter from the schema, exports the record type's state machine as a
 * Visio 2003 and a StarUML diagram, and reads each file back through UMLDiagramXMLConverterClass.
 * The first diagram read back feeds RecordTypeDescription, which lists its pages, validates the
 * first one and writes a change script in CreateNew mode. A second exporter, filled for
 * documentation, writes a Word XML document and reads the field descriptions back from it. Every
 * step reports through Step, the first failure ends the run with exit code 1, and a full run
 * returns 0.
 */
using System;
using System.Data;
using System.IO;
using GarvoTro;
using RecordTypeExporter;
using StateMachine2UML;
using UMLDiagramXMLConverter;

namespace Example
{
    /// <summary>
    /// Walks the chain of the parts on a schema export:
    /// Example.exe [schema file] [record type] [output folder] [licence file]
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // With no arguments the schema is the sample Tracking.txt, four folders above the base
            // directory, and schemaName becomes "Tracking".
            string schemaFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "..", "..", "..", "..", "stubs", "cqload", "repository", "SAMPLE", "Tracking.txt");
            string recordType = args.Length > 1 ? args[1] : "Defect";
            string output = args.Length > 2 ? args[2] : "output";
            string schemaName = Path.GetFileNameWithoutExtension(schemaFile);
            // CreateDirectory does nothing when the folder already exists, so reruns into the same
            // output folder work.
            Directory.CreateDirectory(output);

            // The licence is only reported: a failed read prints LastError and the run goes on.
            if (args.Length > 3)
            {
                LicenseClass license = new LicenseClass();
                Console.WriteLine(license.ReadLicenseData(args[3])
                    ? "Licence: " + license.ApplicationIdentifier + ", " + license.CompanyName
                    : "Licence: " + license.LastError);
            }

            StateMachine2UMLExporter exporter = new StateMachine2UMLExporter();
            // The Export fill provides ExportableEntities and ExportableStateMachineDataSet, which
            // the diagram exports and the later change script both read.
            if (!Step("FillFromFile(Export)", exporter.FillFromFile(schemaFile, FillPurpose.Export), exporter.LastError))
                return 1;
            Console.WriteLine("  entities: " + exporter.ExportableEntities.Rows.Count);

            UMLDiagramXMLConverterClass converter = new UMLDiagramXMLConverterClass();
            DataSet diagram = null;
            // Visio2003 comes first, and that order decides which read-back DataSet is kept below.
            foreach (UMLDiagramXMLConverter.DocumentType type in new[] { UMLDiagramXMLConverter.DocumentType.Visio2003, UMLDiagramXMLConverter.DocumentType.StarUML })
            {
                // The extension follows the type, so the defaults give output/Defect.vdx and then
                // output/Defect.uml.
                string file = Path.Combine(output, recordType + (type == UMLDiagramXMLConverter.DocumentType.Visio2003 ? ".vdx" : ".uml"));
                // The converter's enum value is cast to the exporter's DocumentType, so the two
                // enums must give the same underlying number to the same format.
                if (!Step("ExportToFile(" + type + ") -> " + file, exporter.ExportToFile(file,
                    (StateMachine2UML.DocumentType)type, schemaName, schemaName, recordType), exporter.LastError))
                    return 1;
                // Reading each written file back checks that the export parses into State and Flow
                // tables, whose sizes are printed.
                DataSet read = converter.ConvertXMLDocument(file, type);
                if (!Step("ConvertXMLDocument(" + type + ")", read != null, converter.LastError))
                    return 1;
                Console.WriteLine("  states: " + read.Tables["State"].Rows.Count + ", flows: " + read.Tables["Flow"].Rows.Count);
                // The ?? operator keeps only the first DataSet, the Visio2003 one; the StarUML
                // result is only counted.
                diagram = diagram ?? read;
            }

            RecordTypeDescription description = new RecordTypeDescription(diagram);
            // pages[0] holds page IDs and pages[1] the matching names; only the first page is
            // validated and exported.
            string[][] pages = description.GetDiagramList();
            if (!Step("GetDiagramList", pages != null, description.LastError))
                return 1;
            Console.WriteLine("  pages: " + string.Join(", ", pages[1]));
            // Validate takes the page ID, pages[0][0], while the label shows its name.
            if (!Step("Validate(" + pages[1][0] + ")", description.Validate(pages[0][0]), description.LastError))
                return 1;
            string change = Path.Combine(output, recordType + ".txt");
            // The old definition from the export fill goes in with CreateNew, and
            // recordType.ToLower() gives "defect" for "Defect".
            if (!Step("ExportToFile(CreateNew) -> " + change, description.ExportToFile(change, pages[0][0], recordType,
                recordType.ToLower(), ExportMode.CreateNew, exporter.ExportableStateMachineDataSet, "", ""), description.LastError))
                return 1;

            // The documentation fill runs on its own exporter, apart from the export fill above.
            StateMachine2UMLExporter documentation = new StateMachine2UMLExporter();
            if (!Step("FillFromFile(Documentation)", documentation.FillFromFile(schemaFile, FillPurpose.Documentation), documentation.LastError))
                return 1;
            // These titles become the chapter headings of the written document.
            SaveDocInfo info = new SaveDocInfo();
            info.SchemaChapter = "Схема";
            info.SchemaCommonInfoChapter = "Свойства схемы";
            info.SchemaEntitiesRelationChapter = "Связи сущностей";
            info.StatefulEntitiesChapter = "Сущности с состояниями";
            info.StatelessEntitiesChapter = "Сущности без состояний";
            info.DiagramChapter = "Диаграмма состояний";
            info.TransitionsMatrixChapter = "Матрица переходов";
            info.ActionsChapter = "Действия";
            info.FieldsChapter = "Поля";
            info.FieldsRelationChapter = "Связи полей";
            info.BehaviorsChapter = "Поведение полей";
            string document = Path.Combine(output, schemaName + ".doc.xml");
            // An empty image array is passed, so no entity pictures are written.
            if (!Step("WriteSchemaInfo(WordDocument) -> " + document, documentation.WriteSchemaInfo(document,
                InfoFormat.WordDocument, new EntityImage[0], info), documentation.LastError))
                return 1;
            // ReadDescriptions parses the file just written and fills
            // FieldsDescription.DescriptionData.
            if (!Step("ReadDescriptions", documentation.ReadDescriptions(document), documentation.LastError))
                return 1;
            Console.WriteLine("  described fields: " + documentation.FieldsDescription.DescriptionData.Rows.Count);
            return 0;
        }

        /// <summary>
        /// Arguments are evaluated left to right, so the caller reads error after the step's own
        /// call has run. The method returns done unchanged, so a call can be written as if
        /// (!Step(...)) return 1.
        /// </summary>
        static bool Step(string name, bool done, string error)
        {
            Console.WriteLine(name + ": " + (done ? "OK" : error));
            return done;
        }
    }
}
