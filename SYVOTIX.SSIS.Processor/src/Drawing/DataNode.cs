/*
 * Holds one node of a drawable tree: its position, measured text size, colors, line style, font
 * and icon name, plus its children and parent. The two public lookups walk a subtree depth-first,
 * visiting each node before its children. While they walk, they share two instance fields: a flag
 * that stops the walk once a node matches, and the matched node itself. Only those fields of the
 * instance doing the search are used, so that instance need not belong to the tree being searched.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SYVOTIX.SSIS.Processor.Drawing
{
	[Serializable]
	public class DataNode
	{
		/// <summary>
		/// Set on the first match so every recursive call still pending returns at once. It is
		/// cleared at the start of each public lookup and again in its finally block.
		/// </summary>
		private bool StopRecursion = false;
		/// <summary>
		/// Result slot written by the private walkers and read back by the public lookups.
		/// </summary>
		private DataNode ReturnNode = null;

		private string mRelativeIndex = "";
		private DataNodeCollection mNodes = null;

		private DataNode mParent = null;

		private Color mBackColor = Color.Black;
		private Color mBorderColor = Color.Black;
		private Color mTextColor = Color.Black;
		private Color mMarkerColor = Color.Black;
		private Color mLineColor = Color.Black;
		private int mLineThickness = 1;
		private DashStyle mLineDashStyle = DashStyle.Dot;
		private Font mTextFont = null;
		private bool mDrawText = false;

		private bool mIsParent;
		private string mUniqueID = "";
		private string mText = "";
		private string mIconFile = "";

		private int mX = 0;
		private int mY = 0;
		private int mTextWidth = 0;
		private int mTextHeight = 0;
		private int mConnectorAngle = 90;

		public DataNode() 
		{
			// Each node starts with a non-null child collection that is given a reference to this
			// node, so the walkers can read Nodes.Count without a null check.
			mNodes = new DataNodeCollection(this);
		}

		public string RelativeIndex
		{
			get
			{
				return mRelativeIndex;
			}
			set
			{
				mRelativeIndex = value;
			}
		}

		public DataNodeCollection Nodes
		{
			get
			{
				return mNodes;
			}
			set
			{
				mNodes = value;
			}
		}

		public DataNode Parent
		{
			get
			{
				return mParent;
			}
			set
			{
				mParent = value;
			}
		}

		public Color BackColor
		{
			get
			{
				return mBackColor;
			}
			set
			{
				mBackColor = value;
			}
		}

		public Color BorderColor
		{
			get
			{
				return mBorderColor;
			}
			set
			{
				mBorderColor = value;
			}
		}

		public Color TextColor
		{
			get
			{
				return mTextColor;
			}
			set
			{
				mTextColor = value;
			}
		}

		public Color MarkerColor
		{
			get
			{
				return mMarkerColor;
			}
			set
			{
				mMarkerColor = value;
			}
		}

		public Color LineColor
		{
			get
			{
				return mLineColor;
			}
			set
			{
				mLineColor = value;
			}
		}

		public int LineThickness
		{
			get
			{
				return mLineThickness;
			}
			set
			{
				mLineThickness = value;
			}
		}

		public DashStyle LineDashStyle
		{
			get
			{
				return mLineDashStyle;
			}
			set
			{
				mLineDashStyle = value;
			}
		}

		public Font TextFont
		{
			get
			{
				return mTextFont;
			}
			set
			{
				mTextFont = value;
			}
		}

		public bool DrawText
		{
			get
			{
				return mDrawText;
			}
			set
			{
				mDrawText = value;
			}
		}

		public bool IsParent
		{
			get
			{
				return mIsParent;
			}
			set
			{
				mIsParent = value;
			}
		}

		public string UniqueID
		{
			get
			{
				return mUniqueID;
			}
			set
			{
				mUniqueID = value;
			}
		}

		public string Text
		{
			get
			{
				return mText;
			}
			set
			{
				mText = value;
			}
		}

		public string IconFile
		{
			get
			{
				return mIconFile;
			}
			set
			{
				mIconFile = value;
			}
		}

		public string IconResource
		{
			get
			{
				// The setter stores the bare name and the getter adds the prefix, so setting
				// "a.png" reads back as "SYVOTIX.SSIS.Processor.xslt.images.a.png".
				return "SYVOTIX.SSIS.Processor.xslt.images." + mIconFile;
			}
			// This writes the same field as IconFile, so IconFile reads back the bare name and
			// IconResource reads back the prefixed one.
			set
			{
				mIconFile = value;
			}
		}

		public int X
		{
			get
			{
				return mX;
			}
			set
			{
				mX = value;
			}
		}

		public int Y
		{
			get
			{
				return mY;
			}
			set
			{
				mY = value;
			}
		}

		public int TextWidth
		{
			get
			{
				return mTextWidth;
			}
			set
			{
				mTextWidth = value;
			}
		}

		public int TextHeight
		{
			get
			{
				return mTextHeight;
			}
			set
			{
				mTextHeight = value;
			}
		}

		public int ConnectorAngle
		{
			get
			{
				return mConnectorAngle;
			}
			set
			{
				mConnectorAngle = value;
			}
		}

		/// <summary>
		/// Returns the first node in visiting order whose UniqueID equals the given value, or null
		/// when none does.
		/// </summary>
		public DataNode GetDataNodeByUniqueID(DataNode node, string uniqueID)
		{
			try
			{
				StopRecursion = false;
				ReturnNode = null;

				GetDataNodeByKey(node, uniqueID);

				if (ReturnNode != null)
				{
					return ReturnNode;
				}
			}
			finally
			{
				// Clearing the flag here, even if the walk throws, keeps a later lookup from
				// stopping before it visits any node.
				StopRecursion = false;
			}

			return null;
		}

		/// <summary>
		/// Returns the first node in visiting order whose text box contains the point, so a parent
		/// wins over any child whose box overlaps it.
		/// </summary>
		public DataNode GetDataNodeByPosition(DataNode node, int x, int y)
		{
			try
			{
				StopRecursion = false;
				ReturnNode = null;

				GetDataNodeByXAndY(node, x, y);

				if (ReturnNode != null)
				{
					return ReturnNode;
				}
			}
			finally
			{
				StopRecursion = false;
			}

			return null;
		}

		private void GetDataNodeByKey(DataNode node, string uniqueID)
		{
			if (StopRecursion)
			{
				return;
			}

			if (node.UniqueID == uniqueID)
			{
				ReturnNode = node;
				StopRecursion = true;
				return;
			}

			// Siblings after a match are still called, but each returns from the flag check
			// without visiting further.
			for (int i = 0; i < node.Nodes.Count; i++)
			{
				GetDataNodeByKey(node.Nodes[i], uniqueID);
			}
			
		}

		private void GetDataNodeByXAndY(DataNode node, int x, int y)
		{
			if (StopRecursion)
			{
				return;
			}

			// Both bounds are inclusive: a node at X=10 with TextWidth=40 accepts x from 10 to 50,
			// 41 values in all.
			int maxX = node.X + node.TextWidth;
			int maxY = node.Y + node.TextHeight;

			if( x >= node.X && x <= maxX )
			{
				if( y >= node.Y && y <= maxY )
				{
					ReturnNode = node;
					StopRecursion = true;
					return;
				}
			}

			for (int i = 0; i < node.Nodes.Count; i++)
			{
				GetDataNodeByXAndY(node.Nodes[i], x, y);
			}
		}
	}
}
