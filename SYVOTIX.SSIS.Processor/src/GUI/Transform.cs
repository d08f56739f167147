/*
 * Tree node for data-flow components: either a root carrying only a name, or a component with an
 * input field, with child nodes below it.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace SYVOTIX.SSIS.Processor.GUI
{
	internal class Transform
	{
		public string RootName;
		public IDTSComponentMetaData100 Component;
		public IDTSInput100 Input;

		public System.Collections.Generic.List<Transform> 
			Children = new System.Collections.Generic.List<Transform>();
		public Transform(IDTSComponentMetaData100 component) { Component = component; }
		public Transform(string name) { RootName = name; }
	}
}
