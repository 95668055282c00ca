using System.IO;

namespace torbetra.Common.Event
{
    /// <summary>
    /// Carries the reader that the XML is loaded from.
    /// </summary>
    public class LoadEventArgs
    {
        /// <summary>
        /// XmlReder для загрузки из Xml
        /// </summary>
        public TextReader XmlReader { get; set; }
    }
}
