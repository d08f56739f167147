using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SYVOTIX.SSIS.Processor.Drawing
{
	public class HorizontalBranchGenerator :Shared ,IDisposable
	{
        public HorizontalBranchGenerator(int markerHeight, int markerWidth, int connectorWidth, int connectorHeight)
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
			if (Disposed)
				return ;

			graphicFunctions.Dispose();
			dummy.Dispose();
		}	 

		public int GetImageWidth() {
			//Width of the image should be max X + connector width
			return MaxCurrentX + ConnectorWidth;
		}

		public int GetImageHeight() {
			return MaxCurrentY + ConnectorHeight;
		}

		/// <summary>
		/// Puts the parent label at the left and stacks each child 50 pixels right of it, one below
		/// the other with 25 pixels of spacing. The parent's Y ends up halfway down the stack.
		/// </summary>
		public void InitializeXYCoordinates(DataNode parentNode) {
			int l_tcurx = 0;
			int l_yincr = 25;
			DataNode l_node = null;
			
			try {
				MaxCurrentY = l_yincr;
				MaxCurrentX = 10;
			//First give the X,Y coordinates to theparent node
				parentNode.X = 10;

                SetTextSize(parentNode);

                // The parent's X is kept at the label's right edge (10 + text width + 8) only so
                // the children's X can be derived from it; DrawNodes resets it to 5.
                parentNode.X = parentNode.X + parentNode.TextWidth + 8;
			//Then loop the child nodes and get the end position
				for (int indx=0;indx < parentNode.Nodes.Count ;indx ++) {
					l_node = parentNode.Nodes[indx];
					l_node.X = parentNode.X  + 50;
					l_node.Y = MaxCurrentY;

                    SetTextSize(l_node);

					//Get the max Y 
					MaxCurrentY = l_node.TextHeight + MaxCurrentY + l_yincr;
					
					//alculate the max width th elargest one required
					l_tcurx = l_node.X + l_node.TextWidth;

					if (l_tcurx > MaxCurrentX) {
						MaxCurrentX = l_tcurx;
					}
				}
				// Removes the spacing added after the last child, so MaxCurrentY is the bottom of
				// the last box.
				MaxCurrentY = MaxCurrentY - l_yincr;
				parentNode.Y = MaxCurrentY/2;
			}
			catch (System.Exception excep) {
				throw;
			}

		}

		public void DrawNodes(System.Drawing.Graphics g,DataNode rootNode,DataNode parentNode) {
			int l_x = 0;
			int l_y = 0;

			try {
				parentNode.X = 5;
				parentNode.IsParent = true;



				//1. Draw the text of the parent node
				DrawText(g,parentNode);

				l_x = parentNode.X + parentNode.TextWidth + 8;
				// Starts the lines at the parent label's right end plus 8 pixels, vertically
				// centered on the parent's Y after the half-marker shift in DrawLineConnector.
				l_y = parentNode.Y - MarkerHeight/2;
                
                l_x = GetMarkerCenterX(l_x);
                l_y = GetMarkerCenterY(l_y);


				//2. Draw all the child nodes including connectors and text boxes
				for (int indx=0;indx < parentNode.Nodes.Count;indx++) { 
					DrawLineConnector(g,parentNode.Nodes[indx],l_x,l_y);

					DrawRoundedRectangle(g,parentNode.Nodes[indx]);
				}
			}
			catch (System.Exception excep) {
				throw;
			}
		}

	}
}
