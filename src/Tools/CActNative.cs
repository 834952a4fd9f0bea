using System.Runtime.InteropServices;

namespace IBuilder
{
    static class CActNative
    {
        /// <summary>
        /// The header of a recorded script file (the script recorder's layout): signature, version,
        /// step count and the installer it was recorded on. The steps follow it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct INSTALLSCRIPT
        {
            public uint Signature;
            public uint Version;
            public uint StepCount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string Installer;
        }
    }
}
