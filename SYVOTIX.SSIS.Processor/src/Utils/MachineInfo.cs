using System;
using System.Net.NetworkInformation;
using System.Text;

namespace SYVOTIX.SSIS.Processor.Utils
{
    /// <summary>
    /// This machine's identity, which a licence key is made for.
    /// </summary>
    public class MachineInfo
    {
        public static MachineInfo Instance = new MachineInfo();

        /// <summary>
        /// The machine name, a slash, then the MAC address of each network adapter. The slash
        /// keeps the value from ever being empty, since an empty value would verify against an
        /// empty key.
        /// </summary>
        public string Value()
        {
            StringBuilder value = new StringBuilder(Environment.MachineName + "/");
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                value.Append(adapter.GetPhysicalAddress().ToString());
            return value.ToString();
        }
    }
}
