/*
 * Writes a file association under HKEY_CURRENT_USER\Software\Classes: the extension's key names a
 * ProgID, and the ProgID's key holds the description, the icon and the open command.
 */
using Microsoft.Win32;

namespace torbetra.Common
{
    /// <summary>
    /// Registers a file extension for the current user, so that its files open with the program.
    /// </summary>
    public static class FileAssociation
    {
        private const string ClassesKey = @"Software\Classes\";

        public static bool IsAssociated(string extension)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ClassesKey + extension))
            {
                // Any existing key for the extension counts, even one that names another program's
                // ProgID.
                return key != null;
            }
        }

        public static void Associate(string extension, string progId, string description, string icon, string application)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ClassesKey + extension))
            {
                // The extension's default value is what links it to the ProgID key written next.
                key.SetValue("", progId);
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ClassesKey + progId))
            {
                key.SetValue("", description);
                using (RegistryKey iconKey = key.CreateSubKey("DefaultIcon"))
                    iconKey.SetValue("", icon);
                using (RegistryKey command = key.CreateSubKey(@"shell\open\command"))
                    command.SetValue("", "\"" + application + "\" \"%1\"");
            }
        }
    }
}
