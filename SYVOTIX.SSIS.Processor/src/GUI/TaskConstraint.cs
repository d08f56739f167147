/*
 * Tree node that holds an SSIS container, a precedence constraint that starts as null, and its
 * child nodes.
 */
using System.Windows.Forms;

using Microsoft.SqlServer.Dts.Runtime;

namespace SYVOTIX.SSIS.Processor.GUI
{
	internal class TaskConstraint
	{
		public DtsContainer Task;
		public PrecedenceConstraint Relation  = null;
		public System.Collections.Generic.List<TaskConstraint> 	Children =
			new System.Collections.Generic.List<TaskConstraint>();
		
		public TaskConstraint(DtsContainer task) { Task = task; }
	}
}
