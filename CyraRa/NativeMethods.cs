/*
 * Declares the Windows API calls of the project: bringing a window to the foreground, and finding
 * the process that started a process, read from ntdll's basic process information.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CyraRa
{
    internal static class NativeMethods
    {
        const int PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;

        [StructLayout(LayoutKind.Sequential)]
        struct PROCESS_BASIC_INFORMATION
        {
            public IntPtr ExitStatus;
            public IntPtr PebBaseAddress;
            public IntPtr AffinityMask;
            public IntPtr BasePriority;
            public IntPtr UniqueProcessId;
            public IntPtr InheritedFromUniqueProcessId;
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool AllowSetForegroundWindow(int dwProcessId);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool CloseHandle(IntPtr hObject);

        [DllImport("ntdll.dll")]
        static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass,
            ref PROCESS_BASIC_INFORMATION processInformation, int processInformationLength, out int returnLength);

        public static int GetParentProcessId()
        {
            return GetParentProcessId(Process.GetCurrentProcess().Id);
        }

        /// <summary>
        /// The id of the process that started processId, or 0 when it can't be found.
        /// </summary>
        public static int GetParentProcessId(int processId)
        {
            var handle = OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, processId);
            if (handle == IntPtr.Zero) return 0;

            try {
                var info = new PROCESS_BASIC_INFORMATION();
                int returnLength;
                // Class 0 is ProcessBasicInformation; a status other than 0 is a failure.
                if (NtQueryInformationProcess(handle, 0, ref info, Marshal.SizeOf(info), out returnLength) != 0) return 0;
                return info.InheritedFromUniqueProcessId.ToInt32();
            } finally {
                CloseHandle(handle);
            }
        }
    }
}
