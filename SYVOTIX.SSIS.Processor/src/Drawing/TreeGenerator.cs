using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SYVOTIX.SSIS.Processor.Drawing
{
	/// <summary>
	/// Summary description for TreeGenerator.
	/// </summary>
	public class TreeGenerator :Shared ,IDisposable
	{
		public TreeGenerator(int markerHeight, int markerWidth, int connectorWidth, int connectorHeight)
        {
			MarkerHeight = markerHeight;
			MarkerWidth = markerWidth;
			ConnectorHeight = connectorHeight;
			ConnectorWidth =  connectorWidth;
			//Initialize a null bitmap for use with the graphic functions
			dummy = new System.Drawing.Bitmap(5,5);
			graphicFunctions = System.Drawing.Graphics.FromImage(dummy);
		}

		public void Dispose() {
			//Dispose all the objects
			if (Disposed)  return ;

			graphicFunctions.Dispose();
			dummy.Dispose();
		}	 

		public int GetImageWidth() {
			//Width of the image should be max X + other child nodes x position + connector width (24)
			int l_width = MaxCurrentX + ConnectorWidth;
            // The width is never less than 800 pixels, however small the tree is.
            l_width = (l_width < 800) ? 800 : l_width; //predefined min width...
            return l_width;
		}

		public int GetImageHeight() {
			return MaxCurrentY + ConnectorHeight;
		}

		/// <summary>
		/// Depth first: each child gets the next row (ConnectorHeight lower) and is indented
		/// ConnectorWidth from its parent. RelativeIndex numbers it by position, e.g. the second
		/// child of the root is "1.2".
		/// </summary>
		public void InitializeXYCoordinates(DataNode parentNode) {
			DataNode l_node = null;
            int l_nodeIndex = 0;
			int l_XValue =	0;

            
			try {

                //For the Root node only: initalize rootnode related parameters
                if (parentNode.Parent == null)
                {
                    parentNode.RelativeIndex = "1";                    
                    MaxCurrentY = 0;
                    MaxCurrentX = 0;
                }

                    l_XValue = parentNode.X + ConnectorWidth;

                    if (MaxCurrentY == 0) MaxCurrentY = parentNode.Y;
                    if (MaxCurrentX == 0) MaxCurrentX = l_XValue;

                    if (l_XValue > MaxCurrentX) MaxCurrentX = l_XValue;

                    if (parentNode.DrawText)
                        if (parentNode.Text.Trim().Length > 0)
                        {
                            //Set the Text Width and Text Height
                            SetTextSize(parentNode);
                            // MaxCurrentX holds the right edge of the widest labelled node.
                            if (l_XValue + parentNode.TextWidth > MaxCurrentX) MaxCurrentX = l_XValue + parentNode.TextWidth;
                        }

				for (int indx=0;indx < parentNode.Nodes.Count ;indx ++) {
                    // Each child advances the shared row counter, so all descendants of earlier
                    // siblings are placed above later siblings.
                    MaxCurrentY = MaxCurrentY + ConnectorHeight;

                    l_node = parentNode.Nodes[indx];

                    //Set the RelativeIndex of the node before retrieving the index
                    l_nodeIndex = indx + 1;
                    l_node.RelativeIndex = l_node.Parent.RelativeIndex + "." + l_nodeIndex.ToString(); 

					l_node.X = l_XValue;
					l_node.Y = MaxCurrentY;

					//Recusrively call this methodfor each node to initialize the X,Y
					InitializeXYCoordinates(l_node);
				}
			}
			catch (System.Exception excep) {
				throw;
			}

		}

		public void DrawNodes(System.Drawing.Graphics g,DataNode parentNode) {
			try {

				//Draw the Angle Connector
				DrawAngleConnector(g,parentNode);

                //Draw the Marker
                DrawMarker(g, parentNode);

                //Draw the text
                DrawText(g, parentNode);

				//Recusrively call this method to draw the child nodes
				for (int indx=0;indx < parentNode.Nodes.Count;indx++) {
					DrawNodes(g,parentNode.Nodes[indx]);
				}	

			}catch (System.Exception excep) {
				// Rethrowing the caught object resets its stack trace to this method.
				throw excep;
			}
		}
	}
}
