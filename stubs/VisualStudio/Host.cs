// Stands in for Visual Studio, which cannot run here: a short host that plays its part for the
// add-in (Connect) and no more, over the real automation interfaces (EnvDTE, EnvDTE80,
// CommandBars). It holds a solution with one project whose file lies in the folder it is given,
// beside that folder's packages. It plays the user too: the dialogs that the add-in shows are
// printed and closed.
//
//   mono devenv.exe <folder> <item to select>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.VisualStudio.CommandBars;
using SYVOTIX.SSIS.Documenter;

namespace VisualStudio
{
    public class Host
    {
        // A command's full name is the add-in's ProgID, a dot and its short name.
        public const string PROG_ID = "SYVOTIX.SSIS.Documenter.Connect";
        public const string COMMAND = PROG_ID + ".SSISDocumenter";

        public readonly Answers DTE = new Answers(typeof(DTE2));
        public readonly Answers AddIn = new Answers(typeof(AddIn));
        public readonly Answers CommandBars = new Answers(typeof(CommandBars));
        public readonly List<Answers> Commands = new List<Answers>();
        public readonly List<Answers> Projects = new List<Answers>();
        /// <summary>
        /// Where the command's control was placed: "bar at position".
        /// </summary>
        public string Placement;

        private readonly Answers explorer = new Answers(typeof(UIHierarchy));

        public Host(string folder)
        {
            folder = Path.GetFullPath(folder);
            AddIn.Values["ProgID"] = PROG_ID;

            Answers commands = new Answers(typeof(Commands));
            commands.Calls["GetEnumerator"] = a => Commands.ConvertAll(c => c.Proxy).GetEnumerator();
            commands.Calls["AddNamedCommand"] = a =>
            {
                Answers command = AddCommand(((AddIn)a[0]).ProgID + "." + a[1]);
                command.Values["LocalizedName"] = a[2];
                return command.Proxy;
            };
            // Commands that an earlier session left: one of Visual Studio's, one of the add-in's.
            AddCommand("File.OpenFile");
            AddCommand(COMMAND);

            Answers itemBar = new Answers(typeof(CommandBar));
            itemBar.Values["Name"] = "Item";
            CommandBars.Values["Item(Item)"] = itemBar.Proxy;

            Answers project = new Answers(typeof(Project));
            project.Values["Name"] = Path.GetFileName(folder);
            project.Values["FullName"] = Path.Combine(folder, Path.GetFileName(folder) + ".dtproj");
            Projects.Add(project);

            Answers projects = new Answers(typeof(Projects));
            projects.Calls["GetEnumerator"] = a => Projects.ConvertAll(p => p.Proxy).GetEnumerator();
            Answers solution = new Answers(typeof(Solution2));
            solution.Values["Projects"] = projects.Proxy;
            solution.Calls["FindProjectItem"] = a => File.Exists(Path.Combine(folder, (string)a[0])) ? NewItem((string)a[0], project).Proxy : null;
            solution.Calls["AddSolutionFolder"] = a => AddFolder((string)a[0]).Proxy;

            Answers toolWindows = new Answers(typeof(ToolWindows));
            toolWindows.Values["SolutionExplorer"] = explorer.Proxy;

            DTE.Values["Commands"] = commands.Proxy;
            DTE.Values["CommandBars"] = CommandBars.Proxy;
            DTE.Values["ToolWindows"] = toolWindows.Proxy;
            DTE.Values["Solution"] = solution.Proxy;
        }

        /// <summary>
        /// Selects the item of that name in the Solution Explorer.
        /// </summary>
        public void Select(string name)
        {
            Answers item = new Answers(typeof(UIHierarchyItem));
            item.Values["Name"] = name;
            explorer.Values["SelectedItems"] = new object[] { item.Proxy };
        }

        private Answers AddCommand(string name)
        {
            Answers command = new Answers(typeof(Command));
            command.Values["Name"] = name;
            command.Calls["Delete"] = a => { Commands.Remove(command); return null; };
            command.Calls["AddControl"] = a => Placement = ((CommandBar)a[0]).Name + " at " + a[1];
            Commands.Add(command);
            return command;
        }

        private Answers AddFolder(string name)
        {
            Answers folder = new Answers(typeof(Project));
            List<Answers> items = new List<Answers>();
            Answers projectItems = new Answers(typeof(ProjectItems));
            projectItems.Calls["GetEnumerator"] = a => items.ConvertAll(i => i.Proxy).GetEnumerator();
            projectItems.Calls["AddFromFile"] = a =>
            {
                items.Add(NewItem(Path.GetFileName((string)a[0]), folder));
                return items[items.Count - 1].Proxy;
            };
            folder.Values["Name"] = name;
            folder.Values["ProjectItems"] = projectItems.Proxy;
            folder.Values["Globals"] = new Answers(typeof(Globals)).Proxy;
            Projects.Add(folder);
            return folder;
        }

        // An item's active configuration has the property OpenInWebBrowser.
        private static Answers NewItem(string name, Answers project)
        {
            Answers properties = new Answers(typeof(Properties));
            properties.Values["Item(OpenInWebBrowser)"] = new Answers(typeof(Property)).Proxy;
            Answers configuration = new Answers(typeof(Configuration));
            configuration.Values["Properties"] = properties.Proxy;
            Answers manager = new Answers(typeof(ConfigurationManager));
            manager.Values["ActiveConfiguration"] = configuration.Proxy;

            Answers item = new Answers(typeof(ProjectItem));
            item.Values["Name"] = name;
            item.Values["ContainingProject"] = project.Proxy;
            item.Values["ConfigurationManager"] = manager.Proxy;
            return item;
        }

        /// <summary>
        /// Plays the user at the dialogs that wait for one: every dialog open is printed with its
        /// message and handed to answer, then closed. Dispose the timer to stop.
        /// </summary>
        public static Timer AnswerDialogs(Action<Form> answer)
        {
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    Console.WriteLine("Dialog: {0}: {1}", dialog.Text, Message(dialog));
                    answer(dialog);
                    dialog.Close();
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// The text of a message box, which keeps it in a field of its own.
        /// </summary>
        public static string Message(Form dialog)
        {
            return string.Join(" ", dialog.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Select(f => f.GetValue(dialog) as string).Where(text => !string.IsNullOrEmpty(text)));
        }

        public static void Main(string[] args)
        {
            AnswerDialogs(dialog => { });
            Host host = new Host(args[0]);
            Connect connect = new Connect();
            Array custom = new object[0];
            connect.OnConnection(host.DTE.Proxy, ext_ConnectMode.ext_cm_AfterStartup, host.AddIn.Proxy, ref custom);
            foreach (Command command in host.Commands.ConvertAll(c => c.Proxy))
                Console.WriteLine("Command: {0} ({1})", command.Name, command.LocalizedName);
            Console.WriteLine("Control placed on: {0}", host.Placement);

            host.Select(args[1]);
            vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
            object text = null;
            connect.QueryStatus(COMMAND, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            Console.WriteLine("QueryStatus: {0}", status);
            if ((status & vsCommandStatus.vsCommandStatusEnabled) == 0)
            {
                Console.WriteLine("The command is disabled, so it is not run.");
                return;
            }

            bool handled = false;
            object variantIn = null, variantOut = null;
            connect.Exec(COMMAND, vsCommandExecOption.vsCommandExecOptionDoDefault, ref variantIn, ref variantOut, ref handled);
            Console.WriteLine("Handled: {0}", handled);
            foreach (Project folder in ((DTE2)host.DTE.Proxy).Solution.Projects)
                if (folder.Name == "Documentation")
                    foreach (ProjectItem item in folder.ProjectItems)
                        Console.WriteLine("Documentation: {0}, OpenInWebBrowser = {1}", item.Name,
                            item.ConfigurationManager.ActiveConfiguration.Properties.Item("OpenInWebBrowser").Value);
        }
    }
}
