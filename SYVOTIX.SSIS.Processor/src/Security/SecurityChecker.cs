/*
 * Decides whether this copy is licensed by reading a license file next to the executing assembly
 * and testing its text against fixed keys or against a machine-derived value. UniqueId builds a
 * machine identifier from network adapter MAC addresses, read through WMI and cached in a static
 * field. IsLicensed gets the key from GetLicense and caches its verdict in a tri-state field.
 * GetLicense returns an empty string when the file is absent or cannot be read.
 */
using System;
using System.Text;
using System.Reflection;
using System.Management;
using System.Diagnostics;
using System.IO;
using log4net;
using SYVOTIX.SSIS.Processor.Utils;

namespace SYVOTIX.SSIS.Processor.Security
{
    public class SecurityChecker
    {
        private const String LICENSE_FILE_NAME = "SSISDocumenter.lic";
        private static String uniqueID;


        /// <summary>
        /// Joins every non-null MACAddress in enumeration order, then strips colons; for example
        /// "00:1A:2B" and "3C:4D:5E" give "001A2B3C4D5E".
        /// </summary>
        public static String UniqueId()
        {
            if (uniqueID == null)
            {
                ManagementObjectSearcher moSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter");
                try 
                {
                    ManagementObjectCollection moCollection = moSearcher.Get();
                    try
                    {
                        // Set before enumeration, so a machine whose adapters report no address
                        // still caches a non-null empty string.
                        uniqueID = "";
                        foreach (ManagementObject mo in moCollection)
                        {
                            Object strMACAddress = mo["MACAddress"];
                            if (strMACAddress != null) uniqueID += strMACAddress.ToString();
                        }
                    }
                    finally
                    {
                        if (moCollection != null) ((IDisposable)moCollection).Dispose();
                    }
                }
                finally 
                {
                    if (moSearcher != null) ((IDisposable)moSearcher).Dispose();
                }
            }
            return uniqueID.Replace(":","");
        }
        /// <summary>
        /// -1 means not yet checked, 1 licensed and 0 unlicensed.
        /// </summary>
        private static int isLicensed = -1;
        public static bool IsLicensed()
        {
            if (isLicensed == -1)
            {
                var key = GetLicense();
                // A match here returns true without setting isLicensed, so the check runs again on
                // the next call.
                if (MasterLicense(key))
                {
                    return true;
                }

                var value = MachineInfo.Instance.Value();
                var generatedKey = Encryption.GenerateKey(value);
                // Licensed when the key verifies against this machine's value or against a second
                // fixed value.
                isLicensed = (Encryption.VerifyKey(key, value) || Encryption.VerifyKey(key, "ALTERNATE_LICENSE_KEY_PLACEHOLDER") ? 1 : 0); 
            }
            return isLicensed == 1;
        }

        static bool MasterLicense(String key)
        {
            return key.Equals("MASTER_LICENSE_KEY_PLACEHOLDER");
        }

        static String GetLicense()
        {
            String result = String.Empty; 
            byte[] buff = new byte[500];
            try
            {
                String thisPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // The file is looked up in the assembly's folder, not the working directory.
                String licensePath = string.Format("{0}\\{1}", thisPath, LICENSE_FILE_NAME);

                if (File.Exists(licensePath))
                {
                    FileStream inp = new FileStream(licensePath, FileMode.Open, FileAccess.Read);
                    Int32 actualSize = inp.Read(buff, 0, (int)inp.Length);
                    inp.Close();

                    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                    result = encoding.GetString(buff, 0, actualSize);
                }
            }
            catch (Exception)
            {
                // Any failure while locating or reading the file is caught here, and the empty
                // result is returned.
                Trace.WriteLine("\nSSIS Documenter is unlicensed. Run in demo mode.");
            }

            return result;
        }
    }
}
