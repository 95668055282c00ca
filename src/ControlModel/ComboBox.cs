/*
 * Describes a designer combo box. It holds layout settings (the combo width, the caption width and
 * the gap between caption and field), a dictionary data source, a default value edited through
 * EditValueEditor, and an item collection that the property grid does not show. The constructor
 * sets the layout defaults. TemplateName and TemplateCaption supply format strings with one {0}
 * slot.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using torbetra.Common.ControlModel.UITypeEditors;
using System.Runtime.Serialization;

namespace torbetra.Common.ControlModel
{
    public class ComboBox: BaseControl
    {
        int _width=0;

        [TypeConverter(typeof(DictionaryCollection))]
        private DictionaryCollection _items;

        /// <summary>
        /// Ширина элемента
        /// </summary>
        [DisplayName("Ширина"), Category("Макет")]
        public int ComboWidth
        {
            get { return _width; }
            // Values of 20 or less are replaced rather than rejected. For example, setting 10
            // stores 500 and setting 21 stores 21.
            set { if (value > 20) _width = value; else _width = 500; }
        }

        /// <summary>
        /// Значение по умолчанию
        /// </summary>
        [DataMember]
        [DefaultValue(null)]
        [DisplayName("Значение по умолчанию")]
        [Editor(typeof(EditValueEditor), typeof(UITypeEditor))]
        public object DefaultValue { get; set; }


        [DataMember]
        [DisplayName("Словарь"),Category("Данные")]
        [TypeConverter(typeof(DictionaryTypeConverter))]
        public DictionaryList Source { get; set; }

        [DisplayName("Расстояние между подписью и наполняемой частью"), Category("Макет")]
        public int Interval { get; set; }

        [DisplayName("Ширина подписи"), Category("Макет")]
        public int WidthCaption { get; set; }

        [DisplayName("Имя элемента источника")]
        public string SourceControlName { get; set; }

        [Browsable(false)]
        public DictionaryCollection Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public ComboBox()
        {
            // This goes through the setter: 200 passes the greater-than-20 check and is kept.
            ComboWidth = 200;
            Interval = 6;
            WidthCaption = 100;
        }
       
        [Browsable(false)]
        protected override String TemplateName { get { return "ComboBox_{0}"; } }

        [Browsable(false)]
        protected override string TemplateCaption { get { return "ComboBox {0}"; } }
    }

        
}   
