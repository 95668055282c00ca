using System;
using System.Runtime.Serialization;
using System.Xml;

namespace torbetra.Common.Mediator
{
    /// <summary>
    /// Namespaces and version that a model's documents are written with.
    /// </summary>
    [DataContract]
    public class EditorViewSerializerConfig
    {
        [DataMember]
        public string namespace_av_prefix { get; set; }

        [DataMember]
        public string namespace_av { get; set; }

        [DataMember]
        public string appVersion { get; set; }

        [DataMember]
        public string namespace_xserializer { get; set; }

        [DataMember]
        public string namespace_xsi { get; set; }

        [DataMember]
        public string namespace_schemaLocation { get; set; }

        public EditorViewSerializerConfig()
        {
            namespace_av_prefix = "av";
            namespace_av = "urn:torbetra:anketa";
            appVersion = "1.0";
            namespace_xserializer = "urn:torbetra:xserializer";
            namespace_xsi = "http://www.w3.org/2001/XMLSchema-instance";
            namespace_schemaLocation = "urn:torbetra:anketa anketa.xsd";
        }
    }

    public static class EditorViewSerializerHelper
    {
        /// <summary>
        /// A date as xs:date, which ReadElementContentAsDateTime reads back.
        /// </summary>
        public static string DateToStr(DateTime date)
        {
            return XmlConvert.ToString(date, "yyyy-MM-dd");
        }
    }

    /// <summary>
    /// A flag written as the word "Да" or "Нет".
    /// </summary>
    public class YesNoClass
    {
        private const string Yes = "Да";
        private const string No = "Нет";
        private string ns;

        public object EditValue { get; set; }

        public YesNoClass(string ns)
        {
            this.ns = ns;
        }

        public YesNoClass(string ns, bool value)
            : this(ns)
        {
            EditValue = value;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteString(ToString());
        }

        /// <summary>
        /// The word that WriteXml writes.
        /// </summary>
        public override string ToString()
        {
            return (bool)EditValue ? Yes : No;
        }

        /// <summary>
        /// Reads the element the reader is on, and moves past it.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            EditValue = reader.ReadElementContentAsString() == Yes;
        }
    }
}
