/*
 * Name and value pairs of the organization's requisites, stored as XML in the application folder
 * by XmlSerializer. Load replaces the list with the file's contents, and when no file exists it
 * first writes one from the current list. SetData changes only memory until Save is called.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using torbetra.Utils;

namespace torbetra.Common
{
    /// <summary>
    /// The organization's requisites, kept in the application folder.
    /// </summary>
    public class OrganizationDataConfig
    {
        private const string ConfigFileName = "OrganizationDataConfig.xml";

        public List<OrganizationDataInfo> ListOrganizationDataInfo { get; set; }

        public OrganizationDataConfig()
        {
            ListOrganizationDataInfo = new List<OrganizationDataInfo>();
        }

        /// <summary>
        /// Being a struct, an entry can't be changed in place through the list's indexer, so
        /// SetData replaces it instead.
        /// </summary>
        public struct OrganizationDataInfo
        {
            public string Name;
            public string Data;
        }

        public string GetConfigFilePath()
        {
            return Path.Combine(Config.GetAppPath(), ConfigFileName);
        }

        public void Save()
        {
            using (FileStream fs = new FileStream(GetConfigFilePath(), FileMode.Create))
            {
                // FileMode.Create overwrites the whole file on every save.
                new XmlSerializer(typeof(OrganizationDataConfig)).Serialize(fs, this);
            }
        }

        public void Load()
        {
            if (!File.Exists(GetConfigFilePath()))
                this.Save();
            using (FileStream fs = new FileStream(GetConfigFilePath(), FileMode.Open))
            {
                this.ListOrganizationDataInfo = ((OrganizationDataConfig)new XmlSerializer(typeof(OrganizationDataConfig)).Deserialize(fs)).ListOrganizationDataInfo;
            }
        }

        /// <summary>
        /// Keeps the value under the name, replacing the one kept before.
        /// </summary>
        public void SetData(string name, string data)
        {
            // Removing every entry of that name first keeps at most one per name, even if the
            // loaded file had duplicates; the new entry goes to the end of the list.
            ListOrganizationDataInfo.RemoveAll(i => i.Name == name);
            ListOrganizationDataInfo.Add(new OrganizationDataInfo() { Name = name, Data = data });
        }
    }
}
