using System;
using System.Diagnostics;
using System.IO;

namespace torbetra.Utils
{
    public static class Config
    {
        /// <summary>
        /// Folder of the running program, where its settings, models and work files lie.
        /// </summary>
        public static string GetAppPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// This program's own work folder under "temp", apart from those of other running editors.
        /// </summary>
        public static string GetTempPath()
        {
            return Path.Combine(GetAppPath(), "temp", Process.GetCurrentProcess().Id.ToString());
        }
    }

    /// <summary>
    /// Names of repeated copies: a copy's name is its original's name with a "$" postfix.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The name without its postfix: "Field$2" gives "Field".
        /// </summary>
        public static string GetFieldName(string name)
        {
            int ind = name.IndexOf('$');
            return ind == -1 ? name : name.Remove(ind);
        }

        /// <summary>
        /// The postfix with its "$": "Field$2" gives "$2", "Field" gives "".
        /// </summary>
        public static string GetNamePostfix(string name)
        {
            int ind = name.IndexOf('$');
            return ind == -1 ? string.Empty : name.Substring(ind);
        }
    }
}
