/*
 * A Report is the top Page of a document. It resets the shared element counter and holds
 * document-level data: attached files, metadata, serializer settings, lazily created validators
 * and a guid made on first read. It overrides Page's binding and visibility properties with hidden
 * auto-properties, so on a report these keep plain values and changing type no longer clears
 * ListControl. Its Clone rebuilds the whole child tree through AddChildren instead of using Page's
 * clone.
 */
namespace torbetra.Common.ControlModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using torbetra.Common.ControlModel.TypeConverters;
    using torbetra.Common.ControlModel.Validator;
    using torbetra.Common.Mediator;
    using System.Collections.Specialized;
    /// <summary>
    /// Ипользован интерфейс IListConrol
    /// </summary>
    public class Report : Page
    {
        string _guid;

        /// <summary>
        /// A new GUID is generated on first read and then kept. A clone made before the first read
        /// gets its own GUID; one made after shares the original's.
        /// </summary>
        public string guid
        {
            get
            {
                if (_guid == null)
                {
                    _guid = Guid.NewGuid().ToString();
                }
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        [Browsable(false)]
        public ViewType RunMode { get; set; }

        [Browsable(false)]
        [DataMember]
        public override bool IsMandatoryToFill { get; set;}

        [Browsable(false)]
        protected override string TemplateName
        {
            get { return "Report_{0}"; }
        }

        [Browsable(false)]
        protected override string TemplateCaption
        {
            get { return "Report {0}"; }
        }

        [Browsable(false)]
        [DataMember]
        public override BaseControl ListControl { get; set; }

        [DataMember]
        [Browsable(false)]
        public override bool IsVisible { get; set; }

        [Browsable(false)]
        [DataMember]
        public override TypeControl type { get; set; }

        [DataMember]
        [Browsable(false)]
        public override Check_State IsChecked { get; set; }

        [DataMember]
        [Browsable(false)]
        public override bool Visible_Page { get; set; }

        [Browsable(false)]
        [DataMember]
        public ReportValidator validator
        {
            // Created on first read, with this report passed to it.
            get
            {
                if (_validator == null)
                {
                    _validator = new ReportValidator(this);
                }
                return _validator;
            }
        }
        /// <summary>
        /// Валидаторы на установку значения в ячейку
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public CellValidator cellvalidator
        {
            // Created lazily in the same way as validator.
            get
            {
                if (_cellvalidator == null)
                {
                    _cellvalidator = new CellValidator(this);
                }
                return _cellvalidator;
            }
        }

        ReportValidator _validator;
        CellValidator _cellvalidator;

        /// <summary>
        /// Признак того, что отчет имеет прикрепленные файлы
        /// </summary>
        [Category("Файлы")]
        [DisplayName("Прикрепить файлы")]
        [DataMember]
        public Boolean AttachFile { get; set; }

        /// <summary>
        /// Starts as an empty list; a clone shares this list with the original.
        /// </summary>
        List<FileList> _file = new List<FileList>();

        [DisplayName("файлы")]
        [DataMember]
        [Browsable(false)]
        public List<FileList> File
        {
            get { return _file; }
            set { _file = value; }
        }

        [DisplayName("Отслеживаемое значение")]
        [Category("Привязка")]
        [System.ComponentModel.Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
            "System.Drawing.Design.UITypeEditor,System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Browsable(false)]
        [DataMember]
        public override StringCollection Items { get; set; }

        [Browsable(false)]
        [DataMember]
        public ReportMetaData MetaData { get; set; }

        ///<summary>
        /// Настройка сериализации типов.
        ///</summary>
        [DisplayName("Настройка сериализации")]
        [DataMember]
        [Category("Сериализация")]
        public EditorViewSerializerConfig SerialaizerConfig
        {
            // A null value, whether initial or assigned, is replaced by a new default config on
            // the next read.
            get
            {
                if (_serialaizerConfig == null)
                {
                    _serialaizerConfig = new EditorViewSerializerConfig();
                }
                return _serialaizerConfig;
            }
            set { _serialaizerConfig = value; }
        }
        EditorViewSerializerConfig _serialaizerConfig;

        /// <summary>
        /// The base chain has already advanced the counter, and resetting it to 1 restarts the
        /// numbering. If read right after construction, the report's Name is "Report_1". A control
        /// constructed next bumps the counter to 2 and, if its name is read before any other
        /// construction, becomes "Element_2".
        /// </summary>
        public Report()
            :
            base()
        {
            BaseControl.new_element_index = 1; // снова считаем что элементы новые
            MetaData = new ReportMetaData();
        }

        /// <summary>
        /// Событие при изменении документа
        /// </summary>
        public event EventHandlerReporChanged Changed;//объявление события

        /// <summary>
        /// Raises Changed with empty arguments.
        /// </summary>
        protected void RaiseChanged()
        {
            if (Changed != null)
                Changed(this, new EventHandlerReporChangedArgs());
        }

        public delegate void EventHandlerReporChanged(object sender, EventHandlerReporChangedArgs args);

        public override object Clone()
        {
            // Makes a memberwise copy. tlItem is cleared so the copy is not tied to the original's
            // tree node, and ChildrenClone fills a fresh Children list. Other references, such as
            // File, MetaData and the validators, stay shared.
            Report s = (Report)this.MemberwiseClone();
            s.tlItem = null;
            s.Children = new List<BaseControl>();

            //значение children содержит представление докуменка
            if (this.Children.Count > 0)
                ChildrenClone(s, this.Children, this);

            return s;
        }

        /// <summary>
        /// Each child is copied with its own virtual Clone, detached from the tree node, and
        /// attached to the new parent through AddChildren, which sets Parent and Root and raises
        /// ControlAdded. Its Children list is then replaced and refilled from the original child's
        /// children, so any children made by a Page child's own Clone are discarded. The same root
        /// is passed down at every depth.
        /// </summary>
        protected virtual void ChildrenClone(BaseControl parent, List<BaseControl> children, BaseControl root)
        {
            BaseControl newChild;
            foreach (BaseControl c in children)
            {
                newChild = (BaseControl)c.Clone();
                newChild.tlItem = null;
                parent.AddChildren(newChild, root);
                newChild.Children = new List<BaseControl>();
                if (c.Children.Count > 0)
                    this.ChildrenClone(newChild, c.Children, root);
            }
        }
    }

    /// <summary>
    /// Argument type for Changed. Its only member is private, so handlers get no data from it.
    /// </summary>
    public class EventHandlerReporChangedArgs
    {
        BaseControl control { get; set; }
    }
}
