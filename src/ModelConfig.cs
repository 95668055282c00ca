/*
 * Keeps the models folder and the list of registered models, stored as XML in ModelConfig.xml
 * under the application path through XmlSerializer. The constructor sets the default folder and
 * creates it. Load writes a file with the current values when none exists, then reads it back into
 * this instance. AddModel edits and saves the global configuration, not the instance it is called
 * on. ModelInfoSearcher supplies predicates for List.Find.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using torbetra.Utils;

namespace torbetra.Common
{
    public class ModelConfig
    {

        private const string ConfigFileName = "ModelConfig.xml";

        public string ModelsPath { get; set; }

        public List<ModelInfo> ListModelInfo { get; set; }

        public ModelConfig()
        {
            // XmlSerializer also calls this constructor during Load, so the folder check runs
            // there too, and the deserialized ModelsPath then replaces the default.
            ModelsPath = System.IO.Path.Combine(Config.GetAppPath(), "Models");
            ListModelInfo = new List<ModelInfo>();
            if (!Directory.Exists(ModelsPath))
                Directory.CreateDirectory(ModelsPath);
        }

        public string GetConfigFilePath()
        {
            return System.IO.Path.Combine(Config.GetAppPath(), ConfigFileName);
        }

        public void Save()
        {
            // FileMode.Create overwrites an existing file.
            FileStream fs = new FileStream(GetConfigFilePath(), FileMode.Create);
            XmlSerializer xs = new XmlSerializer(typeof(ModelConfig));
            xs.Serialize(fs, this);
            fs.Close();
        }

        public void Load()
        {
            string fname = GetConfigFilePath();
            // On first run, the current values are written out so that the Open below finds a
            // file.
            if (!System.IO.File.Exists(fname))
                this.Save();
            ModelConfig loadedConfig;
            using (FileStream fs = new FileStream(fname, FileMode.Open))
            {
                XmlSerializer xs = new XmlSerializer(typeof(ModelConfig));
                loadedConfig = (ModelConfig)xs.Deserialize(fs);
            }
            // The loaded values are copied into this instance, so existing references to it see
            // them.
            this.ModelsPath = loadedConfig.ModelsPath;
            this.ListModelInfo = loadedConfig.ListModelInfo;
        }

       
        public class ModelInfoSearcher
        {
            private string name;
            private string path;
            private string version;

            public ModelInfoSearcher(string name, string path, string version)
            {
                this.name = name;
                this.path = path;
                this.version = version;
            }

            public string Path
            {
                get { return path; }
                set { path = value; }
            }

            public string Version
            {
                get { return version; }
                set { version = value; }
            }
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
        

            /// <summary>
            /// Uses ordinal string equality on name, path and version. Condition_Save ignores the
            /// path.
            /// </summary>
            public bool Condition(ModelInfo modelinfo)
            {
                return modelinfo.Name == name && modelinfo.Path == path &&  modelinfo.Version==version;
            }
            public bool Condition_Save(ModelInfo modelinfo)
            {
                return modelinfo.Name == name && modelinfo.Version == version;
            }
        }
               
        /// <summary>
        /// ModelInfo is a struct, so when Find matches nothing it returns an instance with all
        /// fields null. Remove then removes something only if an entry with all fields null is
        /// present.
        /// </summary>
        public struct ModelInfo
        {
            public string Name;
            public string Path;
            public string Version;
            public string Description;
           
        }

        /// <summary>
        /// Добавить модель 
        /// </summary>
        public void AddModel(string name, string path, string version, string description)
        {
            // The four fields are assigned before the struct is used, which definite assignment
            // requires for an unconstructed struct local.
            ModelInfo modelInfo;
            modelInfo.Name = name;
            modelInfo.Path = path;
            modelInfo.Version = version;
            modelInfo.Description = description;
            //сначала ищем существующую модель с таким же именем, путем и версией и удаляем, если нашли
           AppGlobal.Instance.Config.ListModelInfo.Remove( 
              AppGlobal.Instance.Config.ListModelInfo.Find(new ModelInfoSearcher(name, path, version).Condition));
            //добавляем в список новую модель
            AppGlobal.Instance.Config.ListModelInfo.Add(modelInfo);
            //сохраняем настройки
            AppGlobal.Instance.Config.Save();
        }




    }
}
