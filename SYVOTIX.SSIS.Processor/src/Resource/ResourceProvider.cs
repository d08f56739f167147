using System;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using SYVOTIX.SSIS.Processor.IO;

namespace SYVOTIX.SSIS.Processor.Resource
{
    /// <summary>
    /// Class to access embedded resources.
    /// </summary>
    [Serializable]
    public class ResourceProvider
    {
        #region Properties

        // Assembly
        public const string ASSEMBLY_NAME = "SYVOTIX.SSIS.Processor";
        // Transform
        public const string SSIS_TRANSFORM = "SYVOTIX.SSIS.Processor.xslt.SSISTransform.xslt";
     
        // Get Resource as string.
        public static string GetResource(string name)
        {
            // The name must match a manifest resource name exactly. An unknown name gives a null
            // stream, and the StreamReader constructor then throws.
            using (StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(name)))
            {
                return sr.ReadToEnd();
            }
        }

        // Get Resource as image.
        public static Image GetImage(string name)
        {
            StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
            // The stream is left open, as Image.FromStream needs it for the lifetime of the image.
            return System.Drawing.Image.FromStream(sr.BaseStream);
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Copy the embedded resources to the output folder
        /// </summary>
        /// <param name="outputFolder"></param>
        public static void CopyResources(string outputFolder)
        {
            // Copy embedded resources using ExtractResources
            ExtractResources(outputFolder);
        }

        /// <summary>
        /// Extract all Embedded files to the specified directory
        /// </summary>
        /// <param name="outputFolder"></param>
        public static void ExtractResources(string outputFolder)
        {
            // Get the running Assembly
            Assembly assembly = Assembly.GetExecutingAssembly();

            // Retrieve a list of resources in this Assembly
            string[] resources = assembly.GetManifestResourceNames();

            // Parse the resources
            for (int i = 0; i < resources.Length; i++)
            {
                // File reference, don't need to store this
                if (resources[i].Equals(SSIS_TRANSFORM) || resources[i].Contains(".resx"))
                    continue;

                // This resource is a .resources object to support .NET localization,
                // don't need to store in output directory
                if (resources[i].Contains(".resources")) continue;

                // Temp storage
                string temp = FileNameFromResource(resources[i]);

                // The current resource is a stream, save this
                Stream stream = assembly.GetManifestResourceStream(resources[i]);
                // Every resource except the transform and the .resx and .resources entries is
                // written out as a support file, with its path derived from the resource name.
                FileManager.SaveFile(stream, string.Format("{0}\\{1}", outputFolder, temp));
            }
        }

        /// <summary>
        /// Returns the filename for the supplied resource
        /// </summary>
        /// <param name="resourceName">Resource name to process</param>
        /// <returns>Formatted resource name</returns>
        private static string FileNameFromResource(string resourceName)
        {
            // Expects names of the form "SYVOTIX.SSIS.Processor.<path>.<ext>". Example:
            // "SYVOTIX.SSIS.Processor.xslt.images.logo.png" gives "xslt.images.logo.png", then the
            // extension "png", then the base name "xslt.images.logo".
            string tempResourceName = resourceName.Substring(ASSEMBLY_NAME.Length + 1);
            string extension = tempResourceName.Substring(tempResourceName.LastIndexOf('.') + 1);
            tempResourceName = tempResourceName.Substring(0, tempResourceName.Length - extension.Length - 1);
            // Removes "xslt." wherever it occurs, not only at the start. In the example this
            // leaves "images.logo".
            tempResourceName = tempResourceName.Replace("xslt.", "");
            // The remaining dots become folder separators, giving "images\logo.png". Inner dots in
            // a file name therefore cannot survive.
            tempResourceName = tempResourceName.Replace('.', '\\');
            return string.Format("{0}.{1}", tempResourceName, extension);
        }
        #endregion Methods
    }
}
