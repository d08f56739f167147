/*
 * Builds a tree of DataNode objects that describes an SSIS package and can render it as a GIF
 * image. CreateOverview makes a root node for the package with these sections: connections;
 * control flow, with tasks nested by precedence constraints; data flows, with pipeline components
 * nested by paths; and a notice node when the product is unlicensed. The two flow sections first
 * build a middle tree of TaskConstraint or Transform objects through LoadTasks, LoadPipelines and
 * the recursive LoadChildren overloads, then turn it into DataNodes, each styled by LoadNode.
 * SaveOverview places the root at (10,10) and hands it to SaveTree, which lays out, paints and
 * saves the image. All members are static and share the TotalRecords counter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using SYVOTIX.SSIS.Processor.Drawing;
using SYVOTIX.SSIS.Processor.Security;

namespace SYVOTIX.SSIS.Processor.GUI
{
	/// <summary>
	/// Stateless apart from TotalRecords, so the same class serves every package; callers use
	/// CreateOverview for a tree or SaveOverview for a file.
	/// </summary>
	public class CallTree
	{
		/// <summary>
		/// Returns the package root with its sections added in a fixed order: Connections, Control
		/// Flow, Data Flows, then the optional evaluation notice. The catch rethrows unchanged, so
		/// callers see the original exception and stack.
		/// </summary>
		public static DataNode CreateOverview(Package package)
		{
			DataNode sectionNode = null;
			DataNode packageNode = null;
			try
			{
				// Reset before the first LoadNode so the counter covers only this tree.
				TotalRecords = 0;
				packageNode = new DataNode();
				LoadNode
					(packageNode, package.Name, 0, 
					 "containersequence.gif");
				sectionNode = new DataNode();
				LoadNode
					(sectionNode, "Connections", 10, 
					 "dstdatareader.gif");
				packageNode.Nodes.Add(sectionNode);
				ConnectionEnumerator connectionEnumerator = 
					package.Connections.GetEnumerator();
				while (connectionEnumerator.MoveNext())
				{
					ConnectionManager connectionManager = 
						connectionEnumerator.Current;
					DataNode connectionNode = new DataNode();
					// Only the creation name decides the icon; the connection string is passed but
					// not read by ImageForConnection.
					string image = ImageForConnection
						(connectionManager.CreationName, 
						 connectionManager.ConnectionString);
					// The description is shown only when it is non-empty and differs from the
					// name, with no space before it, e.g. Name "Src" and Description "Source DB"
					// give "Src(Source DB)", while Description "Src" gives just "Src".
					string text = connectionManager.Name + 
					              (!string.IsNullOrEmpty(connectionManager.Description) && 
					               !connectionManager.Description.Equals(connectionManager.Name)
						               ? "(" + connectionManager.Description + ")"
						               : "");
					// Set before LoadNode, which only assigns a level color when its LineColor
					// test passes, so a color set here is meant to stand.
					connectionNode.LineColor = Color.DarkBlue;
					LoadNode(connectionNode, text, 10, image);
					sectionNode.Nodes.Add(connectionNode);
				}
				sectionNode = new DataNode();
				LoadNode(sectionNode, "Control Flow", 3, 
					"transmulticast.gif");
				packageNode.Nodes.Add(sectionNode);
				// A null task makes PopulateTasks start from the package's top-level executables;
				// level 0 becomes 1 on entry.
				PopulateTasks(sectionNode, null, 
					package, 0);
				sectionNode = new DataNode();
				LoadNode(sectionNode, "Data Flows", 3, "taskdataflow.gif");
				packageNode.Nodes.Add(sectionNode);
				// Same entry pattern as the control flow: null transform means start from the
				// pipelines found in the package.
				PopulateDataFlows(sectionNode, null, package, 
					0);
				if (!SecurityChecker.IsLicensed())
				{
					sectionNode = new DataNode();
					LoadNode(sectionNode, 
						"Created With Evaluation Version of SSIS Documenter. Please Register at http://www.product-registration.example/.", 
						1, "task_execute_package.bmp");
					// These assignments come after LoadNode because LoadNode overwrites TextColor
					// and TextFont with its defaults.
					sectionNode.TextColor = Color.Red;
					sectionNode.BorderColor = Color.Red;
					sectionNode.TextFont = new Font("Courier", 10f, 
						FontStyle.Italic, GraphicsUnit.Point);
					packageNode.Nodes.Add(sectionNode);
				}
			}
			catch (Exception)
			{
				throw;
			}
			return packageNode;
		}

		/// <summary>
		/// Renders treeRoot to a GIF at fileName; the root's X and Y should already be set, as
		/// SaveOverview does.
		/// </summary>
		public static void SaveTree(string fileName, DataNode treeRoot)
		{
			Bitmap bitmap = null;
			int width = 0;
			int height = 0;
			using (TreeGenerator treeGenerator = new TreeGenerator(8, 8, 24, 24))
			{
				// Layout runs first and the image size is read from the generator afterwards, so
				// the bitmap is sized from the coordinates just computed.
				treeGenerator.InitializeXYCoordinates(treeRoot);
				height = treeGenerator.GetImageHeight();
				width = treeGenerator.GetImageWidth();
				bitmap = new Bitmap(width, height, 
					PixelFormat.Format32bppArgb);
				Graphics graphics = Graphics.FromImage(bitmap);
				graphics.SmoothingMode = 
					System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				Rectangle rect = new Rectangle(0, 0, width, height);
				// A new 32bpp ARGB bitmap starts fully transparent, so the white fill gives the
				// image its background before any node is drawn.
				SolidBrush brush = new SolidBrush(Color.White);
				graphics.FillRectangle(brush, rect);
				brush.Dispose();
				treeGenerator.DrawNodes(graphics, treeRoot);
				graphics.Dispose();
				// The image is saved as GIF whatever extension fileName has.
				bitmap.Save(fileName, ImageFormat.Gif);
				bitmap.Dispose();
			}
		}

		/// <summary>
		/// Any failure while building or saving is wrapped in a new Exception with the original as
		/// the inner exception.
		/// </summary>
		public static void SaveOverview(string fileName, Package package)
		{
			DataNode dataNode = null;
			try
			{
				dataNode = CreateOverview(package);
				dataNode.X = 10;
				dataNode.Y = 10;
				SaveTree(fileName, dataNode);
			}
			catch (Exception pke)
			{
				throw new Exception
					("Unable to save package Overview ", pke);
			}
			finally
			{
				dataNode = null;
			}
		}

		/// <summary>
		/// Applies the shared default style to a node and counts it; every node in an overview
		/// passes through here exactly once, so after CreateOverview TotalRecords equals the number
		/// of nodes in the tree.
		/// </summary>
		public static void LoadNode(DataNode node, string text, int level, 
			string iconFile)
		{
			TotalRecords++;
			// mark another record loaded
			node.BackColor = Color.White;
			node.TextColor = Color.DarkBlue;
			node.MarkerColor = Color.DarkGreen;
			node.TextFont = new Font("Courier", 9f, FontStyle.Regular, GraphicsUnit.Point);
			// A fresh GUID string per call keeps each node's UniqueID distinct even when two nodes
			// share the same text.
			node.UniqueID = Guid.NewGuid().ToString();
			node.LineThickness = 3;
			node.DrawText = true;
			node.Text = text;
			node.IconFile = iconFile;
			// The level table maps 1 to 10 to their own colors; any other value, such as the
			// package root's 0, falls to SlateGray.
			if (node.LineColor.Name == null)
			{
				switch (level)
				{
					case 1:
						node.LineColor = Color.DarkBlue;
						break;
					case 2:
						node.LineColor = Color.Maroon;
						break;
					case 3:
						node.LineColor = Color.DarkSlateGray;
						break;
					case 4:
						node.LineColor = Color.Indigo;
						break;
					case 5:
						node.LineColor = Color.DarkOliveGreen;
						break;
					case 6:
						node.LineColor = Color.MediumVioletRed;
						break;
					case 7:
						node.LineColor = Color.LightSeaGreen;
						break;
					case 8:
						node.LineColor = Color.DarkOrchid;
						break;
					case 9:
						node.LineColor = Color.Sienna;
						break;
					case 10:
						node.LineColor = Color.SlateBlue;
						break;
					default:
						node.LineColor = Color.SlateGray;
						break;
				}
			}
		}

		/// <summary>
		/// Matches the creation name exactly and case-sensitively against three values; anything
		/// else, including other case, gets "dstsqlserver.gif".
		/// </summary>
		private static string ImageForConnection(string providerID, string dataSource)
		{
			string rtn = "dstsqlserver.gif";
			switch (providerID)
			{
				case "OLEDB":
					rtn = "dstoledb.gif";
					break;
				case "HTTP":
					rtn = "srcxml.gif";
					break;
				case "FILE":
					rtn = "dstrawfile.gif";
					break;
				default:
					rtn = "dstsqlserver.gif";
					break;
			}
			return rtn;
		}

		/// <summary>
		/// Compares the component class ID as an exact, case-sensitive string, braces included, and
		/// returns on the first match; an ID that matches no entry, or differs only in case, gets
		/// "taskwmidatareader.gif". A null classID throws at the first Equals call.
		/// </summary>
		private static string ImageForTrans(string classID)
		{
			string rtn = "taskwmidatareader.gif";
			if (classID.Equals("{F1CEE4CE-066D-4FBE-9DC4-4C697A617264}"))
				return "transmulticast.gif";
			if (classID.Equals("{F1CEE4CE-066D-4FBE-9DC4-CD97202F3450}"))
				return "transsort.gif";
			if (classID.Equals("{0D598A60-0A32-4B1B-A72C-5030B64E3A20}"))
				return "transmergejoin.gif";
			if (classID.Equals("{F40CF2A6-384A-4C57-B99C-ADAF31E51EBC}"))
				return "transagregate.gif";
			if (classID.Equals("{E2568105-9550-4F71-A638-B7FE42E66922}"))
				return "dstoledb.gif";
			if (classID.Equals("{9CF90BF0-5BCC-4C63-B91D-1F322DC12C26}"))
				return "transderivedcolumn.gif";
			if (classID.Equals("{BF01D463-7089-41EE-8F05-0A6DC17CE633}"))
				return "taskxml.gif";
			if (classID.Equals("{2C0A8BE5-1EDC-4353-A0EF-B778599C65A0}"))
				return "srcoledb.gif";
			if (classID.Equals("{B551FCA8-23BD-4719-896F-D8F352A5283C}"))
				return "srcexcel.gif";
			if (classID.Equals("{90C7770B-DE7C-435E-880E-E718C92C0573}"))
				return "srcflatfile.gif";
			if (classID.Equals("{18C6AD8E-96E0-4C94-885B-B5FD43A8A101}"))
				return "transaudit.gif";
			if (classID.Equals("{2D9FDEDD-085F-4294-ABBA-818E2CCD0733}"))
				return "transcharactermap.gif";
			if (classID.Equals("{9A9C066E-59CB-4332-B899-8783F6049B08}"))
				return "transcopycolumn.gif";
			if (classID.Equals("{C3BF62C8-7C5C-4F85-83C3-E0B6F6BE267C}"))
				return "transdataconversion.gif";
			if (classID.Equals("{4B0A1464-866E-49FD-A80C-A29BF3B5CDCF}"))
				return "transdataminingquery.gif";
			if (classID.Equals("{9CF90BF0-5BCC-4C63-B91D-1F322DC12C26}"))
				return "transderivedcolumn.gif";
			if (classID.Equals("{DE059577-B5F1-4883-A22B-CB0A40E16D7B}"))
				return "transexportcolumn.gif";
			if (classID.Equals("{DE059577-B5F1-4883-A22B-CB0A40E16D7B}"))
				return "transexportcolumn.gif";
			if (classID.Equals("{30575856-AD5B-483D-92C5-5A36D11F0F75}"))
				return "transfuzzigrouping.gif";
			if (classID.Equals("{9F4EB4D4-AD71-496D-B70B-31ECE1139884}"))
				return "transfuzzylookup.gif";
			if (classID.Equals("{B0779BAF-39EA-44A1-B7EA-C2FAF97E0AB8}"))
				return "transimportcolumn.gif";
			if (classID.Equals("{08AE886A-4124-499C-B332-16E3299D225A}"))
				return "transmerge.gif";
			if (classID.Equals("{0FB4AABB-C027-4440-809A-1198049BF117}"))
				return "translookup.gif";
			if (classID.Equals("{F1CEE4CE-066D-4FBE-9DC4-4C697A617264}"))
				return "transmulticast.gif";
			if (classID.Equals("{C60ACAD1-9BE8-46B3-87DA-70E59EADEA46}"))
				return "transoledbcommand.gif";
			if (classID.Equals("{481EA6F5-D9F0-4AF4-AA73-466D0390826B}"))
				return "transpercentagesampling.gif";
			if (classID.Equals("{49EB1DDB-8127-47C6-8B28-B97F7685DD59}"))
				return "transpivot.gif";
			if (classID.Equals("{DE50D3C7-41AF-4804-9247-CF1DEB147971}"))
				return "transrowcount.gif";
			if (classID.Equals("{19FBD9D1-7707-49F8-8EB2-BD7C6DA183C2}"))
				return "transrowsampling.gif";
			if (classID.Equals("{7C0CACA3-B152-40B1-8379-E37AE8E1DD5A}"))
				return "transslowlychangingdimension.gif";
			if (classID.Equals("{23BE9BA6-240C-4525-8E7D-4E5AE16010A6}"))
				return "transtermextraction.gif";
			if (classID.Equals("{926AEDF2-887B-4935-A02C-3F33DC797D2E}"))
				return "transtermlookup.gif";
			if (classID.Equals("{C5E47A29-265C-4F93-82CA-D8462EE23278}"))
				return "transunionall.gif";
			if (classID.Equals("{253F1050-C529-4413-84D7-4726B9CF8560}"))
				return "taskdatamining.gif";
			if (classID.Equals("{D9CDF837-E907-4989-A94F-C0E5AC64D412}"))
				return "taskanalysisservicesprocessing.gif";
			if (classID.Equals("{1AFC5E8D-AFF5-4155-BFF8-5E153B40A38C}"))
				return "taskfilesystem.gif";
			if (classID.Equals("{21012F54-4A9A-4629-B674-A5C63D417AEF}"))
				return "dstdimensionprocessing.gif";
			if (classID.Equals("{4963CAED-CB38-4146-96F0-5910342FF3B9}"))
				return "dstexcel.gif";
			if (classID.Equals("{B00E0E9A-7622-40A4-A7FE-D1095803614B}"))
				return "dstpartitionprocessing.gif";
			if (classID.Equals("{E2568105-9550-4F71-A638-B7FE42E66933}"))
				return "dstrawfile.gif";
			if (classID.Equals("{FFF3C376-C5BF-45BC-A3A3-C8C9DEDD2CF5}"))
				return "dstrecordset.gif";
			if (classID.Equals("{5244B484-7C76-4026-9A01-00928EA81550}"))
				return "dstsqlserver.gif";
			if (classID.Equals("{BF01D463-7089-41EE-8F05-0A6DC17CE633}"))
				return "dstsqlservermobile.gif";
			if (classID.Equals("{CDEA2A77-9235-47FC-9D9E-B32EC6F8ACE9}"))
				return "transunpivot.gif";
			if (classID.Equals("{A1DF9F6D-8EE4-4EF0-BB2E-D526130D7A7B}"))
				return "dstflatfile.gif";
			if (classID.Equals("{E2568105-9550-4F71-A638-B7FE42E66930}"))
				return "srcrawfile.gif";
			if (classID.Equals("{53A228EE-EBFA-48D6-A1AC-5269E5824A2C}"))
				return "transmulticast.gif";

			return rtn;
		}

		private static string ImageForTask(string taskID)
		{
			string rtn = "taskwmidatareader.gif";
			// Checks run in order and the first match wins. IndexOf must be greater than 0, so a
			// match at the very start of the creation name does not count, except for the loop
			// containers, whose creation names start with "STOCK:". Unmatched names get
			// "taskwmidatareader.gif".
			if (taskID.IndexOf(".Package.") > 0)
				return "package.gif";
			// For example, "Vendor.Tasks.ExecuteSQLTask.Impl" fails this test and earlier ones,
			// then matches ".ExecuteSQLTask." at index 12, returning "taskexecutesql.gif".
			if (taskID.IndexOf(".Pipeline.") > 0)
				return "taskdataflow.gif";
			if (taskID.IndexOf(".ScriptTask.") > 0)
				return "taskscript.gif";
			if (taskID.IndexOf(".ExecuteSQLTask.") > 0)
				return "taskexecutesql.gif";
			if (taskID.IndexOf(".SendMailTask.") > 0)
				return "tasksendmail.gif";
			if (taskID.IndexOf(".WebServiceTask.") > 0)
				return "taskwebservice.gif";
			if (taskID.IndexOf(".TransferDatabaseTask.") > 0)
				return "tasktransferdatabase.gif";
			if (taskID.IndexOf(".TransferErrorMessagesTask.") > 0)
				return "tasktransfererrormessages.gif";
			if (taskID.IndexOf(".TransferJobsTask.") > 0)
				return "tasktransferjobs.gif";
			if (taskID.IndexOf(".TransferLoginsTask.") > 0)
				return "tasktransferlogins.gif";
			if (taskID.IndexOf(".TransferStoredProceduresTask.") > 0)
				return "tasktransferstoredprocedures.gif";
			if (taskID.IndexOf(".TransferSqlServerObjectsTask.") > 0)
				return "tasktransfersqlserverobjects.gif";
			if (taskID.IndexOf(".WmiDataReaderTask.") > 0)
				return "taskwmidatareader.gif";
			if (taskID.IndexOf(".TransferStoredProceduresTask.") > 0)
				return "tasktransferstoredprocedures.gif";
			if (taskID.IndexOf(".WmiEventWatcherTask.") > 0)
				return "taskwmieventwatcher.gif";
			// From here most patterns have no trailing dot, so they also match names where more
			// characters follow the task word.
			if (taskID.IndexOf(".DbMaintenanceBackupTask") > 0)
				return "taskdbmaintenancebackup.gif";
			if (taskID.IndexOf(".DbMaintenanceCheckIntegrityTask") > 0)
				return "taskdbmaintenancecheckintegrity.gif";
			if (taskID.IndexOf(".DbMaintenanceExecuteAgentJobTask") > 0)
				return "taskdbmaintenanceexecuteagentjob.gif";
			if (taskID.IndexOf(".DbMaintenanceTSQLExecuteTask") > 0)
				return "taskdbmaintenancetsqlexecute.gif";
			if (taskID.IndexOf(".DbMaintenanceHistoryCleanupTask") > 0)
				return "taskdbmaintenancehistorycleanup.gif";
			if (taskID.IndexOf(".DbMaintenanceFileCleanupTask") > 0)
				return "taskdbmaintenancefilecleanup.gif";
			if (taskID.IndexOf(".DTSProcessingTask") > 0)
				return "taskanalysisservicesprocessing.gif";
			if (taskID.IndexOf(".FileSystemTask") > 0)
				return "taskfilesystem.gif";
			if (taskID.IndexOf(".DbMaintenanceNotifyOperatorTask") > 0)
				return "taskdbmaintenancenotifyoperator.gif";
			if (taskID.IndexOf(".DbMaintenanceReindexTask") > 0)
				return "taskdbmaintenancereindex.gif";
			if (taskID.IndexOf(".DbMaintenanceDefragmentIndexTask") > 0)
				return "taskDbMaintenanceDefragmentIndex.gif";
			if (taskID.IndexOf(".DbMaintenanceShrinkTask") > 0)
				return "taskDbMaintenanceShrink.gif";
			if (taskID.IndexOf(".DbMaintenanceUpdateStatisticsTask") > 0)
				return "taskDbMaintenanceUpdateStatistics.gif";
			// Here ">= 0" is used, so these match even at position 0 and anywhere later in the
			// name.
			if (taskID.IndexOf("STOCK:FORLOOP") >= 0)
				return "containerforloop.gif";
			if (taskID.IndexOf("STOCK:FOREACHLOOP") >= 0)
				return "containerforeachloop.gif";

			return rtn;
		}

		/// <summary>
		/// Searches only the package's top-level executables and returns the first TaskHost whose
		/// name matches exactly, or null.
		/// </summary>
		private static Microsoft.SqlServer.Dts.Runtime.TaskHost FindTask
			(string taskName, Package package)
		{
			// Only TaskHost executables are matched; containers are passed over.
			foreach (Microsoft.SqlServer.Dts.Runtime.Executable E in
				package.Executables)
				if (E is Microsoft.SqlServer.Dts.Runtime.TaskHost && ((Microsoft.SqlServer.Dts.Runtime.TaskHost)E).Name.Equals
					(taskName))
					return (Microsoft.SqlServer.Dts.Runtime.TaskHost)E;
			return null;
		}

		/// <summary>
		/// Converts the TaskConstraint tree into DataNodes under node, recursing through each
		/// child's Children list.
		/// </summary>
		private static void PopulateTasks
			(DataNode node, TaskConstraint task, Package package, int level)
		{
			List<TaskConstraint> tasks = null;
			// stop recursive loop....
			level++;
			if (task == null)
			{
				// get tasks not in the precedence constraint list
				// and load them into the tasks variable
				tasks = new List<TaskConstraint>();
				LoadTasks(tasks, package);
			}
			else
			{
				tasks = task.Children;
			}
			foreach (TaskConstraint child in tasks)
			{
				// At the top level, tasks that some precedence constraint points to are left out
				// here because they appear under the task they follow.
				if ((HasParent(child.Task.Name, package) && task == null) || level >= 15)
				{
					// don't show tasks with precedence constraints as parents here
					continue;
				}
				DataNode newNode = new DataNode();
				string image = ImageForTask(child.Task.CreationName);
				string text = child.Task.Name +
				              (!string.IsNullOrEmpty(child.Task.Description) && 
				               !child.Task.Description.Equals(child.Task.Name)
					               ? " (" + child.Task.Description + ")"
					               : "");
				// set Connecting Node line color depending on precedenceConstraint
				//					 (Green: Success, Red: Failure, Blue: Completion, Gray: Canceled)
				if (child.Relation != null)
				{
					// Relation.Value is the execution result the constraint waits for; any value
					// not listed leaves the node's LineColor as it was.
					switch (child.Relation.Value)
					{
						case DTSExecResult.Success:
							newNode.LineColor = Color.Green;
							break;
						case DTSExecResult.Failure:
							newNode.LineColor = Color.Red;
							break;
						case DTSExecResult.Canceled:
							newNode.LineColor = Color.Gray;
							break;
						case DTSExecResult.Completion:
							newNode.LineColor = Color.Blue;
							break;
						default:
							break;
					}
				}
				else	 // must have been one of the tasks without a precedence constraint (root element)
					newNode.LineColor = Color.Black;
				// Every task node passes level 3, whatever its depth in the tree.
				LoadNode(newNode, text, 3, image);
				node.Nodes.Add(newNode);
				PopulateTasks(newNode, child, package, level);
			}
		}

		/// <summary>
		/// Converts the Transform tree into DataNodes; unlike the task tree there is no depth
		/// limit, and recursion ends when a transform has no children.
		/// </summary>
		private static void PopulateDataFlows
			(DataNode node, Transform trans, Package package, int level)
		{
			List<Transform> transforms = null;
			// stop recursive loop....
			level++;
			if (trans == null)
			{
				transforms = new List<Transform>();
				LoadPipelines(transforms, package);
			}
			else
			{
				transforms = trans.Children;
			}
			foreach (Transform child in transforms)
			{
				DataNode newNode = new DataNode();
				string image = "";
				string text = "";
				// A Transform without a component is a pipeline root, labelled with its task name.
				if (child.Component == null)
				{
					image = "taskdataflow.gif";
					text = child.RootName;
				}
				else
				{
					image = ImageForTrans
						(child.Component.ComponentClassID);
					text = child.Component.Name +
					       (!string.IsNullOrEmpty(child.Component.Description) && 
					        !child.Component.Description.Equals(child.Component.Name)
						        ? " (" + child.Component.Description + ")"
						        : "");
				}
				// Set before LoadNode so every data flow connector is drawn black.
				newNode.LineColor = Color.Black;
				LoadNode(newNode, text, 3, image);
				node.Nodes.Add(newNode);
				PopulateDataFlows(newNode, child, package, level);
			}
		}

		/// <summary>
		/// True when any precedence constraint in the package constrains an executable with this
		/// name, meaning it runs after something else.
		/// </summary>
		private static bool HasParent(string taskName, Package package)
		{
			// Tasks and containers are matched by name, not by object.
			foreach (PrecedenceConstraint PC in package.PrecedenceConstraints)
				if (PC.ConstrainedExecutable is DtsContainer)
				{
					DtsContainer host = (DtsContainer) PC.ConstrainedExecutable;
					if (host.Name.Equals(taskName))
						return true;
				}
			return false;
		}

		/// <summary>
		/// Collects the root tasks, those no constraint points to, and builds each one's full
		/// descendant tree before adding it. Every executable is cast to DtsContainer.
		/// </summary>
		private static void LoadTasks(List<TaskConstraint> tasks, Package package)
		{
			foreach (Executable E in package.Executables)
			{
				if (HasParent(((DtsContainer) E).Name, package))
					continue;
				// its not the first record, skip it...
				TaskConstraint taskConstraint = new TaskConstraint((DtsContainer) E);
				LoadChildren(taskConstraint, package);
				tasks.Add(taskConstraint);
			}
		}

		/// <summary>
		/// Adds one root Transform per pipeline task, holding the pipeline's source components and,
		/// below them, their downstream components.
		/// </summary>
		private static void LoadPipelines
			(List<Transform> transforms, Package package)
		{
			// loop thru all the executables looking for pipelines
			foreach (Executable E in package.Executables)
			{
				// A pipeline is recognised by ".Pipeline" appearing after the start of its
				// creation name and by its inner object being a MainPipe; both tests must pass.
				if (((DtsContainer) E).CreationName.IndexOf(".Pipeline") <= 0)
					continue;
				// not a pipeline
				if (!(((TaskHost) E).InnerObject is MainPipe))
					continue;
				MainPipe pipe = (MainPipe) ((TaskHost) E).InnerObject;
				Transform root = new Transform(((TaskHost) E).Name);
				string text = "";
				foreach (IDTSComponentMetaData100 icomd in 
					pipe.ComponentMetaDataCollection)
				{
					// top of the "tree", get all the ones without inputs
					if (icomd.InputCollection.Count != 0)
						continue;
					// this one has inputs, must be a later transform
					// add this one and find all of its children
					Transform t = new Transform(icomd);
					LoadChildren(t, pipe);
					root.Children.Add(t);
				}
				transforms.Add(root);
				System.Diagnostics.Trace.WriteLine(text);
			}
		}

		/// <summary>
		/// Children are the executables constrained by constraints whose preceding executable has
		/// this task's name. A task reached by two constraints is built again under each parent, so
		/// its subtree appears twice.
		/// </summary>
		private static void LoadChildren(TaskConstraint task, Package package)
		{
			foreach (PrecedenceConstraint pc in package.PrecedenceConstraints)
			{
				if (!((DtsContainer) pc.PrecedenceExecutable).Name.Equals
					(task.Task.Name))
					continue;
				TaskConstraint child = 
					new TaskConstraint((DtsContainer) pc.ConstrainedExecutable);
				child.Relation = pc;
				LoadChildren(child, package);
				task.Children.Add(child);
			}
		}

		/// <summary>
		/// Builds the downstream tree of a component by following each of its outputs. A component
		/// fed by two outputs, such as a merge, is added under each upstream component.
		/// </summary>
		private static void LoadChildren
			(Transform transform, MainPipe pipe)
		{
			foreach (IDTSOutput100 output in 
				transform.Component.OutputCollection)
			{
				// The path that leaves each output names the input it feeds. The component that
				// owns that input becomes a child, and outputs that no path leaves are skipped.
				IDTSComponentMetaData100 component = InputComponent
					(PathEndID(output.ID, pipe), pipe);
				if (component == null)
					continue;
				// downstream component
				Transform newTransform = new Transform(component);
				LoadChildren(newTransform, pipe);
				transform.Children.Add(newTransform);
			}
		}

		private static int PathEndID(int outputID, MainPipe pipe)
		{
			// An output feeds at most one path; 0, which no input has, when none leaves it.
			foreach (IDTSPath100 path in pipe.PathCollection)
				if (path.StartPoint.ID == outputID)
					return path.EndPoint.ID;
			// Returned when no path starts at this output; InputComponent then returns null and
			// the output is skipped.
			return 0;
		}

		/// <summary>
		/// Scans every input of every component in the pipeline and returns the owner of the input
		/// whose ID equals id, or null when none does.
		/// </summary>
		private static IDTSComponentMetaData100 InputComponent(int id, 
			MainPipe pipe)
		{
			foreach (IDTSComponentMetaData100 component in 
				         pipe.ComponentMetaDataCollection)
				foreach (IDTSInput100 Input in component.InputCollection)
				{
					if (Input.ID.Equals(id))
						return component;
				}
			return null;
		}

		/// <summary>
		/// Shared by all calls and not thread-local; CreateOverview resets it and LoadNode raises
		/// it by one per node.
		/// </summary>
		private static int TotalRecords = 0;
	}
}
