/*
 * Tests FillFromSchema, which runs cqload.exe by name. The static constructor puts the test folder
 * on PATH. One test checks that the SAMPLE dbset gives the same entity, state and flow counts as
 * filling from the schema file directly. The other checks that an unknown dbset gives the
 * ConnectError resource text.
 */
using System;
using System.IO;
using System.Resources;
using StateMachine2UML;
using Xunit;

namespace Tests
{
    public class FillFromSchemaTests
    {
        static FillFromSchemaTests()
        {
            // FillFromSchema starts "cqload.exe" by name: the stand-in is built beside the tests.
            string path = Environment.GetEnvironmentVariable("PATH");
            // The Contains check keeps PATH from growing when the folder is already on it.
            if (!path.Contains(AppDomain.CurrentDomain.BaseDirectory))
                Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + Path.PathSeparator + path);
        }

        [Fact]
        public void FillsTheExportDataFromTheExportedSchema()
        {
            StateMachine2UMLExporter fromSchema = new StateMachine2UMLExporter();
            // "SAMPLE" names the dbset folder and "Tracking" the schema; the empty password is
            // passed as it is.
            Assert.True(fromSchema.FillFromSchema("SAMPLE", "Tracking", "admin", ""), fromSchema.LastError);
            StateMachine2UMLExporter fromFile = new StateMachine2UMLExporter();
            Assert.True(fromFile.FillFromFile(Paths.SampleSchema, FillPurpose.Export));

            Assert.Equal("Defect", fromSchema.ExportableEntities.Rows[0]["Name"]);
            foreach (string table in new[] { "Entity", "State", "Flow" })
                Assert.Equal(fromFile.ExportableStateMachineDataSet.Tables[table].Rows.Count,
                    fromSchema.ExportableStateMachineDataSet.Tables[table].Rows.Count);
        }

        [Fact]
        public void UnknownConnectionIsAConnectError()
        {
            StateMachine2UMLExporter exporter = new StateMachine2UMLExporter();
            Assert.False(exporter.FillFromSchema("NOSUCHDB", "Tracking", "admin", ""));
            // The expected text comes from the library's own resources, so the check follows
            // whichever culture they resolve to.
            Assert.Equal(new ResourceManager("StateMachine2UML.Properties.Resources",
                typeof(StateMachine2UMLExporter).Assembly).GetString("ConnectError"), exporter.LastError);
        }
    }
}
