using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;

using Microsoft.SqlServer.Dts.Runtime;
using Application = Microsoft.SqlServer.Dts.Runtime.Application;

namespace SYVOTIX.SSIS.Processor.Process
{
    public class PackagePreprocessor
    {
        /// <summary>
        /// Preprocesses package XML replacing &amp;lt; with &lt;
        /// and &amp;gt; with &gt;.
        /// </summary>
        /// <param name="pckg">The XML.</param>
        /// <returns>Processed XML.</returns>
        public static string Preprocess(string pckg)
        {
            // Only these two entities are unescaped; "&lt;a&gt;" becomes "<a>", while "&amp;"
            // stays as is.
            return pckg.Replace("&lt;", "<").Replace("&gt;", ">");
        }

        /// <summary>
        /// Returns a new temp file path; failures are shown in a message box instead of being
        /// thrown.
        /// </summary>
        public static string PreprocessFile(string file)
        {
            string Result = string.Empty;

            try
            {
                Result = Path.GetTempFileName();
                string Buffer = File.ReadAllText(file);
                File.WriteAllText(Result, Preprocess(Buffer));
            }
            catch (Exception Er)
            {
                MessageBox.Show("Unable to create temp file for package processing: \r\n" + Er.Message);
            }

            return Result;
        }

        public static string PreprocessXml(string file, string password)
        {
            string Result = file;
            // With a password, the package goes through the runtime and is saved back as XML to a
            // temp file; any failure keeps the original file.
            if (!string.IsNullOrEmpty(password))
            {
                try
                {
                    Application application = new Application();
                    application.PackagePassword = password;
                  
                    Package package = application.LoadPackage(Result, null);

                    package.PackagePassword = password;
                    string Xml = "";
                  
                    package.SaveToXML(out Xml, null);

                    Result = Path.GetTempFileName();
                    File.WriteAllText(Result, Xml);
                }
                catch { }
            }
            // Both paths end in the variable-value unescaping below.
            return PreprocessXml(Result);
        }

        /// <summary>
        /// Unescapes the values of package variables in the package XML
        /// and saves the result to a temporary file.
        /// </summary>
        /// <param name="file">The package file.</param>
        /// <returns>Path of the processed file.</returns>
        public static string PreprocessXml(string file)
        {
            XmlDocument XMLDoc = new XmlDocument();
            // Keeps loading from resolving external DTDs or entities.
            XMLDoc.XmlResolver = null;
            XMLDoc.Load(file);
            XPathNavigator Document = XMLDoc.CreateNavigator();
            XmlNamespaceManager Nsmgr = new XmlNamespaceManager(Document.NameTable);
            // The prefix used in the query must map to this exact namespace URI or nothing is
            // selected.
            Nsmgr.AddNamespace("DTS", "www.microsoft.com/SqlServer/Dts");

            foreach (XPathNavigator Navigator in Document.Select("//DTS:PackageVariable[DTS:Property/@DTS:Name=\"PackageVariableValue\"]/DTS:Property[@DTS:Name=\"PackageVariableValue\"]", Nsmgr))
            {
                // The escaped text becomes markup: ReplaceSelf parses the string, so the unescaped
                // value must be well-formed XML.
                string Buffer = Preprocess(Navigator.InnerXml);
                Navigator.ReplaceSelf(Buffer);
            }
            // Each call creates a new temp file, and nothing here deletes it.
            string Result = Path.GetTempFileName();
            XMLDoc.Save(Result);
            return Result;
        }
    }
}
