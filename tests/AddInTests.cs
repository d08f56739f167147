/*
 * Drives the add-in's Connect object through the entry points Visual Studio calls. OnConnection
 * registers and places the command, QueryStatus decides whether it is enabled for the selected
 * item, and Exec documents the selected package. Every test connects first, before querying or
 * running the command. Host.AnswerDialogs hands each form shown during a call to a callback, which
 * either records its text in messages or fills in the password prompt. Files go into a new folder
 * per test, and pages are expected under Documentation/SSIS in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;
using SYVOTIX.SSIS.Documenter;
using SYVOTIX.SSIS.Processor.GUI.Dialogs;
using VisualStudio;
using Xunit;

namespace SSISDocumenter.Tests
{
    /// <summary>
    /// The add-in, called as the stand-in Visual Studio calls it.
    /// </summary>
    public class AddInTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder, host,
        /// add-in and message list.
        /// </summary>
        readonly string folder = Packages.NewFolder();
        readonly Host host;
        readonly Connect connect = new Connect();
        // The text of every dialog shown, closed as a user would.
        readonly List<string> messages = new List<string>();

        public AddInTests()
        {
            host = new Host(folder);
        }

        /// <summary>
        /// Connects after startup with an empty custom array. Any dialog the add-in shows meanwhile
        /// is answered by recording its text into messages, which the tests then compare.
        /// </summary>
        void Connect()
        {
            Array custom = new object[0];
            using (Host.AnswerDialogs(dialog => messages.Add(Host.Message(dialog))))
                connect.OnConnection(host.DTE.Proxy, ext_ConnectMode.ext_cm_AfterStartup, host.AddIn.Proxy, ref custom);
        }

        /// <summary>
        /// Runs the command while answer handles each dialog shown, and returns the handled flag.
        /// Because handled starts false, a true result can only come from Exec.
        /// </summary>
        bool Exec(Action<Form> answer)
        {
            bool handled = false;
            object variantIn = null, variantOut = null;
            using (Host.AnswerDialogs(answer))
                connect.Exec(Host.COMMAND, vsCommandExecOption.vsCommandExecOptionDoDefault, ref variantIn, ref variantOut, ref handled);
            return handled;
        }

        /// <summary>
        /// The page Exec is expected to write for a package, e.g. Orders.dtsx gives
        /// &lt;folder&gt;/Documentation/SSIS/Orders.dtsx.html.
        /// </summary>
        string Page(string package)
        {
            return Path.Combine(folder, "Documentation", "SSIS", package + ".html");
        }

        [Fact]
        public void ConnectionRegistersOneCommandOnTheItemMenu()
        {
            Connect();

            // File.OpenFile is already present in the host, so the new command comes second, which
            // is why the next line reads index 1.
            Assert.Equal(new[] { "File.OpenFile", Host.COMMAND }, host.Commands.Select(c => c.Values["Name"]));
            Assert.Equal("Generate Documentation", host.Commands[1].Values["LocalizedName"]);
            Assert.Equal("Item at 1", host.Placement);
            // A connection that succeeds shows no dialog at all.
            Assert.Empty(messages);
        }

        [Fact]
        public void WithoutAnItemMenuTheCommandIsNotPlaced()
        {
            // With no command bars the Item menu cannot be found, so the add-in reports this in a
            // dialog and never places the command.
            host.CommandBars.Values.Clear();

            Connect();

            Assert.Equal(new[] { "Cannot get the Item menubar" }, messages);
            Assert.Null(host.Placement);
        }

        /// <summary>
        /// A .dtsx file and the SSIS Packages folder enable the command. Any other item leaves it
        /// supported but disabled, and a command name other than the add-in's is unsupported.
        /// </summary>
        [Theory]
        [InlineData(Host.COMMAND, "Orders.dtsx", vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled)]
        [InlineData(Host.COMMAND, "SSIS Packages", vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled)]
        [InlineData(Host.COMMAND, "Readme.txt", vsCommandStatus.vsCommandStatusSupported)]
        [InlineData("File.OpenFile", "Orders.dtsx", vsCommandStatus.vsCommandStatusUnsupported)]
        public void QueryStatusEnablesTheCommandForPackages(string command, string selected, vsCommandStatus expected)
        {
            Connect();
            host.Select(selected);
            // Starts as Invisible, a value none of the expected results has, so each assertion
            // proves that QueryStatus wrote status.
            vsCommandStatus status = vsCommandStatus.vsCommandStatusInvisible;
            object text = null;

            connect.QueryStatus(command, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);

            Assert.Equal(expected, status);
        }

        [Fact]
        public void ExecDocumentsTheSelectedPackageIntoTheSolution()
        {
            Packages.Copy(folder, "Orders.dtsx");
            Connect();
            host.Select("Orders.dtsx");

            // No dialog should appear, so the answer does nothing.
            Assert.True(Exec(dialog => { }));

            Assert.Contains("Check the warehouse first", File.ReadAllText(Page("Orders.dtsx")));
            // The page goes into a Documentation project in the solution, whose ElementType global
            // is set and persisted with the solution.
            Answers documentation = host.Projects.Single(p => "Documentation".Equals(p.Values["Name"]));
            Globals globals = ((Project)documentation.Proxy).Globals;
            Assert.Equal("Documentation", globals["ElementType"]);
            Assert.True(globals.get_VariablePersists("ElementType"));
            List<ProjectItem> items = new List<ProjectItem>();
            foreach (ProjectItem added in ((Project)documentation.Proxy).ProjectItems)
                items.Add(added);
            // Exactly one item, the page, is added, and it is set to open in a web browser.
            ProjectItem item = Assert.Single(items);
            Assert.Equal("Orders.dtsx.html", item.Name);
            Assert.Equal(true, item.ConfigurationManager.ActiveConfiguration.Properties.Item("OpenInWebBrowser").Value);
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void APackageSavedWithAPasswordAsksForIt(int level)
        {
            string package = Packages.Copy(folder, "Secured.dtsx", level);
            Connect();
            host.Select("Secured.dtsx");
            List<string> asked = new List<string>();

            Exec(dialog =>
            {
                PasswordPrompt prompt = dialog as PasswordPrompt;
                // Other dialogs are ignored by this callback.
                if (prompt == null)
                    return;
                asked.Add(prompt.PackageName);
                // The prompt has one TextBox, the password box. Clicking its AcceptButton, OK,
                // sets DialogResult.OK, and Password reads the typed text back.
                prompt.Controls.OfType<TextBox>().Single().Text = "Secret";
                prompt.AcceptButton.PerformClick();
                Assert.Equal("Secret", prompt.Password);
            });

            Assert.Single(asked);
            // PackageName shows the package's full path. Backslashes become slashes so that the
            // comparison holds whichever separator the add-in used.
            Assert.Equal(package, asked[0].Replace('\\', '/'));
            // The page lists the package's contents, so the typed password reached the load.
            Assert.Contains("Copy orders", File.ReadAllText(Page("Secured.dtsx")));
        }

        [Theory]
        [InlineData(4, "The package is encrypted. Please set Protection Level to 'Don't Save Sensitive' in order to generate Documentation")]
        // Encrypted whole with a password, and the prompt cancelled.
        [InlineData(3, "Unable to decrypt package with the password provided. Try to remove encryption for documenting this package.")]
        public void APackageThatCannotBeReadIsRefused(int level, string message)
        {
            Packages.Copy(folder, "Locked.dtsx", level);
            Connect();
            host.Select("Locked.dtsx");

            // Records every dialog except the prompt, which this callback leaves untouched, so
            // messages holds only the refusal.
            Exec(dialog => { if (!(dialog is PasswordPrompt)) messages.Add(Host.Message(dialog)); });

            Assert.Equal(new[] { message }, messages);
            // A refused package leaves no page behind.
            Assert.False(File.Exists(Page("Locked.dtsx")));
        }
    }
}
