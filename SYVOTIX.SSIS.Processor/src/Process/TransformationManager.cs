using System;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;
using SYVOTIX.SSIS.Processor.IO;
using SYVOTIX.SSIS.Processor.Resource;
using SYVOTIX.SSIS.Processor.Security;

namespace SYVOTIX.SSIS.Processor.Process
{
    /// <summary>
    /// Class to apply transformations
    /// </summary>
    [Serializable]
    public class TransformationManager : BaseManager
    {
       #region Constructors
        /// <summary>
        /// Constructor for the manager class
        /// </summary>
        public TransformationManager()
        {
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Property to be used for getting XSLT from resource.
        /// </summary>
        internal static XslCompiledTransform Xslt
        {
            // Compiled from xsltname on first access and cached until Transform is given another
            // name. Only a stylesheet that loaded is kept.
            get
            {
                if (xslt == null)
                {
                    // Create XSL transform instance
                    XslCompiledTransform loaded = new XslCompiledTransform();

                    // Load the supplied XSLT
                    string content = ResourceProvider.GetResource(xsltname);
                    // The stylesheet is read from an embedded resource, so xsltname must already
                    // hold a manifest resource name.
                    loaded.Load(new XmlTextReader(new StringReader(content)));
                    xslt = loaded;
                }
                return xslt;
            }
        }

        #region Members
        // XSLT document name.
        private static string xsltname = string.Empty;
        #endregion Members

        #region XSLT Document
        private static XslCompiledTransform xslt = null;
        #endregion XSLT Document
        #endregion Properties

        #region Methods
        /// <summary>
        /// Apply XSLT transformation to the supplied XML file
        /// </summary>
        /// <param name="xmlFileName">XML file to transform</param>
        /// <param name="xsltName">XSL transformer instance</param>
        /// <param name="outputFile">Filepath to save the transformed file to</param>
        public static void Transform(string xmlFileName, string xsltName, string outputFile)
        {
            // Support files are copied into the report's folder before the HTML is written.
            string outputFolder = Path.GetDirectoryName(outputFile);
            using (XmlTextReader reader = new XmlTextReader(xmlFileName))
            {
                // With no resolver, external DTDs and entities referenced by the input are not
                // fetched.
                reader.XmlResolver = null;
                ResourceProvider.CopyResources(outputFolder);
                Transform(reader, xsltName, outputFile);
            }
        }


        /// <summary>
        /// Apply XSLT transformation to the supplied XML file
        /// </summary>
        /// <param name="xmlText">XML text</param>
        /// <param name="xsltName">XSL transformer instance</param>
        /// <param name="outputFolder">Folder to save the transformed file to</param>
        public static void TransformXml(string xmlText, string xsltName, string outputFolder)
        {
            // Always writes index.html in the given folder, replacing any existing file.
            string outputFile = string.Format("{0}\\index.html", outputFolder);
            using (XmlTextReader reader = new XmlTextReader(new StringReader(xmlText)))
            {
                reader.XmlResolver = null;
                ResourceProvider.CopyResources(outputFolder);
                Transform(reader, xsltName, outputFile);
            }
        }

        private const string DEMO_MODE = "Generated with Demo Version of SSIS Documenter. Please Register.";
        public static void Transform(XmlTextReader xmlReader, string xsltName, string outputPath)
        {
            // Declared outside the try so that the catch can write into the file and the finally
            // can close it.
            FileStream outputFile = null;
            try
            {
                // Load the supplied XSLT; another name than the last one drops the cached one.
                if (!string.Equals(xsltName, xsltname))
                    xslt = null;
                xsltname = xsltName;

                // Create file stream to write output to
                outputFile = new FileStream(outputPath, FileMode.Create);

                // Create XSLT argument list to manage the annotation extension
                XsltArgumentList xslArgs = new XsltArgumentList();
                // The "demo" parameter is empty when licensed and otherwise holds the banner text
                // for the stylesheet to show.
                xslArgs.AddParam("demo", "", (SecurityChecker.IsLicensed() ? "" : DEMO_MODE));
                // The stylesheet reaches Annotation's methods through the namespace URI
                // "wi:Utils".
                xslArgs.AddExtensionObject("wi:Utils", new Annotation());

                // Transform the supplied XML Doc, pass in the args, direct to output
                // file stream
                Xslt.Transform(xmlReader, xslArgs, XmlWriter.Create(outputFile, Xslt.OutputSettings));
            }
            catch (Exception exception)
            {
                // On failure the exception text is written into the output file, so the report
                // shows the error. If the file was never created, the failure goes to the caller.
                if (outputFile == null)
                    throw;
                try
                {
                    byte[] exceptionBytes =
                        Encoding.Default.GetBytes(exception.ToString());
                    outputFile.Write(exceptionBytes, 0, exceptionBytes.Length);
                }
                catch (Exception) { }
            }
            finally
            {
                // Cleanup
                if (outputFile != null)
                {
                    // The stream is closed whether or not the transform succeeded.
                    outputFile.Close();
                    outputFile = null;
                }
            }
        }
        #endregion Methods
    }
}
