using System;
using System.Diagnostics;
using System.Xml.Serialization;
using EnvDTE;
using EnvDTE80;
using SYVOTIX.SSIS.Processor.GUI.Dialogs;
using SYVOTIX.SSIS.Processor.IO;
using SYVOTIX.SSIS.Processor.Resource;
using Microsoft.SqlServer.Dts.Runtime;
using Annotation = SYVOTIX.SSIS.Processor.Process.Annotation;
using Package = Microsoft.SqlServer.Dts.Runtime.Package;
using Project = EnvDTE.Project;
using Solution = EnvDTE80.Solution2;
using System.Windows.Forms;
using System.Security.Permissions;
namespace SYVOTIX.SSIS.Processor.Process
{
    /// <summary>
    /// Wrapper class to manage the SSIS Documentation process
    /// </summary>
    [Serializable]
    public class SSISManager : BaseManager
    {
        #region Properties
        /// <summary>
        /// Used both as the solution folder name and as path segments, giving output under
        /// &lt;package folder&gt;\Documentation\SSIS\.
        /// </summary>
        public const string DOCUMENTATION_FOLDER = "Documentation";
        public const string SSIS_FOLDER = "SSIS";
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Constructor for the manager class
        /// </summary>
        public SSISManager()
        {
        }

        /// <summary>
        /// Return the instance of the class
        /// </summary>
        public static SSISManager Instance
        {
            // Created on first access and reused afterwards; there is no lock.
            get
            {
                if (instance == null)
                    instance = new SSISManager();

                return instance;
            }
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Controller method for generating the documentation
        /// </summary>
        /// <param name="applicationInstance">Visual Studio instance</param>
        public void Process(DTE2 applicationInstance)
        {
            // Every failure below ends here: it is logged and shown in full, and no document is
            // opened.
            try
            {
                // Pass the package file path into CreateDocumentation for processing
                string doc = CreateDocumentation(applicationInstance);

                // Open the generated document
                if (!String.IsNullOrEmpty(doc))
                    System.Diagnostics.Process.Start(doc);
            }
            catch (Exception exception)
            {
                // Creat the log entry
                log.Error("Unable to process SSIS package", exception);
                MessageBox.Show(exception.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Transform the selected SSIS package file into HTML
        /// </summary>
        /// <param name="applicationInstance">Visual Studio instance</param>
        /// <returns>Filepath of the generated HTML</returns>
        private string CreateDocumentation(DTE2 applicationInstance)
        {
            // Retrieve the item selected in the Solution Explorer
            EnvDTE.UIHierarchyItem selectedItem;
            EnvDTE.UIHierarchy uih = applicationInstance.ToolWindows.SolutionExplorer;
            // Only the first selected item is documented. With nothing selected, GetValue(0)
            // throws and the error is reported by Process.
            selectedItem = (EnvDTE.UIHierarchyItem)((Array)uih.SelectedItems).GetValue(0);
            // The item is found by its display name, so the package path below is rebuilt from the
            // containing project's folder plus that name.
            ProjectItem projectItem = ((Solution)applicationInstance.Solution).FindProjectItem(selectedItem.Name);

            // Get the path to the package file
            string package = string.Format("{0}\\{1}", FileManager.GetFolder(projectItem.ContainingProject.FullName), selectedItem.Name);

            // Loads the package through the SSIS runtime, which is where the password prompt and
            // protection-level messages come from.
            string packageXml = GetPackageXml(package);
            // A refused package (empty XML) is not documented, and nothing is opened.
            if (String.IsNullOrEmpty(packageXml))
                return string.Empty;

            // Retrieve the working directory
            string directory = FileManager.GetParentFolder(package);

            // Create folders for output
            CreateFolders(directory);

            // Output folder
            string outputFolder = string.Format("{0}\\{1}\\{2}\\",
                                                  directory,
                                                  DOCUMENTATION_FOLDER,
                                                  SSIS_FOLDER);
            // Output file
            string outputFile = string.Format("{0}\\{1}\\{2}\\{3}.html",
                                                  directory,
                                                  DOCUMENTATION_FOLDER,
                                                  SSIS_FOLDER,
                                                  selectedItem.Name);

            // Preprocess the xml: Add the child element(s) for data flow nodes.

            string processedXml = PackagePreprocessor.PreprocessXml(package);
            try
            {
                // Transform and save the generated HTML
                TransformationManager.Transform(processedXml, ResourceProvider.SSIS_TRANSFORM, outputFile);

                // Update the visual studio solution to include generated document
                UpdateSolution((Solution)applicationInstance.Solution, projectItem.ContainingProject, outputFile);
            }
            finally
            {
                // Delete the temp file generated during transformation, also when it failed.
                FileManager.Delete(processedXml);
            }
            // For a package "Load.dtsx" this returns
            // <directory>\Documentation\SSIS\Load.dtsx.html. It is returned even if the solution
            // update failed, since that method only logs its errors.
            return outputFile;
        }

        /// <summary>
        /// Returns the package in the XML format
        /// </summary>
        /// <param name="packageName"></param>
        /// <returns></returns>
        public string GetPackageXml(string packageName)
        {
            // A new Application is created per call, so a password set on it applies only to this
            // load.
            Microsoft.SqlServer.Dts.Runtime.Application app = new Microsoft.SqlServer.Dts.Runtime.Application();
            Package package = null;

            // Check if the package is encrypted, if so, prompt for the password
            // This is the password that was supplied to the package upon save of the dtsx
            try
            {
                package = app.LoadPackage(packageName, null);
            }
            catch
            {
                // Any failure of the first load leads to the password prompt, not only a password
                // error. The load is retried once.
                try
                {
                    // Prompt
                    PasswordPrompt pwp = new PasswordPrompt();
                    pwp.PackageName = packageName;
                    pwp.ShowDialog();
                    app.PackagePassword = pwp.Password;
                    pwp.Dispose();
                    package = app.LoadPackage(packageName, null);
                }
                catch
                {
                    // The package stays unread, so no XML is returned.
                    MessageBox.Show("Unable to decrypt package with the password provided. Try to remove encryption for documenting this package.");
                    return string.Empty;
                }
            }

            // Check if the package is 'encrypted by password', if so, prompt for a package password to decrypt the package
            // The package password is encrypted with a static key when saved
            if (package.ProtectionLevel.Equals(DTSProtectionLevel.EncryptSensitiveWithPassword))
            {
                // At this level the password is also set on the loaded package before it is saved
                // to XML below.
                PasswordPrompt pwp = new PasswordPrompt();
                pwp.PackageName = packageName;
                pwp.ShowDialog();
                package.PackagePassword = pwp.Password;
                pwp.Dispose();
            }

            // This is the only protection level that is refused outright. It returns an empty
            // string instead of XML.
            if (package.ProtectionLevel.Equals(DTSProtectionLevel.EncryptAllWithUserKey))
            {
                MessageBox.Show("The package is encrypted. Please set Protection Level to 'Don't Save Sensitive' in order to generate Documentation", "Encrypted Package");
                return string.Empty;
            }

            // Get the xml and return it
            string xml = string.Empty;
            package.SaveToXML(out xml, null);

            // Returns the package as saved by the runtime, with the password applied above where
            // one was given.
            return xml;
        }

        /// <summary>
        /// Create listed folders
        /// </summary>
        /// <param name="dir"></param>
        private void CreateFolders(string dir)
        {
            // Create each folder
            FileManager.CreateFolder(dir, DOCUMENTATION_FOLDER);
        }

        /// <summary>
        /// Update the visual studio solution to include the newly generated documentation
        /// </summary>
        /// <param name="solution">Solution instance</param>
        /// <param name="project">Project instance</param>
        /// <param name="doc">Filepath to add</param>
        private void UpdateSolution(Solution solution, Project project, string doc)
        {
            // Failures here are only logged, so the report is still returned and opened even when
            // it was not added to the solution.
            try
            {
                // Locate or create project folder
                Project folder = null;

                // The match is exact and case-sensitive, and it only looks at top-level projects
                // in the solution.
                if (!ProjectExists(solution, DOCUMENTATION_FOLDER))
                {
                    folder = solution.AddSolutionFolder(DOCUMENTATION_FOLDER);
                    // The folder is tagged through a solution global. It is marked to persist, so
                    // the tag is saved with the solution.
                    folder.Globals["ElementType"] = DOCUMENTATION_FOLDER;
                    folder.Globals.set_VariablePersists("ElementType", true);
                }
                else folder = GetProject(solution, DOCUMENTATION_FOLDER);


                // Add directory to solution
                ProjectItem docFolder = folder.ProjectItems.AddFromFile(doc);

                // Set document to open on debug
                var prop = docFolder.ConfigurationManager.ActiveConfiguration.Properties.Item("OpenInWebBrowser");
                // The property is only set when the active configuration exposes it.
                if (prop != null)
                {
                    prop.Value = true;
                }
            }
            catch (Exception e)
            {
                log.Error("Unable to update solution", e);
            }
        }

        /// <summary>
        /// Check if a project exists in the specified solution
        /// </summary>
        /// <param name="solution">Solution instance</param>
        /// <param name="projectName">Project to look for</param>
        /// <returns>Whether or not the project exists</returns>
        private bool ProjectExists(Solution solution, string projectName)
        {
            // ProjectExists and GetProject scan the list the same way, so the first project with a
            // matching name wins.
            foreach (Project p in solution.Projects)
                if (p.Name.Equals(projectName)) return true;
            return false;
        }

        /// <summary>
        /// Returns the project instance
        /// </summary>
        /// <param name="solution"></param>
        /// <param name="projectName"></param>
        /// <returns></returns>
        private Project GetProject(Solution solution, string projectName)
        {
            foreach (Project p in solution.Projects)
                if (p.Name.Equals(projectName)) return p;
            return null;
        }

        private static SSISManager instance = null;
        #endregion Methods
    }
}
