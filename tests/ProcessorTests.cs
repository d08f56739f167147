using System;
using System.IO;
using System.Xml;
using SYVOTIX.SSIS.Processor.Process;
using Xunit;

namespace SSISDocumenter.Tests
{
    public class ProcessorTests
    {
        const string TRANSFORM = "SYVOTIX.SSIS.Processor.xslt.SSISTransform.xslt";
        // The header of a designer text shape: 90 hex digits, the one at index 85 counting 0.
        static readonly string Header = "0002000036130000a5030000030064000000050000800800000000000000000000000000000000000000000000";

        [Fact]
        public void TransformXmlWritesTheIndexPageFromText()
        {
            string folder = Packages.NewFolder();
            string xml = File.ReadAllText(Packages.Copy(folder, "Orders.dtsx"));

            TransformationManager.TransformXml(xml, TRANSFORM, folder);

            string page = File.ReadAllText(Path.Combine(folder, "index.html"));
            Assert.Contains("Package Orders", page);
            Assert.Contains("Order table", page);
            Assert.True(File.Exists(Path.Combine(folder, "Styles", "style.css")));

            // Another stylesheet name is not served by the one compiled before.
            TransformationManager.TransformXml(xml, "Missing.xslt", folder);
            Assert.Contains("ArgumentNullException", File.ReadAllText(Path.Combine(folder, "index.html")));
        }

        [Fact]
        public void AFailedTransformWritesTheExceptionIntoItsOutput()
        {
            string output = Path.Combine(Packages.NewFolder(), "broken.html");

            TransformationManager.Transform(new XmlTextReader(new StringReader("<DTS:Executable")), TRANSFORM, output);

            Assert.Contains("XmlException", File.ReadAllText(output));
        }

        [Fact]
        public void PreprocessUnescapesOnlyAngleBrackets()
        {
            Assert.Equal("<a>&amp;&quot;</a>", PackagePreprocessor.Preprocess("&lt;a&gt;&amp;&quot;&lt;/a&gt;"));
        }

        [Fact]
        public void PreprocessXmlTurnsEachLayoutIntoElements()
        {
            string folder = Packages.NewFolder();

            string processed = PackagePreprocessor.PreprocessXml(Packages.Copy(folder, "Orders.dtsx"));

            XmlDocument document = new XmlDocument();
            document.Load(processed);
            Assert.Equal(2, document.SelectNodes("//ddscontrol[@controlprogid='MSDDS.Text']").Count);
            Assert.DoesNotContain("&lt;", File.ReadAllText(processed));
        }

        [Fact]
        public void PreprocessXmlKeepsTheFileWhenTheRuntimeFails()
        {
            // A constraint that names no task: the runtime cannot load it.
            string file = Path.Combine(Packages.NewFolder(), "Odd.dtsx");
            File.WriteAllText(file, "<DTS:Executable xmlns:DTS=\"www.microsoft.com/SqlServer/Dts\"><DTS:PrecedenceConstraint/></DTS:Executable>");

            string processed = PackagePreprocessor.PreprocessXml(file, "Secret");

            Assert.NotEqual(file, processed);
            Assert.Contains("PrecedenceConstraint", File.ReadAllText(processed));
        }

        [Fact]
        public void ParseAnnotationReadsTheTextAfterTheHeader()
        {
            Annotation annotation = new Annotation();
            // "Hi", then a carriage return and line feed.
            Assert.Equal("Hi<br/>", annotation.ParseAnnotation(Header + "480069000d000a000000"));
            // The digit at index 85 adds two digits to the header for each unit it counts.
            string longer = Header.Substring(0, 85) + "2" + Header.Substring(86) + "ffff";
            Assert.Equal("Hi", annotation.ParseAnnotation(longer + "48006900"));
            // A zero high byte moves on two digits only, which realigns "0048006900" on "4800".
            Assert.Equal("Hi", annotation.ParseAnnotation(Header + "0048006900"));
            // At most 512 characters.
            Assert.Equal(512, annotation.ParseAnnotation(Header + string.Concat(System.Linq.Enumerable.Repeat("4100", 600))).Length);
            // Bad input gives an empty string.
            Assert.Equal("", annotation.ParseAnnotation(Header + "zz00"));
        }
    }
}
