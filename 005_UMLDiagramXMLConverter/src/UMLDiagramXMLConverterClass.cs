/*
 * Converts a diagram's XML file into a DataSet by running it through an XSLT stylesheet stored as
 * a string resource and chosen by document type. ConvertXMLDocument picks the stylesheet and
 * passes it to TransformXML, which writes it to the temp folder, applies it to the input file and
 * reads the output file into a DataSet. Failures return null and leave their message in the shared
 * error field read through LastError.
 */
using System;
using System.Xml.Xsl;
using System.Data;
using System.IO;
using System.Reflection;
using System.Resources;
using UMLDiagramXMLConverter.Properties;

namespace UMLDiagramXMLConverter
{
    public enum DocumentType { Visio2003, StarUML }
    public class UMLDiagramXMLConverterClass
    {
        private String error;
        /// <summary>
        /// A successful call does not clear this, so it may still hold the message from an earlier
        /// failure.
        /// </summary>
        public String LastError { get { return error; } }
        public DataSet ConvertXMLDocument(String FileName, DocumentType Type)
        {
            ResourceManager rm = new ResourceManager("UMLDiagramXMLConverter.Properties.Resources",
                System.Reflection.Assembly.GetExecutingAssembly());
            switch (Type)
            {
                case DocumentType.Visio2003:
                    return TransformXML(FileName,Resources.Visio2003);
                case DocumentType.StarUML:
                    return TransformXML(FileName,Resources.StarUML);
                // A value outside the enum, such as a cast integer, lands here and gets a
                // localized message and a null result.
                default:
                    {
                        error = rm.GetString("WrongFileType");
                        return null;
                    }
            }

        }
        
        private DataSet TransformXML(String FileName, String StyleSheet)
        {
            DataSet resultSet = null;
            String tempFolder;

            try
            {
                // The returned path ends with a directory separator, so file names are appended by
                // plain concatenation.
                tempFolder = Path.GetTempPath();		
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;

            }

            try
            {
                File.WriteAllText(tempFolder + "transform.xsl", StyleSheet);

                XslCompiledTransform transform = new XslCompiledTransform();

                transform.Load(tempFolder + "transform.xsl");
                transform.Transform(FileName, tempFolder + "result.xml");
                resultSet = new DataSet();
                resultSet.ReadXml(tempFolder + "result.xml");
                // The Flow table exists only if the output has Flow elements; its rows must have
                // Points and LabelPos columns, or the exception makes the call return null.
                if (resultSet.Tables["Flow"] != null)
                {
                    foreach (DataRow flow in resultSet.Tables["Flow"].Rows)
                    {
                        // For example, "1,2;3,4" becomes "1\n2\n3\n4", with one number per line,
                        // while LabelPos splits only on commas.
                        flow["Points"] = flow["Points"].ToString().Replace(",", "\n").Replace(";", "\n");
                        flow["LabelPos"] = flow["LabelPos"].ToString().Replace(",", "\n");
                    }
                }

                return resultSet;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
            finally
            {
                // Each delete has its own try, so failing to remove one file neither skips the
                // other nor replaces the result.
                try
                {
                    if (File.Exists(tempFolder + "result.xml")) File.Delete(tempFolder + "result.xml");
                }
                catch
                {
                }
                try
                {
                    if (File.Exists(tempFolder + "transform.xsl")) File.Delete(tempFolder + "transform.xsl");
                }
                catch
                {
                }
            }
        }
    }
}
