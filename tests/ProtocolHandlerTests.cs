/*
 * Registers and removes a URL scheme of the test's own in the current user's registry.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace CyraRa.Tests
{
    public class ProtocolHandlerTests
    {
        [Fact]
        public void RegisterWritesTheSchemeAndUnregisterRemovesIt()
        {
            // A fresh GUID makes the scheme unique, so the test cannot touch a real registration
            // or leftovers from an earlier run.
            var scheme = "cyrara-test-" + Guid.NewGuid().ToString("N");
            var keyPath = @"Software\Classes\" + scheme;

            ProtocolHandler.Register(@"C:\Apps\CyraRa.exe", scheme);

            using (var key = Registry.CurrentUser.OpenSubKey(keyPath))
            using (var icon = Registry.CurrentUser.OpenSubKey(keyPath + @"\DefaultIcon"))
            using (var command = Registry.CurrentUser.OpenSubKey(keyPath + @"\shell\open\command")) {
                // An empty "URL Protocol" value is what marks the key as a URL scheme to Windows.
                Assert.Equal(string.Empty, key.GetValue("URL Protocol"));
                Assert.Equal(@"""C:\Apps\CyraRa.exe"",0", icon.GetValue(string.Empty));
                // The quoted path gets the URL as its quoted first argument.
                Assert.Equal(@"""C:\Apps\CyraRa.exe"" ""%1""", command.GetValue(string.Empty));
            }

            ProtocolHandler.Unregister(scheme);
            Assert.Null(Registry.CurrentUser.OpenSubKey(keyPath));
            // Unregistering a scheme that is already gone must throw an ArgumentException or a
            // subclass of it.
            Assert.ThrowsAny<ArgumentException>(() => ProtocolHandler.Unregister(scheme));
        }
    }
}
