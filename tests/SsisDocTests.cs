using System;
using System.IO;
using System.Reflection;
using SYVOTIX.SSISDoc.Params;
using Xunit;

namespace SSISDocumenter.Tests
{
    public class SsisDocTests
    {
        // SsisDoc started as from the command line; returns what it printed.
        static string Run(params string[] args)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                typeof(global::SYVOTIX.SSISDoc.SsisDoc).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Theory]
        [InlineData()]
        [InlineData("-h", "-i=Missing.dtsx")]
        public void UsageIsPrintedAndNothingProcessed(params string[] args)
        {
            string output = Run(args);
            Assert.Contains("SSIS Documenter Usage:", output);
            Assert.DoesNotContain("Processing", output);
        }

        [Fact]
        public void ArgumentsFollowTheParserRules()
        {
            Arguments arguments = new Arguments(new[] { "-a=b", "--C:d", "/e", "f", "-switch", "-a=again", "-q='My Pwd'", "lone" });
            Assert.Equal("b", arguments["a"]);
            Assert.Equal("d", arguments["c"]);
            Assert.Equal("f", arguments["e"]);
            Assert.Equal("true", arguments["switch"]);
            Assert.Equal("My Pwd", arguments["q"]);
            Assert.Null(arguments["lone"]);
            Assert.Equal(5, arguments.Count);
            Assert.Equal(0, new Arguments(new string[0]).Count);
            Assert.Equal(0, new Arguments().Count);
        }
    }
}
