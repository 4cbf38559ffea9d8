/*
 * Reads the tray's records: a stored icon path, and an item copied for writing back.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace CyraRa.Tests
{
    public class TrayRecordTests
    {
        [Fact]
        public void ExePathRotatesTheStoredLettersBack()
        {
            // exe_path holds the path as UTF-16 with its letters rotated, and the array is padded
            // with zero bytes to 528.
            var stored = Encoding.Unicode.GetBytes(@"P:\Cebtenz Svyrf\PlenEn\PlenEn-2.rkr");
            Array.Resize(ref stored, 528);

            var item = new IconStreamsItem { exe_path = stored };

            // ExePath must rotate the letters back and drop the zero padding to give exactly this
            // path.
            Assert.Equal(@"C:\Program Files\CyraRa\CyraRa-2.exe", item.ExePath);
        }

        [Fact]
        public void WritableCopyHoldsBothStringsInTaskMemory()
        {
            var item = new NOTIFYITEM {
                exe_name = @"C:\Apps\CyraRa.exe",
                tip = "3 new messages",
                icon = new IntPtr(11),
                hwnd = new IntPtr(22),
                preference = NOTIFYITEM_PREFERENCE.PREFERENCE_SHOW_ALWAYS,
                id = 7,
                guid = Guid.NewGuid()
            };

            // The writable copy turns both strings into pointers to task memory and copies the
            // other five fields.
            var writable = NOTIFYITEM_Writable.fromNotifyItem(item);
            try {
                Assert.Equal(item.exe_name, Marshal.PtrToStringAuto(writable.exe_name));
                Assert.Equal(item.tip, Marshal.PtrToStringAuto(writable.tip));
                Assert.Equal(item.icon, writable.icon);
                Assert.Equal(item.hwnd, writable.hwnd);
                Assert.Equal(item.preference, writable.preference);
                Assert.Equal(item.id, writable.id);
                Assert.Equal(item.guid, writable.guid);
            } finally {
                Marshal.FreeCoTaskMem(writable.exe_name);
                Marshal.FreeCoTaskMem(writable.tip);
            }
        }
    }
}
