/*
 * Typed list of a node's child DataNodes; Add sets each added item's Parent to the owning node,
 * whereas the indexer setter and Remove leave Parent unchanged.
 */
using System.Drawing.Drawing2D;

namespace SYVOTIX.SSIS.Processor.Drawing
{
	public class DataNodeCollection : System.Collections.CollectionBase {
		private DataNode ParentNode = null;
		public DataNodeCollection(DataNode parentNode) {
			ParentNode = parentNode;
		}	
		
		public void Add(DataNode item) {
			item.Parent = ParentNode;
			this.List.Add(item);
		}

		public void Remove(DataNode item) { 
			this.List.Remove(item);			
		}

		public DataNode this[int index] {
			get { 
				return (DataNode) this.List[index];
			}
			set { 
				this.List[index] = value;
			}
		}
	}
}
