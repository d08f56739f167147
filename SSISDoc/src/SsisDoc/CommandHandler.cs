/*
 * Turns parsed command-line arguments into HTML documentation for SSIS packages. HandleCommand
 * decides between usage text and processing; ProcessArguments then either expands a wildcard in -i
 * over a single directory or handles one named package. Each package is preprocessed into a
 * temporary file using the optional -p password, transformed with the SSIS_TRANSFORM stylesheet
 * into "<package file name>.html" under -o (default "Docs"), and the temporary file is deleted.
 * Only the wildcard path writes an index.html that links the generated pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SYVOTIX.SSIS.Processor.IO;
using SYVOTIX.SSIS.Processor.Process;
using SYVOTIX.SSIS.Processor.Resource;
using SYVOTIX.SSIS.Processor.Security;

namespace SsisDoc
{
    class CommandHandler
    {
        internal static void HandleCommand(SYVOTIX.SSISDoc.Params.Arguments arguments)
        {
            // With no arguments, without -i, or with -h present in any form, only the usage text
            // is printed and nothing is processed.
            if (arguments.Count == 0 || arguments["h"] != null || arguments["i"] == null)
            {
                Usage();
                return;
            }
            // Past this point arguments["i"] is known to be non-null, which ProcessArguments
            // relies on without checking.
            ProcessArguments(arguments);
        }

        private static void Usage()
        {
            Println("SSIS Documenter Usage:");
            Println("Please use following options to document SSIS package(s)");
            Println(" -i=<InputPackage> : To specify SSIS package name. ");
            Println("                   : Use wild mask *Import.dtsx to specify multiple packages.");
            Println(" -o=<OutputFolder> : To specify output folder for documentation.");
            Println("                     by default documentation created in the Docs subfolder.");
            Println(" -e                : Document extended properties");
            Println(" -p                : To provide package password");
            Println(" -h                : To display this help screen");
            Println("Example:");
            Println("SSISDoc -i=ProductImport.dtsx -o=c:\\temp\\SSIS\\Doc");
            Println("SSISDoc -i=EncryptedPackage.dtsx -p=MyPassword -o=c:\\temp\\SSIS\\Doc");
            Println("SSISDoc -i=c:\\temp\\SSIS\\*.dtsx -o=c:\\temp\\SSIS\\Doc");
        }

        private static void ProcessArguments(SYVOTIX.SSISDoc.Params.Arguments arguments)
        {
            // read /i - input package
            string packageName = arguments["i"];
            // read /o - output folder for documentation, the Docs subfolder by default
            string outPath = arguments["o"] ?? "Docs";
            
            // Any "*" in -i selects the multi-package path; "?" alone does not, and such a name
            // goes down the single-package path.
            if (packageName.IndexOf("*") >= 0 )
            {
                string inPath = Path.GetDirectoryName(packageName);
                // A bare pattern such as "*.dtsx" has no directory part, so the current directory
                // is searched.
                if (string.IsNullOrEmpty(inPath))
                    inPath = ".";
                string inPattern = Path.GetFileName(packageName);
                DirectoryInfo inDir = new DirectoryInfo(inPath);

                Dictionary<string, string> fileList = new Dictionary<string, string>();

                // A trailing backslash is guaranteed here because both the per-package file names
                // and CreateIndex append names directly to this folder, e.g. "Docs" becomes
                // "Docs\" and then "Docs\A.dtsx.html".
                string outputFolder = string.Format("{0}{1}",outPath, 
                                     outPath.EndsWith(@"\") ? "" : @"\");

                foreach (FileInfo file in inDir.GetFiles(inPattern))
                {
                    // The full file name, extension included, is kept, so "ProductImport.dtsx"
                    // yields "ProductImport.dtsx.html".
                    string outputFile = string.Format("{0}{1}.html", 
                                        outputFolder, file.Name);

                    packageName = file.FullName;
                    // The key is the bare file name that CreateIndex shows and links to; the value
                    // is the full output path.
                    fileList.Add(file.Name, outputFile);

                    PrintFormat("Processing {0} package ...", packageName);
                    string tmpFile = PackagePreprocessor.PreprocessXml(packageName, 
                                                    arguments["p"]);

                    // The temporary file is deleted only after the transform returns, and then
                    // only if no exception is thrown first.
                    TransformationManager.Transform(tmpFile,
                        ResourceProvider.SSIS_TRANSFORM,
                         outputFile);

                    FileManager.Delete(tmpFile);
                }
                // The index is written once after the loop, and it is written even when no file
                // matched, giving an empty list.
                CreateIndex(outputFolder, fileList);
        
            }
            else
            {
                // Only the file name is used for the output name, while the full -i path is still
                // what gets preprocessed; for example, -i=c:\pkgs\A.dtsx -o=Docs writes
                // Docs\A.dtsx.html.
                packageName = Path.GetFileName(arguments["i"]);

                // read /o - output folder for documentation

                string outputFile = string.Format("{0}\\{1}.html",
                                    outPath, packageName);

                PrintFormat("Processing {0} package ...", packageName);
            
                // preprocess package and save it to temporary file
                string tmpFile = PackagePreprocessor.PreprocessXml(arguments["i"], arguments["p"]);

                // now apply style sheet transformation and transform temporary file into document
                TransformationManager.Transform(tmpFile,
                    ResourceProvider.SSIS_TRANSFORM,
                     outputFile);
                FileManager.Delete(tmpFile);
            }

        }

        private static void CreateIndex(string outFolder,Dictionary<string,string> fileList)
        {
            // Literal braces in the script are doubled because the template goes through
            // string.Format, where {0} receives the list items.
            string template = @"
<html >
  <head>
    <META http-equiv=""Content-Type"" content=""text/html; charset=utf-8"">
    <LINK REL=""STYLESHEET"" TYPE=""text/css"" HREF=""Styles/style.css"" title=""Style"">
    <title>SSIS Documentation</title>
<script type=""text/javascript"">
function url(u)
{{
 document.getElementById('cframe').src=u;
}}
</script>
 </head>
  <body>
    <div id=""main1"">
<table class=""contents"" width=""100%"" height=""97%"" cellspacing=""0"" cellpadding=""0"">
<tr>
<td  class=""contents"">
<div class=""contents"">
<h2>SSIS Packages</h2>
<ul>
{0}
</ul>
</div>
</td>
<td style=""width:100%"">
<iframe frameBorder=0 marginHeight=0 marginWidth=0 
src="""" width=""100%"" height=""100%""id=""cframe""></iframe>
</td>
</tr>
</table>
</div>
</body>
</html>

";
            // FileMode.Create replaces an existing index.html in the output folder.
            string outFile = string.Format("{0}index.html", outFolder);
            using (FileStream fs = new FileStream(outFile, FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    using (StringWriter s = new StringWriter())
                    {
                        foreach(string key in fileList.Keys)
                        {
                            // The link is "{1}.html", the bare file name, so it resolves relative
                            // to index.html in the same folder and loads into the iframe; the full
                            // output path is placed only in the alt attribute.
                            s.WriteLine(string.Format("<li><a href=\"#\" onclick=\"url('{1}.html')\"  alt=\"{0}\">{1}</a></li>",fileList[key],key));
                        }
                        // An empty line is written when SecurityChecker.IsLicensed returns true;
                        // otherwise a Register list item is added.
                        s.WriteLine(SecurityChecker.IsLicensed() ? "" : 
                            "<li><a href=\"https://docs-vendor.example/register.aspx\" target=\"_blank\">Register</a></li>");
                        sw.WriteLine(string.Format(template, s.ToString()));
                    }
                    sw.Flush();
                    sw.Close();
                }
            }
        }
        
        private static void Println(string message)
        {
            Console.WriteLine(message);
        }

        private static void PrintFormat(string format, params string[] parameters)
        {
            Console.WriteLine(String.Format(format,parameters));
        }
    }
}
