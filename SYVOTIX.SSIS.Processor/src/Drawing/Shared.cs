/*
 * Supplies the drawing primitives and layout state that the tree and horizontal branch generators
 * inherit. Their layout passes call SetTextSize and grow MaxCurrentX and MaxCurrentY, which their
 * GetImageWidth and GetImageHeight then turn into an image size, so layout must run before sizing
 * and drawing. Drawing methods place shapes from node X and Y, offset through GetMarkerCenterX and
 * GetMarkerCenterY, and create and dispose their own pens and brushes.
 */
using System;
using System.IO;//For files
using System.Drawing;//For Bitmaps ,Images and Dlls for Custom Cursors
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;//For Loading the Cursor from Assembly
using System.Drawing.Imaging;

using SYVOTIX.SSIS.Processor.Resource;


namespace SYVOTIX.SSIS.Processor.Drawing
{
	/// <summary>
	/// Summary description for Shared.
	/// </summary>
	public class Shared {
		public Shared() {
		}

		//Load Cursor is important for Windows API ,This is a standard use for all API for Image,Cursor and Icon 
		[DllImport("user32.dll")]
		private static extern IntPtr LoadImage(int Hinstance, string name, int type, int width, int height, int load);
		/// <summary>
		/// Win32 image type codes for the type argument of the LoadImage import above.
		/// </summary>
		public const int IMAGE_BITMAP = 0;
		public const int IMAGE_ICON = 1;
		public const int IMAGE_CURSOR = 2;
		protected int MarkerHeight = 10; 
		protected int MarkerWidth = 10;
		protected int ConnectorWidth = 24;
		protected int ConnectorHeight = 24;
		/// <summary>
		/// Running right and bottom extents written by the derived layout passes; TreeGenerator's
		/// pass resets them to zero at the root.
		/// </summary>
		protected int MaxCurrentX = 0;
		protected int MaxCurrentY = 0;
		/// <summary>
		/// Measuring surface for SetTextSize, created from a 5x5 bitmap by the derived
		/// constructors; the parameterless Shared constructor leaves both null, so they must be set
		/// first.
		/// </summary>
		protected System.Drawing.Bitmap dummy;
		protected System.Drawing.Graphics graphicFunctions;
		protected bool Disposed = false;

		/// <summary>
		/// Adds half the marker size, truncated: MarkerWidth 10 with position 20 gives 25; an odd
		/// width 11 adds 5, not 5.5.
		/// </summary>
		public int GetMarkerCenterX(int position) {
			return position + (int)(MarkerWidth * 0.5);
		}

		public int GetMarkerCenterY(int position) {
			return position + (int)(MarkerHeight * 0.5);
		}	

		/// <summary>
		/// Draws one straight segment from the supplied parent point, moved down by half the marker
		/// height, to the child's marker centre; nodes without a Parent get no line.
		/// </summary>
		public void DrawLineConnector(Graphics g,DataNode node,int parentPositionX,int parentPositionY)
		{
			float l_parentx=parentPositionX;
			float l_parenty=parentPositionY;
			float l_x=0;
			float l_y=0;

			try
			{
				if (node.Parent == null) {
					return;
				}
				l_x = GetMarkerCenterX(node.X);
				l_y = GetMarkerCenterY(node.Y);

				l_parenty = l_parenty + (float)( MarkerHeight * 0.5);
					

				System.Drawing.PointF l_parentnode = new System.Drawing.PointF(l_parentx,l_parenty);
				System.Drawing.PointF l_childnode = new System.Drawing.PointF(l_x,l_y);

				PointF[] lines = new PointF[]{l_parentnode,l_childnode};

				System.Drawing.Pen l_linecolor = new Pen(node.LineColor,node.LineThickness);

				l_linecolor.DashStyle = node.LineDashStyle;

				g.DrawLines(l_linecolor,lines);
				l_linecolor.Dispose();

				lines = null;
			}
			catch (System.Exception excep)
			{
				throw;
			}
		}

		/// <summary>
		/// Draws an elbow from half a marker below the parent's marker centre down to the node's
		/// row, then across to the node's marker centre, plus an arrowhead. With 10x10 markers,
		/// parent at (0,0) and node at (24,24), the points are (5,10), (5,29) and (29,29).
		/// </summary>
		public void DrawAngleConnector(System.Drawing.Graphics g,DataNode node) {
			//
			//
			//|----|> , |---V
			//|

			float l_parentx = 0;
			float l_parenty = 0;
			float l_x = 0;
			float l_y = 0;
			float l_curnodex = 0;
			float l_curnodey = 0;

			try
			{
				if (node.Parent == null) {
					return;
				}
				l_parentx = GetMarkerCenterX(node.Parent.X);
				l_parenty = GetMarkerCenterY(node.Parent.Y);
				l_x = GetMarkerCenterX(node.Parent.X);
				l_y = GetMarkerCenterY(node.Y);
				l_curnodex = GetMarkerCenterX(node.X);
				l_curnodey = GetMarkerCenterY(node.Y);

				l_parenty = l_parenty + (float)(MarkerHeight * 0.5);

				System.Drawing.PointF l_parentnode = new System.Drawing.PointF(l_parentx,l_parenty);
				System.Drawing.PointF l_node1 = new System.Drawing.PointF(l_x,l_y);
				System.Drawing.PointF l_node2 = new System.Drawing.PointF(l_curnodex,l_curnodey);

				PointF[] lines = new PointF[]{l_parentnode,l_node1,l_node2};

				Pen l_linecolor = new Pen(node.LineColor,node.LineThickness);
				l_linecolor.DashStyle = node.LineDashStyle;
				g.DrawLines(l_linecolor,lines);

				// The arrowhead converges on the node's marker centre from 5 px left, above and
				// below: for the node at (24,24) it runs (24,24), (29,29), (24,34), always solid
				// and 1 px.
				l_parentx = GetMarkerCenterX(node.X-5);
				l_parenty = GetMarkerCenterY(node.Y-5);
				l_x = GetMarkerCenterX(node.X);
				l_y = GetMarkerCenterY(node.Y);
				l_curnodex = GetMarkerCenterX(node.X-5);
				l_curnodey = GetMarkerCenterY(node.Y+5);

				l_parentnode = new System.Drawing.PointF(l_parentx,l_parenty);
				l_node1 = new System.Drawing.PointF(l_x,l_y);
				l_node2 = new System.Drawing.PointF(l_curnodex,l_curnodey);


				lines = new PointF[]{l_parentnode,l_node1,l_node2};

				Pen l_arrowcolor = new Pen(node.LineColor,1);
				l_arrowcolor.DashStyle = DashStyle.Solid;
				g.DrawLines(l_arrowcolor,lines);

				l_linecolor.Dispose();
				l_arrowcolor.Dispose();
				lines = null;

		
			}
			catch (System.Exception excep)
			{
				throw;
			}
		}

		public void DrawMarkerOld(System.Drawing.Graphics g,DataNode node)
		{
			try
			{
				Rectangle l_rect = new Rectangle(node.X,node.Y,MarkerWidth,MarkerHeight);

				SolidBrush l_brush = new SolidBrush(node.MarkerColor);

				g.FillEllipse(l_brush,l_rect);

				l_brush.Dispose();
			}
			catch (System.Exception excep)
			{
				throw;
			}
		}

		/// <summary>
		/// Places the label right of the marker, vertically centred on the marker's centre row:
		/// with MarkerWidth 10 and node.X 0, x is GetMarkerCenterX(14) = 19 plus 10, giving 29, and
		/// y is node.Y plus 5.
		/// </summary>
		public void DrawText(System.Drawing.Graphics g,DataNode node) {
			float posx = 0;
			float posy = 0;

			//Check for to Draw Text or not
			if (!node.DrawText) {
				return ;
			}

            //check the text size and return if its small 
			if (node.Text.Trim().Length < 1) {
				return ;
			}

            SolidBrush l_brush = new SolidBrush(node.TextColor);

			StringFormat l_format = new StringFormat();
			l_format.Alignment = StringAlignment.Near;
			l_format.Trimming = StringTrimming.EllipsisCharacter;
			l_format.LineAlignment = StringAlignment.Center;

            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

            posx = GetMarkerCenterX(node.X + 14);
			posy = GetMarkerCenterY(node.Y);
			posx = posx + MarkerWidth;

			g.DrawString(node.Text,node.TextFont,l_brush,posx,posy,l_format);

			l_brush.Dispose();
			l_format.Dispose();
		}

		/// <summary>
		/// Draws the IconResource image scaled to 16x16, 7 px right of and above the node position;
		/// any exception while loading or drawing is ignored, leaving the node without an icon.
		/// </summary>
		public void DrawMarker(System.Drawing.Graphics g,DataNode node) {
            System.Drawing.Bitmap bmp = null;
			int l_x = node.X + 7;
			int l_y = node.Y - 7;
			try {

                    bmp = (System.Drawing.Bitmap)ResourceProvider.GetImage(node.IconResource);
                    // The resized copy is released once drawn, and the bitmap from the resource
                    // provider in the finally block.
                    System.Drawing.Bitmap l_bmp = new System.Drawing.Bitmap(bmp, new System.Drawing.Size(16, 16));
                    g.DrawImage(l_bmp, l_x, l_y);
                    l_bmp.Dispose();

			}catch (System.Exception excep) {
                    

			}
            finally
            { 
                if (bmp != null)
                {
                    bmp.Dispose();
                    bmp = null;
                }
            
            }		
		}

		/// <summary>
		/// Fills TextWidth by TextHeight with BackColor, then draws a white rounded shape with a
		/// BorderColor outline and centres the text in l_trect1. At (0,0) with 100x20 text,
		/// l_trect1 is (0,5,110,20) and the corner arcs reach x 110 and y 30.
		/// </summary>
		public void DrawRoundedRectangle(System.Drawing.Graphics g,DataNode node) {
			Size l_size = new Size(10,10);
			int l_x =  node.X;
			int l_y =  node.Y;
			int l_w = node.TextWidth;
			int l_h = node.TextHeight;
			int l_r = l_x + l_w;
			int l_b = l_y + l_h;
			float l_angle = 90;

			//Define top, mid and bottom rectangles
			Rectangle l_trect = new Rectangle(l_x,l_y,l_w,l_h);

			SolidBrush l_br = new SolidBrush(node.BackColor);

			g.FillRectangle(l_br,l_trect);

			l_br.Dispose();



			//Define Positions to fill with gaps and add the rounded rectangle
			Rectangle l_lr_Arc = new Rectangle(l_x,l_y,l_size.Width,l_size.Height);
			Rectangle l_rr_Arc = new Rectangle(l_r,l_y,l_size.Width,l_size.Height);
			Rectangle l_lb_Arc = new Rectangle(l_x,l_b,l_size.Width,l_size.Height);
			Rectangle l_rb_Arc = new Rectangle(l_r,l_b,l_size.Width,l_size.Height);
			Rectangle l_trect1 =  new Rectangle(l_x,l_y + (l_size.Height/2),l_w + (l_size.Width),l_h);


			//Create a Path of the curve and draw it
			GraphicsPath l_path = new GraphicsPath(); 
			l_path.AddArc(l_lr_Arc,180,l_angle);
			l_path.AddArc(l_rr_Arc,270,l_angle);
			l_path.AddRectangle(l_trect1);
			l_path.AddArc(l_lb_Arc,90,l_angle);
			l_path.AddArc(l_rb_Arc,360,l_angle);			                      			


			Color l_brushcolor;
			SolidBrush l_brush;

			l_brushcolor = Color.White;
			l_brush = new SolidBrush(l_brushcolor);

			l_path.CloseAllFigures();
			g.FillPath(l_brush,l_path);

			l_brush.Dispose();

			Pen l_gradpen = new Pen(node.BorderColor,1);
			Pen l_fillpen = new Pen(l_brushcolor,1);

			g.DrawPath(l_gradpen,l_path);
			l_path.Dispose();

			// Overdraws l_trect1's top and bottom edges in white, 1 px short of each end, hiding
			// the straight strokes DrawPath drew for the inner rectangle.
			g.DrawLine(l_fillpen,l_trect1.Left + 1,l_trect1.Top,(l_trect1.Width + l_x)-1,l_trect1.Top);
			g.DrawLine(l_fillpen,l_trect1.Left + 1,l_trect1.Bottom,(l_trect1.Width + l_x)-1,l_trect1.Bottom);


			l_fillpen.Dispose();
			l_gradpen.Dispose();

			SolidBrush l_textbrush = new SolidBrush(node.TextColor);

			StringFormat l_format = new StringFormat();
			l_format.Alignment = StringAlignment.Center;
			l_format.Trimming = StringTrimming.EllipsisCharacter;
			l_format.LineAlignment = StringAlignment.Center;

			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			g.DrawString(node.Text,node.TextFont,l_textbrush,l_trect1,l_format);

			l_textbrush.Dispose();
			l_format.Dispose();
		}

		//Reset the X and Y Positions of the nodes
		public void ResetTreeXAndYPositions(DataNode node) {
			// Recursively returns every node in the subtree to (0,0) and clears IsParent;
			// recursion depth equals tree depth.
			node.X = 0;
			node.Y = 0;		
			node.IsParent = false;
			for (int indx = 0; indx < node.Nodes.Count;indx ++) {
				ResetTreeXAndYPositions(node.Nodes[indx]);
			}
		}

        //Set the text sizes
        public void SetTextSize(DataNode node) {
            // Zeroing first makes nodes that draw no text report 0x0. Measurements are truncated
            // and the width gets 20 px padding: 83.6 by 15.2 gives TextWidth 103 and TextHeight
            // 15.
            node.TextWidth = 0;
            node.TextHeight = 0;

			//Check to Draw Text or not...draw it if yes
			if (node.DrawText) {
				if (node.Text.Trim().Length > 0) {
					SizeF l_sizef;
					l_sizef = graphicFunctions.MeasureString(node.Text,node.TextFont);
					node.TextWidth = (int) l_sizef.Width + 20;
					node.TextHeight = (int)l_sizef.Height;
				}
			}



        }
	}
}
