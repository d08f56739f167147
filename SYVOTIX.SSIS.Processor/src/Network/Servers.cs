using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SYVOTIX.SSIS.Processor.Network
{
	/// <summary>
	/// The server types that the network browser tells apart (the SV_TYPE flags of NetServerEnum).
	/// </summary>
	[Flags]
	public enum ServerType : uint
	{
		Workstation = 0x00000001,
		Server = 0x00000002,
		SqlServer = 0x00000004,
		All = 0xFFFFFFFF
	}

	/// <summary>
	/// Lists the names of the servers of a type in a domain, as the network browser knows them. An
	/// empty domain is the machine's own.
	/// </summary>
	public class Servers : IEnumerable
	{
		private ServerType type = ServerType.All;
		private string domainName = null;

		public ServerType Type
		{
			get { return type; }
			set { type = value; }
		}

		public string DomainName
		{
			get { return domainName; }
			set { domainName = value; }
		}

		/// <summary>
		/// Asks the browser each time it is called; a failed call lists no server.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			ArrayList names = new ArrayList();
			IntPtr buffer = IntPtr.Zero;
			int entriesRead;
			int totalEntries;
			try
			{
				int status = NetServerEnum(null, 100, out buffer, MAX_PREFERRED_LENGTH, out entriesRead,
					out totalEntries, (uint)type, string.IsNullOrEmpty(domainName) ? null : domainName, IntPtr.Zero);
				if (status == NERR_Success)
				{
					int size = Marshal.SizeOf(typeof(SERVER_INFO_100));
					for (int i = 0; i < entriesRead; i++)
					{
						SERVER_INFO_100 info = (SERVER_INFO_100)Marshal.PtrToStructure(
							new IntPtr(buffer.ToInt64() + i * size), typeof(SERVER_INFO_100));
						names.Add(info.sv100_name);
					}
				}
			}
			finally
			{
				if (buffer != IntPtr.Zero)
					NetApiBufferFree(buffer);
			}
			return names.GetEnumerator();
		}

		#region Externals
		private const int NERR_Success = 0;
		private const int MAX_PREFERRED_LENGTH = -1;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct SERVER_INFO_100
		{
			public int sv100_platform_id;
			public string sv100_name;
		}

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetServerEnum(string serverName, int level, out IntPtr bufPtr, int prefMaxLen,
			out int entriesRead, out int totalEntries, uint serverType, string domain, IntPtr resumeHandle);

		[DllImport("netapi32.dll")]
		private static extern int NetApiBufferFree(IntPtr buffer);
		#endregion Externals
	}
}
