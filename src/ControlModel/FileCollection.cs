namespace torbetra.Common.ControlModel
{
    using System.ComponentModel;
    using torbetra.Common.ControlModel.TypeConverters;
    using System.Collections.Generic;
    using System.Collections;

    [System.Runtime.Serialization.DataContract]
    [Browsable(false)]
    public class FileCollection
    {
        /// <summary>
        /// Список файлов
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        List<string> list;

        /// <summary>
        /// Контейнер файлов
        /// </summary>
        IList List
        {
            get { return list; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="range"></param>
        public FileCollection(List<string> range)
        {
            this.list = range;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public FileCollection()
        {
            this.list = new List<string>();
        }

        /// <summary>
        /// Добавление пути к файлу
        /// </summary>
        /// <param name="value"></param>
        public void Add(string value)
        {
            list.Add(value);
        }

        /// <summary>
        /// Удаление всех путей файлов
        /// </summary>
        public void Clear()
        {
            this.list.Clear();
        }
    }
}
