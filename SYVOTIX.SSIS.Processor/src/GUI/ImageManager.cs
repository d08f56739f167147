/*
 * Loads an SSIS package from a file and passes it, with a .gif path beside the file, to
 * CallTree.SaveOverview. The nested classes build a tree of execution results keyed by name, and
 * PrintItems renders that tree as tab-indented text.
 */
using System;
using System.Windows.Forms;

using Microsoft.SqlServer.Dts.Runtime;
using Application = Microsoft.SqlServer.Dts.Runtime.Application;

namespace SYVOTIX.SSIS.Processor.GUI
{
	public class ImageManager 
	{
		public static ImageManager Instance = new ImageManager();

		//
		// Preview image generation
		//
		public void GenerateImage(string packageName)
		{
			Application app = new Application();
			
			Package p = app.LoadPackage(packageName, null);
			// The extension is kept, not replaced, so "pkg.dtsx" gives "pkg.dtsx.gif".
			CallTree.SaveOverview(packageName + ".gif", p);
		}

		private class CallItems
		{
			public CallItem Root = null;

			public void Add(string name, string type, string parentName, string parentType, DTSExecResult result)
			{
				// The first call makes the root from the parent values, with Canceled as a
				// placeholder result; later parent values never replace it.
				if (Root == null)
					Root = new CallItem(parentName, parentType, DTSExecResult.Canceled);

				CallItem parent = Root.FindParent(parentName);

				// An entry whose parent name is not in the tree is dropped without notice.
				if (parent != null)
					parent.Add(new CallItem(name, type, result));
			}
		}

		private class CallItem
		{	
			public CallItem parent = null;
			public DTSExecResult Result;
			public string Name;
			public string Type;
			public System.Collections.Generic.List<CallItem> Children =
				new System.Collections.Generic.List<CallItem>();


			public CallItem(string name, string type, DTSExecResult result) 
			{ 
				Name = name;
				Type = type; 
				Result = result;
			}

			public void Add(CallItem child) 
			{
				Children.Add(child);	
			}

			public CallItem FindParent(string parentName)
			{
				// Searches depth-first in preorder by exact, case-sensitive name; when names
				// repeat, the first match wins.
				if (Name.Equals(parentName))
					return this;

				foreach (CallItem child in Children)
				{
					CallItem result = child.FindParent(parentName);

					if (result != null)
						return result;
				}

				return null;
			}
		}

		private string PrintItems(CallItem item, int indent)
		{
			string Buffer = string.Empty;

			Buffer += "\r\n" + new string('\t', indent) + "-" + item.Result + "->" + item.Name + "\r\n";
			
			foreach (CallItem child in item.Children)
				Buffer += PrintItems(child, indent + 1);

			return Buffer;
		}

	}
}
