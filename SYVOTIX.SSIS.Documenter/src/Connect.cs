/*
 * Registers a "Generate Documentation" command on the Visual Studio "Item" command bar and passes
 * the IDE to the SSIS processor when it runs. OnConnection stores the IDE and add-in objects that
 * Exec and QueryStatus use later. QueryStatus enables the command only when the first Solution
 * Explorer selection is a .dtsx file or an item whose name starts with "SSIS Packages". Exec runs
 * processing for that command.
 */
using System;
using System.Runtime.CompilerServices;
using Extensibility;
using EnvDTE;
using System.Resources;
using Microsoft.VisualStudio.CommandBars;
using System.Windows.Forms;
using EnvDTE80;
using SYVOTIX.SSIS.Processor.Process;
using log4net.Config;
namespace SYVOTIX.SSIS.Documenter
{
	public class Connect : IDTExtensibility2, IDTCommandTarget
	{
		
		private DTE2 applicationInstance;

		private AddIn addInInstance;

		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			try
			{
				this.applicationInstance = (DTE2)application;
				this.addInInstance = (AddIn)addInInst;
				// log4net reads its settings from the application configuration on each
				// connection, before any command is registered.
				XmlConfigurator.Configure();
				if (connectMode == ext_ConnectMode.ext_cm_UISetup || connectMode == ext_ConnectMode.ext_cm_AfterStartup)
				{
					object[] contextGuids = new object[0];
					// Deletes any existing command whose name contains "SSISDocumenter", so the
					// AddNamedCommand call below does not collide with one registered on an
					// earlier load.
					foreach (Command cmd in this.applicationInstance.Commands)
					{
						if (cmd.Name.Contains("SSISDocumenter"))
						{
							cmd.Delete();
						}
					}
					// The IDE prefixes the add-in's identity to the short name, so Exec and
					// QueryStatus compare against
					// "SYVOTIX.SSIS.Documenter.Connect.SSISDocumenter".
					Command command = this.applicationInstance.Commands.AddNamedCommand(this.addInInstance, "SSISDocumenter", "Generate Documentation", "Generates documentation for SSIS package", true, 60, ref contextGuids, 3);
					CommandBar commandBar = ((CommandBars)this.applicationInstance.CommandBars)["Item"];
					if (commandBar == null)
					{
						MessageBox.Show("Cannot get the Item menubar", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else
					{
						command.AddControl(commandBar, 1);
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
		private void AddCommand(DTE2 app)
		{
		}

		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
		{
		}

		public void OnAddInsUpdate(ref Array custom)
		{
		}

		public void OnStartupComplete(ref Array custom)
		{
		}

		public void OnBeginShutdown(ref Array custom)
		{
		}

		public void Exec(string CmdName, vsCommandExecOption ExecuteOption, ref object VariantIn, ref object VariantOut, ref bool Handled)
		{
			// Starts unhandled so that any other command name passes through untouched.
			Handled = false;
			if (ExecuteOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
			{
				if (CmdName == "SYVOTIX.SSIS.Documenter.Connect.SSISDocumenter")
				{
					SSISManager.Instance.Process(this.applicationInstance);
					Handled = true;
				}
			}
		}

		public void QueryStatus(string CmdName, vsCommandStatusTextWanted NeededText, ref vsCommandStatus StatusOption, ref object CommandText)
		{
			try
			{
				if (NeededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
				{
					if (CmdName == "SYVOTIX.SSIS.Documenter.Connect.SSISDocumenter")
					{
						UIHierarchy uiHierarchy = this.applicationInstance.ToolWindows.SolutionExplorer;
						// GetValue(0) throws when nothing is selected, and the empty catch then
						// leaves StatusOption as the caller passed it.
						UIHierarchyItem selected = (UIHierarchyItem)((Array)uiHierarchy.SelectedItems).GetValue(0);
						StatusOption = vsCommandStatus.vsCommandStatusSupported;
						// For example, "Load.dtsx" or the "SSIS Packages" folder enables the
						// command, while "Readme.txt" leaves it supported but disabled.
						if (selected.Name.EndsWith(".dtsx") || selected.Name.StartsWith("SSIS Packages"))
						{
							StatusOption |= vsCommandStatus.vsCommandStatusEnabled;
						}
					}
					else
					{
						StatusOption = vsCommandStatus.vsCommandStatusUnsupported;
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
