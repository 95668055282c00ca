/*
 * A Page is a container control that accepts children of any type and can be bound to another
 * control in the same tree through ListControl. Its type property chooses the kind of binding, and
 * IsChecked or Items holds the value to watch. Changing type drops the current binding. Clone
 * deep-copies the subtree and Items, then CloneListControl re-points the copy's binding to the
 * control with the same name found from the copy.
 */
namespace torbetra.Common.ControlModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using torbetra.Common.ControlModel.Attributes;

    using torbetra.Common.ControlModel.TypeConverters;
    using torbetra.Common.Validator;

    [TypeConverter(typeof(LinkPageConverter))]
    [DataContract]
    public class Page : BaseControl, ICloneable, IListConrol
    {
        /// <summary>
        /// These public backing fields are read and written directly as well as through
        /// DesignerSave and EditorSave.
        /// </summary>
        public bool _designerSave = false, _editorSave = false;
        public bool _reportChange;
        /// <summary>
        /// Backing store for ListControl; Report's override uses its own storage instead.
        /// </summary>
        public BaseControl _element;
        TypeControl _type;

        [DataMember]
        [Browsable(false)]
        public string ParentPrefix { get; set; }

        [Browsable(false)]
        [DataMember]
        public Boolean DesignerSave
        {
            set { this._designerSave = value; }
            get { return this._designerSave; }
        }

        [Browsable(false)]
        [DataMember]
        public Boolean EditorSave
        {
            set { this._editorSave = value; }
            get { return this._editorSave; }
        }

        public event EventHandler Report_Change;

        protected void RaiseReportChange()
        {
            if (this.Report_Change != null)
                this.Report_Change(this, null);
        }

        [Browsable(false)]
        [DataMember]
        public bool ReportChange
        {
            get { return _reportChange; }
            // Report_Change fires on every assignment, even one that keeps the same value.
            set
            {
                _reportChange = value;
                this.RaiseReportChange();
            }
        }

        [DataMember]
        [Browsable(false)]
        public int Index { get; set; }

        public override bool CanContains(Type t)
        {
            return true;
        }

        [Browsable(false)]
        protected override string TemplateName
        {
            get { return "Page_{0}"; }
        }

        [Browsable(false)]
        protected override string TemplateCaption
        {
            get { return "Page {0}"; }
        }

        [DataMember(Order = 20)]
        [DisplayName("Имя управл.контрола")]
        [PropertyOrder(20)]
        [TypeConverter(typeof(ListControlConverter))]
        [Category("Привязка")]
        public virtual BaseControl ListControl
        {
            get { return this._element; }
            set { this._element = value; }
        }

        [DisplayName("Свойство")]
        [DataMember]
        [PropertyOrder(40)]
        [Category("Привязка")]
        [TypeConverter(typeof(CheckedTypeConverter))]
        public virtual bool IsVisible { get; set; }

        [TypeConverter(typeof(EnumTypeConverter))]
        [DataMember(Order = 10)]
        [DisplayName("Тип управл.контрола")]
        [Category("Привязка")]
        [PropertyOrder(10)]
        public virtual TypeControl type
        {
            get { return this._type; }
            // Setting the current value again keeps the binding. Any other value clears
            // ListControl through its virtual setter before the new type is stored.
            set
            {
                if (value == _type)
                {
                    return;
                }

                ListControl = null;
                _type = value;
            }
        }

        [Category("Привязка")]
        [DataMember]
        [DynamicPropertyFilter("type", "check")]
        [PropertyOrder(30)]
        [DisplayName("Отслеживаемое значение")]
        [TypeConverter(typeof(EnumTypeConverter))]
        public virtual Check_State IsChecked { get; set; }

        /// <summary>
        /// Initialized per instance, so Items on a plain Page is not null unless null is assigned.
        /// </summary>
        StringCollection _items = new StringCollection();

        [DisplayName("Отслеживаемое значение")]
        [DynamicPropertyFilter("type", "combo")]
        [DataMember]
        [Category("Привязка")]
        [Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
            "System.Drawing.Design.UITypeEditor,System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual StringCollection Items
        {
            get { return this._items; }
            set { this._items = value; }
        }

        [DataMember]
        [DisplayName("Видимость страницы")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        [Category("Внешний вид")]
        public virtual bool Visible_Page { get; set; }

        /// <summary>
        /// By this point the base constructor has already advanced the element counter and set
        /// IsMandatoryToFill.
        /// </summary>
        public Page()
            :
            base()
        {
            this.Visible_Page = true;
            DesignerSave = false;
            EditorSave = false;
            this.ReportChange = false;
            RaiseReportChange();
        }

        public override object Clone()
        {
            // After MemberwiseClone, the copy would share the Children list and Items with the
            // original, so both are replaced here. ListControl still points at the original's
            // bound control until CloneListControl runs.
            Page d = (Page)this.MemberwiseClone();
            d.Children = new List<BaseControl>();
            d.Items = new StringCollection();
            foreach (string s in Items)
            {
                d.Items.Add(s);
            }

            BaseControl child;
            foreach (BaseControl c in this.Children)
            {
                // Clone(d) already sets Parent, and Page children deep-copy themselves in the same
                // way. Root is not touched, so the copies keep the original's Root.
                child = (BaseControl)c.Clone(d);
                child.Parent = d;
                d.Children.Add(child);
            }

            this.CloneListControl(d);
            return d;
        }

        /// <summary>
        /// Called on the original with the copy as argument. If this page has a binding, the copy's
        /// binding is resolved by the bound control's name, searched from the copy within its Root.
        /// The copy then points at the same-named control in its own tree rather than at the
        /// original object.
        /// </summary>
        public void CloneListControl(IListConrol newControl)
        {
            if (ListControl != null)
            {
                newControl.ListControl = ReportUtils.GetControlByNameUp(newControl as BaseControl, newControl.ListControl.Name, (newControl as BaseControl).Root);
            }

            // Each IListConrol child among the copy's children is then asked to resolve its own
            // binding in the same way.
            ReportUtils.DoAction((newControl as BaseControl).Children, bs =>
            {
                if (bs is IListConrol)
                {
                    ((IListConrol)bs).CloneListControl(bs as IListConrol);
                }
            });
        }
    }
}
