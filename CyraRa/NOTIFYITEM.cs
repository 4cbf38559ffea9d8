/*
 * Declares fixed layouts for tray-icon records so they can be sized with Marshal.SizeOf and handed
 * to native code. NOTIFYITEM_Writable copies a NOTIFYITEM and turns its two strings into COM task
 * memory pointers. IconStreamsItem holds a fixed-size record whose path bytes have their letters
 * rotated, and ExePath rotates them back into a readable string.
 * NOTIFYITEM is a tray item as the tray reports it, and NOTIFYITEM_PREFERENCE its show preference.
 */
using System;
using System.Runtime.InteropServices;

namespace CyraRa
{
    #region COM interface publicization
    public enum NOTIFYITEM_PREFERENCE
    {
        PREFERENCE_SHOW_WHEN_ACTIVE = 0,
        PREFERENCE_SHOW_NEVER = 1,
        PREFERENCE_SHOW_ALWAYS = 2
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NOTIFYITEM
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string exe_name;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string tip;
        public IntPtr icon;
        public IntPtr hwnd;
        public NOTIFYITEM_PREFERENCE preference;
        public uint id;
        public Guid guid;
    }

    // Must be public for Marshal.SizeOf()
    public struct NOTIFYITEM_Writable
    {
        public IntPtr exe_name;
        public IntPtr tip;
        public IntPtr icon;
        public IntPtr hwnd;
        public NOTIFYITEM_PREFERENCE preference;
        public uint id;
        public Guid guid;

        public static NOTIFYITEM_Writable fromNotifyItem(NOTIFYITEM item)
        {
            var ret = new NOTIFYITEM_Writable();
            // Each string is copied into newly allocated COM task memory, and these pointers stay
            // valid until they are released with Marshal.FreeCoTaskMem.
            ret.exe_name = Marshal.StringToCoTaskMemAuto(item.exe_name);
            ret.tip = Marshal.StringToCoTaskMemAuto(item.tip);
            ret.icon = item.icon;
            ret.hwnd = item.hwnd;
            ret.preference = item.preference;
            ret.id = item.id;
            ret.guid = item.guid;
            return ret;
        }
    }
    // Must be public for Marshal.SizeOf()
    public struct IconStreamsItem
    {
        /// <summary>
        /// The two array sizes fix the marshalled layout at 528 plus 1112 bytes, so changing either
        /// one shifts every later field.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 528)]
        public byte[] exe_path;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1112)]
        public byte[] dontcare;

        public unsafe string ExePath
        {
            get
            {
                // Each ASCII letter byte is rotated 13 places within its own case, and every other
                // byte is copied unchanged. For example, 'A' (65) becomes 'N' (78), and 'n'
                // becomes 'a'.
                var temp = new byte[this.exe_path.Length];

                for (int i = 0; i < this.exe_path.Length; i++)
                {
                    var c = this.exe_path[i];
                    if ((c > 'A' - 1 && c < 'Z' + 1))
                    {
                        temp[i] = (byte)((((c - 'A' + 13) % 26) + 'A'));
                    }
                    else if (c > 'a' - 1 && c < 'z' + 1)
                    {
                        temp[i] = (byte)((((c - 'a' + 13) % 26) + 'a'));
                    }
                    else
                    {
                        // Zero bytes pass through unchanged, so the UTF-16 high bytes and the
                        // terminator survive the rotation.
                        temp[i] = c;
                    }

                }

                fixed (void* ptr = temp)
                {
                    // Reads UTF-16 text up to the first null character, while the buffer is pinned
                    // only for the duration of this call.
                    return Marshal.PtrToStringUni(new IntPtr(ptr));
                }
            }
        }
    }
    #endregion // COM interface publicization
}
