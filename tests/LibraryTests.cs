/*
 * Exercises the library helpers one at a time: licence keys bound to a machine, the combo box that
 * lists servers, and WebManager's image download and browser launch. The web tests use a local
 * HttpListener on a fixed port and a browser program found through PATH. They therefore need that
 * port free, and they wait on real I/O.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using SYVOTIX.SSIS.Processor.Network;
using SYVOTIX.SSIS.Processor.Security;
using SYVOTIX.SSIS.Processor.Utils;
using Xunit;

namespace SSISDocumenter.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void KeysForOtherMachinesAndMalformedKeysAreRefused()
        {
            // A key made for another machine's identity string. VerifyKey against this machine's
            // value must fail, as must text that is not a key at all.
            string key = Encryption.GenerateKey("HOST/00163E2A7B01");

            Assert.False(Encryption.VerifyKey(key, MachineInfo.Instance.Value()));
            Assert.False(Encryption.VerifyKey("no key at all", MachineInfo.Instance.Value()));
            // No valid key is present where the tests run, so the product reports itself
            // unlicensed.
            Assert.False(SecurityChecker.IsLicensed());
        }

        [Fact]
        public void ServerComboBoxListsTheServersOfADomain()
        {
            using (ServerComboBox servers = new ServerComboBox())
            {
                // With AutoRefresh on, each change of ServerType or DomainName refills Items.
                // Workstations and servers of the current domain give just this machine.
                servers.AutoRefresh = true;
                servers.ServerType = ServerType.Workstation | ServerType.Server;
                Assert.Equal(new object[] { Environment.MachineName }, servers.Items.Cast<object>());

                servers.ServerType = ServerType.SqlServer;
                // No SQL Server is found, and a domain other than this machine's lists nothing
                // even for ServerType.All.
                Assert.Empty(servers.Items);

                servers.ServerType = ServerType.All;
                servers.DomainName = "ANOTHER-DOMAIN";
                Assert.Empty(servers.Items);
            }
        }

        [Fact]
        public void LoadImageFromUrlReturnsTheBytesServed()
        {
            // Arbitrary bytes; the download must return them unchanged.
            byte[] image = { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 1, 2, 3 };
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:48213/");
                listener.Start();
                // Serves exactly one request on a pool thread, so only the first download is
                // answered.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    HttpListenerContext context = listener.GetContext();
                    context.Response.ContentLength64 = image.Length;
                    context.Response.OutputStream.Write(image, 0, image.Length);
                    context.Response.Close();
                });

                MemoryStream loaded = WebManager.LoadImageFromUrl("http://127.0.0.1:48213/logo.gif");

                Assert.Equal(image, loaded.ToArray());
            }
            // Once the listener is disposed nothing listens on the port, and LoadImageFromUrl
            // returns null rather than throwing.
            Assert.Null(WebManager.LoadImageFromUrl("http://127.0.0.1:48213/logo.gif"));
        }

        [Fact]
        public void OpenUrlHandsTheUrlToTheBrowser()
        {
            // The stand-in browser (stubs/IExplore.exe) records the URL in the current folder.
            Environment.SetEnvironmentVariable("PATH", Packages.Here + ":" + Environment.GetEnvironmentVariable("PATH"));
            // Removes any log from an earlier run so the wait below sees only this one.
            File.Delete("IExplore.log");

            WebManager.OpenUrl("http://127.0.0.1/help.html");

            // Polls up to 50 times at 100 ms, about 5 s, until the log exists and holds a full
            // line, since the browser runs on its own and may write late.
            for (int i = 0; i < 50 && !(File.Exists("IExplore.log") && File.ReadAllText("IExplore.log").Contains("\n")); i++)
                Thread.Sleep(100);
            Assert.Equal("http://127.0.0.1/help.html", File.ReadAllText("IExplore.log").Trim());
        }
    }
}
