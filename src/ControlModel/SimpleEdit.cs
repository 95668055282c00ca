using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace torbetra.Common.ControlModel
{
    /// <summary>
    /// A field of one data type: text, date, integer, double or flag.
    /// </summary>
    [DataContract]
    public class SimpleEdit : BaseControl
    {
        [DataMember]
        [DisplayName("Тип данных"), Category("Данные")]
        public SimpleDataType DataType { get; set; }

        [DataMember]
        [DisplayName("Максимальная длина"), Category("Данные")]
        public int MaxLength { get; set; }

        [DataMember]
        [DisplayName("Минимальное значение"), Category("Данные")]
        public double MinValue { get; set; }

        [DataMember]
        [DisplayName("Максимальное значение"), Category("Данные")]
        public double MaxValue { get; set; }

        [DataMember]
        [DisplayName("Ширина"), Category("Макет")]
        public int WidthControl { get; set; }

        [DataMember]
        [DisplayName("Высота"), Category("Макет")]
        public int HeigthControl { get; set; }

        [DataMember]
        [DisplayName("Ширина подписи"), Category("Макет")]
        public int WidthCaption { get; set; }

        [DataMember]
        [DisplayName("Расстояние между подписью и наполняемой частью"), Category("Макет")]
        public int Interval { get; set; }

        /// <summary>
        /// Value set when the page is built; an OrganizationDataItem takes the organization's requisite.
        /// </summary>
        [DataMember]
        [DisplayName("Значение по умолчанию"), Category("Данные")]
        public object DefaultValue { get; set; }

        /// <summary>
        /// Name of the field whose value this one copies.
        /// </summary>
        [DataMember]
        [DisplayName("Имя элемента источника"), Category("Данные")]
        public string SourceControlName { get; set; }

        [DataMember]
        [DisplayName("Сериализация флага"), Category("Сериализация")]
        public BoolSerializationType boolSerializationType { get; set; }

        public SimpleEdit()
        {
            WidthControl = 200;
            HeigthControl = 20;
            WidthCaption = 100;
            Interval = 6;
        }

        [Browsable(false)]
        protected override String TemplateName { get { return "SimpleEdit_{0}"; } }

        [Browsable(false)]
        protected override string TemplateCaption { get { return "SimpleEdit {0}"; } }
    }

    /// <summary>
    /// An organization requisite offered as a field's default; its text names the requisite.
    /// </summary>
    [DataContract]
    public class OrganizationDataItem
    {
        [DataMember]
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A link to another page of the report.
    /// </summary>
    [DataContract]
    public class Link : BaseControl
    {
        [DataMember]
        [DisplayName("Страница"), Category("Данные")]
        [TypeConverter(typeof(TypeConverters.LinkPageConverter))]
        public Page LinkPage { get; set; }

        [Browsable(false)]
        protected override String TemplateName { get { return "Link_{0}"; } }

        [Browsable(false)]
        protected override string TemplateCaption { get { return "Link {0}"; } }
    }
}
