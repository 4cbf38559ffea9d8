/*
 * Writes and deletes per-user registry keys under Software\Classes that make Windows hand links of
 * a custom URL scheme to the given executable. Register must run before such links can open the
 * app. Unregister removes the whole scheme key, including the icon and command subkeys.
 */
using Microsoft.Win32;

namespace CyraRa
{
    public static class ProtocolHandler
    {
        public static void Register(string exePath, string appName = "slack")
        {
            string urlKeyPath = string.Format(@"Software\Classes\{0}", appName);
            string iconKeyPath = string.Format(@"Software\Classes\{0}\DefaultIcon", appName);
            string keyPath = string.Format(@"Software\Classes\{0}\shell\open\command", appName);

            var urlKey = Registry.CurrentUser.CreateSubKey(urlKeyPath);
            var iconKey = Registry.CurrentUser.CreateSubKey(iconKeyPath);
            var key = Registry.CurrentUser.CreateSubKey(keyPath);

            urlKey.SetValue(string.Empty, "URL:Slack Protocol");
            // The empty "URL Protocol" value is what marks this class key as a URL scheme rather
            // than a plain file class.
            urlKey.SetValue("URL Protocol", string.Empty);
            iconKey.SetValue(string.Empty, string.Format("\"{0}\",0", exePath));
            // Windows replaces %1 with the clicked link, and the quotes keep a link with spaces
            // together as one argument.
            key.SetValue(string.Empty, string.Format("\"{0}\" \"%1\"", exePath));

            key.Close();
            iconKey.Close();
            urlKey.Close();
        }

        public static void Unregister(string appName = "slack")
        {
            // DeleteSubKeyTree throws if the scheme key does not exist, so this fails when nothing
            // was registered.
            Registry.CurrentUser.DeleteSubKeyTree(string.Format(@"Software\Classes\{0}", appName));
        }
    }
}
