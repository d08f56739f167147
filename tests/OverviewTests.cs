/*
 * Checks the overview picture built from a package. CallTree.CreateOverview turns a loaded Package
 * into a tree of DataNode, the generators lay that tree out in pixels, and CallTree.SaveTree or
 * ImageManager writes it as a GIF. Packages are read through Application.LoadPackage, either from
 * copied sample files or from XML built in the test. Layout tests build nodes with LoadNode, call
 * InitializeXYCoordinates, and then check the X, Y and RelativeIndex each node was given. The last
 * test checks both lookups on a tree whose coordinates are set by hand.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.Dts.Runtime;
using SYVOTIX.SSIS.Processor.Drawing;
using SYVOTIX.SSIS.Processor.GUI;
using Xunit;

namespace SSISDocumenter.Tests
{
    /// <summary>
    /// The package overview picture and the drawing helpers under it.
    /// </summary>
    public class OverviewTests
    {
        static string[] Texts(DataNode node)
        {
            return node.Nodes.Cast<DataNode>().Select(n => n.Text).ToArray();
        }

        /// <summary>
        /// Builds a node through CallTree.LoadNode with level 1 and the none.gif icon, then appends
        /// the given children in order, so a tree can be written as nested calls.
        /// </summary>
        static DataNode Node(string text, params DataNode[] children)
        {
            DataNode node = new DataNode();
            CallTree.LoadNode(node, text, 1, "none.gif");
            foreach (DataNode child in children)
                node.Nodes.Add(child);
            return node;
        }

        [Fact]
        public void GenerateImageWritesTheOverviewBesideThePackage()
        {
            string package = Packages.Copy(Packages.NewFolder(), "Orders.dtsx");

            // The picture is written beside the package, under the package's name with .gif
            // appended.
            ImageManager.Instance.GenerateImage(package);

            using (Image image = Image.FromFile(package + ".gif"))
                Assert.Equal(ImageFormat.Gif, image.RawFormat);
        }

        [Fact]
        public void OverviewShowsConnectionsTasksByConstraintDataFlowsAndTheNotice()
        {
            Package package = new Application().LoadPackage(Packages.Copy(Packages.NewFolder(), "Orders.dtsx"), null);

            DataNode root = CallTree.CreateOverview(package);

            Assert.Equal("Orders", root.Text);
            // The root is named after the package. Its first three children are the fixed
            // sections, and the fourth carries the evaluation notice.
            Assert.Equal(new[] { "Connections", "Control Flow", "Data Flows" }, Texts(root).Take(3));
            Assert.StartsWith("Created With Evaluation Version", root.Nodes[3].Text);
            // A connection is shown as its name followed by its description in parentheses.
            Assert.Equal(new[] { "Warehouse(Order store)" }, Texts(root.Nodes[0]));
            // Tasks that a constraint leads to are drawn only under the task or container before them.
            DataNode loop = root.Nodes[1].Nodes.Cast<DataNode>().Single();
            Assert.Equal("Wait for files", loop.Text);
            // The For Loop container is drawn with its own icon.
            Assert.Equal("containerforloop.gif", loop.IconFile);
            DataNode first = loop.Nodes[0];
            Assert.Equal("Clear stage (Empties the stage)", first.Text);
            DataNode copy = first.Nodes[0];
            // Line colour follows the constraint's Value: Success (0) is green and Failure (1) is
            // red. As the next test shows, Completion (2) is blue.
            Assert.Equal(Color.Green, copy.LineColor);
            Assert.Equal("Notify", copy.Nodes[0].Text);
            Assert.Equal(Color.Red, copy.Nodes[0].LineColor);
            // A data flow lists the components that have no input, each over those its paths lead to.
            Assert.Equal(new[] { "Order source (OLE DB Source)" }, Texts(root.Nodes[2].Nodes[0]));
            Assert.Equal(new[] { "Order table (OLE DB Destination)" }, Texts(root.Nodes[2].Nodes[0].Nodes[0]));
        }

        [Fact]
        public void ChainsOfTasksAreCutAtDepthFifteen()
        {
            // Builds a package of tasks T1 to T20, each with a DTSID equal to its number. They are
            // joined into one chain by 19 Completion constraints, T1 to T2 through T19 to T20.
            StringBuilder xml = new StringBuilder("<DTS:Executable xmlns:DTS=\"www.microsoft.com/SqlServer/Dts\">");
            for (int i = 1; i <= 20; i++)
                xml.AppendFormat("<DTS:Executable><DTS:Property DTS:Name=\"ObjectName\">T{0}</DTS:Property><DTS:Property DTS:Name=\"DTSID\">{0}</DTS:Property></DTS:Executable>", i);
            for (int i = 1; i < 20; i++)
                xml.AppendFormat("<DTS:PrecedenceConstraint><DTS:Property DTS:Name=\"Value\">2</DTS:Property><DTS:Executable IDREF=\"{0}\" DTS:IsFrom=\"-1\"/><DTS:Executable IDREF=\"{1}\" DTS:IsFrom=\"0\"/></DTS:PrecedenceConstraint>", i, i + 1);
            string file = Path.Combine(Packages.NewFolder(), "Chain.dtsx");
            File.WriteAllText(file, xml.Append("</DTS:Executable>").ToString());

            // Nodes[1] is the Control Flow section. T1 hangs under it, and each later task hangs
            // under the one before.
            DataNode node = CallTree.CreateOverview(new Application().LoadPackage(file, null)).Nodes[1];

            int depth = 0;
            // Counts steps down the first-child chain. T1 is one step below Control Flow, so 14
            // steps end at T14. Counting the package root above, that is fifteen levels, and T15
            // to T20 are dropped.
            for (; node.Nodes.Count > 0; node = node.Nodes[0])
                depth++;
            Assert.Equal(14, depth);
            Assert.Equal("T14", node.Text);
            // T14 still shows the Completion colour of the constraint that led to it.
            Assert.Equal(Color.Blue, node.LineColor);
        }

        [Fact]
        public void SaveTreeWritesAGifAtLeast800PixelsWide()
        {
            string file = Path.Combine(Packages.NewFolder(), "tree.gif");

            CallTree.SaveTree(file, Node("One"));

            using (Image image = Image.FromFile(file))
            {
                Assert.Equal(ImageFormat.Gif, image.RawFormat);
                // A single short label still gives an 800-pixel-wide image, so 800 is the minimum
                // width.
                Assert.Equal(800, image.Width);
            }
        }

        [Fact]
        public void TreeGeneratorGivesEachNodeARowAndARelativeIndex()
        {
            DataNode grandChild = Node("c"), second = Node("d");
            // A wide label before narrower ones still sets the picture's width.
            DataNode wide = Node(new string('b', 200), grandChild);
            DataNode root = Node("a", wide, second);

            // Lays the tree out, then checks that the image is wider than the long label's right
            // edge.
            using (TreeGenerator generator = new TreeGenerator(8, 8, 24, 24))
            {
                generator.InitializeXYCoordinates(root);
                Assert.True(generator.GetImageWidth() > wide.X + wide.TextWidth);
            }

            // RelativeIndex is the dotted path of child positions counted from 1. For example,
            // wide is root's first child, 1.1, and its child is 1.1.1.
            Assert.Equal(new[] { "1", "1.1", "1.1.1", "1.2" }, new[] { root, root.Nodes[0], grandChild, second }.Select(n => n.RelativeIndex));
            // Each node takes its own row, 24 pixels below the previous one in depth-first order,
            // so second comes after grandChild at 72. X grows 24 per level, which puts second back
            // at 24, level with wide.
            Assert.Equal(new[] { 24, 48, 72 }, new[] { root.Nodes[0], grandChild, second }.Select(n => n.Y));
            Assert.Equal(new[] { 24, 48, 24 }, new[] { root.Nodes[0], grandChild, second }.Select(n => n.X));
        }

        [Fact]
        public void HorizontalBranchesStackChildrenBesideTheirParent()
        {
            DataNode first = Node("first"), second = Node("second");
            DataNode parent = Node("parent", first, second);
            using (Bitmap bitmap = new Bitmap(400, 200))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (HorizontalBranchGenerator generator = new HorizontalBranchGenerator(10, 10, 24, 24))
            {
                graphics.Clear(Color.White);
                // Here the children go to the right of the parent, 50 pixels over and stacked 25
                // pixels apart. The parent is placed at half the bottom edge of the last child.
                // For example, with TextHeight 20, second.Y is 25 + 20 + 25 = 70 and parent.Y is
                // (70 + 20) / 2 = 45.
                generator.InitializeXYCoordinates(parent);

                Assert.Equal(first.X, second.X);
                Assert.Equal(parent.X + 50, first.X);
                Assert.Equal(25, first.Y);
                Assert.Equal(first.Y + first.TextHeight + 25, second.Y);
                Assert.Equal((second.Y + second.TextHeight) / 2, parent.Y);

                // Draws onto a white bitmap, so any non-white pixel at that spot shows the box was
                // drawn.
                generator.DrawNodes(graphics, parent, parent);
                // The left edge of the second child's box.
                Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(second.X, second.Y + 5 + second.TextHeight / 2).ToArgb());
            }
        }

        [Fact]
        public void LookupsReturnTheFirstMatchDepthFirst()
        {
            DataNode inner = Node("inner"), later = Node("later");
            DataNode root = Node("root", Node("child", inner), later);
            // inner, under child, and later share an ID. The search goes depth first, so inner is
            // found before later.
            inner.UniqueID = later.UniqueID = "same";
            root.X = root.Y = 0;
            root.TextWidth = root.TextHeight = 10;
            inner.X = inner.Y = 5;
            inner.TextWidth = inner.TextHeight = 10;

            Assert.Same(inner, root.GetDataNodeByUniqueID(root, "same"));
            Assert.Null(root.GetDataNodeByUniqueID(root, "missing"));
            // (8, 8) lies both in root's box, 0 to 10, and in inner's, 5 to 15, and root is
            // checked first. (15, 15) sits on inner's far corner, so the far edges count as
            // inside.
            Assert.Same(root, root.GetDataNodeByPosition(root, 8, 8));
            Assert.Same(inner, root.GetDataNodeByPosition(root, 15, 15));
            Assert.Null(root.GetDataNodeByPosition(root, 50, 50));
        }
    }
}
