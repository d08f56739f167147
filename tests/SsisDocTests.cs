/*
 * Runs the SsisDoc command-line program in-process and checks what it prints and the HTML it
 * writes. Run calls the private static Main through reflection with the console redirected, so
 * each test sees only the text its own run printed. The remaining tests cover the argument parser,
 * single and wildcard inputs, the default output folder, and packages loaded with a password.
 */
using System;
using System.IO;
using System.Reflection;
using SYVOTIX.SSISDoc.Params;
using Xunit;

namespace SSISDocumenter.Tests
{
    public class SsisDocTests
    {
        // SsisDoc started as from the command line; returns what it printed.
        static string Run(params string[] args)
        {
            // Swaps Console.Out for a buffer and restores it in finally, so a throwing Main does
            // not leave later tests writing into the buffer.
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                typeof(global::SYVOTIX.SSISDoc.SsisDoc).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Theory]
        [InlineData()]
        [InlineData("-h", "-i=Missing.dtsx")]
        [InlineData("-o=Doc")]
        public void UsageIsPrintedAndNothingProcessed(params string[] args)
        {
            string output = Run(args);
            Assert.Contains("SSIS Documenter Usage:", output);
            Assert.DoesNotContain("Processing", output);
        }

        [Fact]
        public void ArgumentsFollowTheParserRules()
        {
            // Covers the prefixes -, -- and /, the separators = and :, a value in the next
            // argument, a bare switch, a repeated key, a quoted value, and an argument with no
            // prefix.
            Arguments arguments = new Arguments(new[] { "-a=b", "--C:d", "/e", "f", "-switch", "-a=again", "-q='My Pwd'", "lone", "/o", @"c:\temp" });
            // The repeated -a=again does not replace the first value, b.
            Assert.Equal("b", arguments["a"]);
            // --C:d is found under the lower-case key c.
            Assert.Equal("d", arguments["c"]);
            Assert.Equal("f", arguments["e"]);
            // A switch with no value reads as "true".
            Assert.Equal("true", arguments["switch"]);
            // The single quotes around My Pwd are stripped.
            Assert.Equal("My Pwd", arguments["q"]);
            // lone has no prefix and follows an argument that already has its value, so it is not
            // stored.
            Assert.Null(arguments["lone"]);
            Assert.Equal(@"c:\temp", arguments["o"]);
            // Six keys remain: a, c, e, switch, q and o.
            Assert.Equal(6, arguments.Count);
            Assert.Equal(0, new Arguments(new string[0]).Count);
            Assert.Equal(0, new Arguments().Count);
        }

        [Fact]
        public void OnePackageGivesItsPageAndStyleSheet()
        {
            string folder = Packages.NewFolder();
            string package = Packages.Copy(folder, "Orders.dtsx");

            // The output folder may be nested. The page is named after the package file with .html
            // appended.
            Run("-i=" + package, "-o=" + folder + "/Doc");

            string page = File.ReadAllText(Path.Combine(folder, "Doc", "Orders.dtsx.html"));
            foreach (string text in new[] { "Generated with Demo Version of SSIS Documenter", "Loads the orders", "Warehouse",
                "Data Source=DW01;Initial Catalog=Orders;", "BatchId", "Clear stage", "Copy orders", "Notify", "Failure",
                "Order source", "Order table", "Check the warehouse first", "Runs in parallel" })
                Assert.Contains(text, page);
            // The page links the stylesheet by a relative path, and the stylesheet is copied to
            // match.
            Assert.Contains("Styles/style.css", page);
            Assert.True(File.Exists(Path.Combine(folder, "Doc", "Styles", "style.css")));
        }

        [Fact]
        public void AFolderOfPackagesGivesPagesAndAnIndex()
        {
            string folder = Packages.NewFolder();
            Packages.Copy(folder, "First.dtsx");
            Packages.Copy(folder, "Second.dtsx");
            File.WriteAllText(Path.Combine(folder, "Notes.txt"), "not a package");

            // A wildcard input documents every matching package and builds an index; Notes.txt
            // does not match *.dtsx.
            string output = Run("-i=" + folder + "/*.dtsx", "-o=" + folder + "/Doc");

            Assert.Contains("Second.dtsx package", output);
            string index = File.ReadAllText(Path.Combine(folder, "Doc", "index.html"));
            Assert.Contains("url('First.dtsx.html')", index);
            Assert.Contains("url('Second.dtsx.html')", index);
            Assert.DoesNotContain("Notes", index);
            // The index carries a Register link.
            Assert.Contains(">Register<", index);
            Assert.Contains("Copy orders", File.ReadAllText(Path.Combine(folder, "Doc", "Second.dtsx.html")));
        }

        [Fact]
        public void WithoutAnOutputFolderThePagesGoIntoDocs()
        {
            string folder = Packages.NewFolder();
            Packages.Copy(folder, "First.dtsx");
            string current = Directory.GetCurrentDirectory();
            // The current folder is shared by the whole process, so it is restored in finally even
            // if Run throws.
            Directory.SetCurrentDirectory(folder);
            try
            {
                Run("-i=*.dtsx");
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }

            // With no -o, the pages and the index go to Docs under the current folder.
            Assert.Contains("url('First.dtsx.html')", File.ReadAllText(Path.Combine(folder, "Docs", "index.html")));
            Assert.True(File.Exists(Path.Combine(folder, "Docs", "First.dtsx.html")));
        }

        [Fact]
        public void APasswordLoadsThePackageThroughTheRuntime()
        {
            string folder = Packages.NewFolder();
            // Level 2 is EncryptSensitiveWithPassword. -p supplies the password the load needs,
            // and the page still lists the package's contents.
            string package = Packages.Copy(folder, "Secured.dtsx", 2);

            Run("-i=" + package, "-p=Secret", "-o=" + folder);

            string page = File.ReadAllText(Path.Combine(folder, "Secured.dtsx.html"));
            Assert.Contains("Copy orders", page);
            Assert.Contains("Runs in parallel", page);
        }
    }
}
