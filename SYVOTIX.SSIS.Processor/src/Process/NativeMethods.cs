/*
 * Declares a P/Invoke binding to ole32's CLSIDFromProgID, which looks up the COM class ID
 * registered for a ProgID.
 */
namespace SYVOTIX.SSIS.Processor.Process
{
    using System.Runtime.InteropServices;

    static class NativeMethods
    {
        /// <summary>
        /// Returns an HRESULT as uint; zero means success, and clsid is only meaningful then.
        /// </summary>
        [DllImport("ole32")]
        internal static extern uint CLSIDFromProgID(
            [In][MarshalAs(UnmanagedType.LPWStr)] string lplpszProgID,
            [Out][MarshalAs(UnmanagedType.Struct)] out System.Guid clsid);
    }
}
