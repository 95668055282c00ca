/*
 * Holds a file's name and content together with a tag, all as strings, set by the constructor and
 * replaceable through read-write properties.
 */
using System;


namespace torbetra.Common.ControlModel
{
    #region Файл
    /// <summary>
    /// имя файла, содержимое
    /// </summary>
    public class FileList
    {

        /// <summary>
        /// These empty-string initializers are always overwritten, since the only constructor
        /// assigns all three fields.
        /// </summary>
        String name=string.Empty;
        String data =string.Empty;
        String tag = string.Empty;
        public FileList(String name, String data, String tag)
        {
            this.name = name;
            this.data = data;
            this.tag = tag;
        }

        public String Name
        {
            get { return name; }
            set { name = value; }
        }
        public String Data
        {
            get { return data; }
            set { data = value; }
        }

        public String Tag
        {
            get { return tag; }
            set { tag = value; }
        }

    }
    #endregion


}
