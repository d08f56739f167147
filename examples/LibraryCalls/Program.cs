// The processor library's calls that neither SSISDoc nor the add-in makes:
//   mono LibraryCalls.exe <package.dtsx> <url>
using System;
using System.IO;
using System.Windows.Forms;
using SYVOTIX.SSIS.Processor.GUI;
using SYVOTIX.SSIS.Processor.Network;

namespace LibraryCalls
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // The package's overview picture, written beside it.
            ImageManager.Instance.GenerateImage(args[0]);
            Console.WriteLine("Overview: {0}.gif", args[0]);

            // The workstations and servers of this machine's domain.
            Form form = new Form();
            ServerComboBox servers = new ServerComboBox();
            servers.AutoRefresh = true;
            servers.DomainName = "";
            servers.ServerType = ServerType.Workstation | ServerType.Server;
            form.Controls.Add(servers);
            form.Shown += delegate
            {
                foreach (string server in servers.Items)
                    Console.WriteLine("Server: {0}", server);
                form.Close();
            };
            Application.Run(form);

            // An image downloaded, then the page opened in the browser.
            MemoryStream image = WebManager.LoadImageFromUrl(args[1]);
            Console.WriteLine("Downloaded: {0}", image == null ? "nothing" : image.Length + " bytes");
            WebManager.OpenUrl(args[1]);
        }
    }
}
