/*
 * Models one node of a designer's control tree. Each control holds links to its Parent, its Root
 * and a Children list, and AddChildren, Remove and Move keep those links and lists in step while
 * raising ControlAdded and ControlRemoving. A static counter shared by every instance is bumped by
 * each parameterless construction and feeds the lazily made default Name and Caption. EditValue
 * carries the user's value, raises PropertyChanged on change, and is checked by the
 * EditorValidators list through the DevExpress error-info methods. Clone makes a shallow copy that
 * subclasses override for deeper copies.
 */
namespace torbetra.Common.ControlModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using torbetra.Common.ControlModel.TypeConverters;
    using torbetra.Common.ControlModel.Validator;
    using torbetra.Common.Validator;
    using DevExpress.XtraEditors.DXErrorProvider;
    using DevExpress.XtraTreeList.Nodes;

    [KnownType(typeof(Report))]
    [DataContract]
    public class BaseControl : FilterablePropertyBase, ICloneable, IDXDataErrorInfo, INotifyPropertyChanged
    {  // реализуем событие
        #region Event

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handlers receive the given property name; the default empty string is passed on
        /// unchanged.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Event

        /// <summary>
        /// Shared by every control type. Each parameterless BaseControl constructor adds one, and
        /// the Report constructor resets it to 1.
        /// </summary>
        public static int new_element_index = 1;

        [XmlIgnore]
        public static NullTorbetraControl Null = new NullTorbetraControl();
      
        object _editValue;
        bool _isMandatoryToFill;

        /// <summary>
        /// A base control accepts no child type; Page overrides this to accept any type.
        /// </summary>
        public virtual bool CanContains(Type t)
        {
            return false;
        }

        [Browsable(false)]
        public virtual bool CanDrags
        {
            get { return true; }
            // Assignments are ignored; the value comes only from the getter.
            set { }
        }

        public void ClearProperty()
        {
            EditValue = null;
        }

        /// <summary>
        /// Свойство пользователя
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [DisplayName("EditValue")]
        public object EditValue
        {
            get { return _editValue; }
            // Comparison is by reference on object, so assigning a newly boxed equal value (5
            // after 5) still counts as a change and raises PropertyChanged. Assigning the same
            // reference, or null after null, does not.
            set
            {
                if (_editValue != value)
                {
                    _editValue = value;
                    NotifyPropertyChanged("EditValue");
                }
            }
        }

        /// <summary>
        /// Обязательно для заполнения
        /// </summary>
        [Category("Проверка")]
        [DataMember]
        [TypeConverter(typeof(BooleanTypeConverter))]
        [DisplayName("Обязательно для заполнения")]
        public virtual bool IsMandatoryToFill
        {
            get { return _isMandatoryToFill; }
            // The changed event is raised on every assignment, including one that repeats the
            // current value.
            set
            {
                this._isMandatoryToFill = value;
                this.RaiseIsMandatoryToFillChanged();
            }
        }
       
        /// <summary>
        /// Событие при изменении свойства IsMandatoryToFill
        /// </summary>
        public event EventHandler IsMandatoryToFillChanged;

        protected void RaiseIsMandatoryToFillChanged()
        {
            if (IsMandatoryToFillChanged != null)
                IsMandatoryToFillChanged(this, null);
        }

        [Browsable(false)]
        protected virtual string TemplateName
        {
            get { return "Element_{0}"; }
        }

        [Browsable(false)]
        protected virtual string TemplateCaption
        {
            get { return "Element {0}"; }
        }

        public string Class
        {
            // Gives the runtime type's full name, so each subclass reports its own type.
            get { return this.GetType().ToString(); }
        }

        [DataMember]
        [Browsable(false)]
        [XmlIgnore]
        public BaseControl Parent { get; set; }

        [Browsable(false)]
        public Page ParentPage
        {
            // Climbs from Parent, not from this control, so a Page never returns itself. The
            // result is null when no ancestor is a Page.
            get
            {
                if (this.Parent == null)
                    return null;
                BaseControl parent = this.Parent;
                while (true)
                {
                    if (parent == null || parent is Page)
                        return parent as Page;
                    parent = parent.Parent;
                }
            }
        }

        [Browsable(false)]
        public Page RootPage
        {
            // With no Root set, the control itself is returned if it is a Page, else null.
            // Otherwise the first ancestor that is a GridPage directly under a GridAddedPage wins.
            // If none is found, Root is returned as a Page, which is null if Root is not one.
            get
            {
                if (this.Root == null)
                    return this as Page;
                BaseControl parent = this.Parent;
                while (true)
                {
                    if (parent == null)
                        return this.Root as Page;
                    if (parent is GridPage && parent.Parent is GridAddedPage)
                        return parent as Page;
                    parent = parent.Parent;
                }
            }
        }

        [Browsable(false)]
        [DataMember]
        [XmlIgnore]
        public virtual BaseControl Root { get; set; }

        [Browsable(false)]
        [DataMember]
        public List<BaseControl> Children { get; set; }

        [Browsable(false)]
        [XmlIgnore]
        public string Description
        {
            get { return String.Format("{0} - {1}", this.Name, this.Caption); }
        }

        [Browsable(false)]
        [DataMember]
		[XmlIgnore]
        public object Tag {get;set;}

        [XmlIgnore]
        [Browsable(false)]
        public TreeListNode tlItem { get; set; }
        NameValidator _nameValidator;
        /// <summary>
        /// Created on first access, so the null check in the Name setter always passes.
        /// </summary>
        protected NameValidator nameValidator
        {
            get
            {
                if (_nameValidator == null)
                {
                    _nameValidator = new NameValidator();
                }
                return _nameValidator;
            }
        }

        [DataMember]
        [Category("Проектирование")]
        [DisplayName("Имя")]
        public virtual string Name
        {
            // The default name is built on first read, not at construction, from the counter's
            // value at that moment. With the counter at 5, "Element_{0}" gives "Element_5". Once
            // stored, it is kept.
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Format(TemplateName, new_element_index);
                }
                return _name;
            }

            set
            {
                // Validation gets the current Root, the proposed name and this control, and runs
                // before the new name is stored.
                if (nameValidator != null)
                {
                    nameValidator.Validate(this.Root, value, this);
                }
                   
                _name = value;
            }
        }
        string _name;

        [DisplayName("Имя тэга")]
        [Category("Сериализация")]
        [DataMember]
        public string SerializingTag
        {
            get
            {
                // A null or empty tag falls back to Name, which may generate the default name as a
                // side effect.
                if (string.IsNullOrEmpty(_serializingTag))
                {
                    return Name;
                }

                return _serializingTag;
            }
            set { _serializingTag = value; }
        }
       
        string _serializingTag;
        string _caption;

        [DisplayName("Подпись")]
        [DataMember]
        [Category("Проектирование")]
        public virtual string Caption
        {
            get
            {
                // Uses the same lazy scheme as Name: with the counter at 3, the default is
                // "Element 3" or the subclass template's equivalent.
                if (_caption == null || _caption == "")
                {
                    _caption = string.Format(TemplateCaption, new_element_index);
                }
                return _caption;
            }
            set { _caption = value; }
        }

        /// <summary>
        /// Order matters here. The counter is bumped first, then the virtual IsMandatoryToFill
        /// setter runs, so a subclass override of that property receives this true.
        /// </summary>
        public BaseControl()
        {
            Children = new List<BaseControl>();
            new_element_index++;
            IsMandatoryToFill = true;
            EditorValidators = new List<IValidationItem>();
            // The descriptor is looked up for the runtime type. The private flag of the
            // BrowsableAttribute instance it reports for EditValue is then overwritten with true.
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(this.GetType())["EditValue"];
            BrowsableAttribute attribute = (BrowsableAttribute)descriptor.Attributes[typeof(BrowsableAttribute)];
            // Mono keeps the flag in the auto-property's backing field.
            FieldInfo nameBrowsable = attribute.GetType().GetField("browsable", BindingFlags.Instance | BindingFlags.NonPublic)
                ?? attribute.GetType().GetField("<Browsable>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
            // One of the two field lookups must succeed; otherwise this call is made on a null
            // FieldInfo and throws.
            nameBrowsable.SetValue(attribute, true);
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one only creates Children and an empty
        /// EditorValidators. The counter is not advanced and IsMandatoryToFill stays false.
        /// </summary>
        public BaseControl(bool IsReportChild)
        {
            this.Children = new List<BaseControl>();
            this.EditorValidators = new List<IValidationItem>();
        }

        public override string ToString()
        {
            return String.Format("{0} - {1}", this.Name, this.Caption);
        }

        public virtual void Remove()
        {
            // ControlRemoving is raised on the removed control itself while its Parent is still
            // set. The control's own Children stay attached to it.
            RaiseControlRemovingEventHandler(this);
            if (this.Parent != null)
            {
                Parent.Children.Remove(this);
            }
        }

        /// <summary>
        /// Parent must already be set. The control leaves the old list before being inserted, so
        /// within one parent the index counts positions after removal: in [A, B, C], moving A to 2
        /// gives [B, C, A]. Root is not changed.
        /// </summary>
        public void Move(BaseControl parent, Int32 index)
        {
            Parent.Children.Remove(this);
            parent.Children.Insert(index, this);
            Parent = parent;
        }

        public virtual void AddChildren(BaseControl control, BaseControl rootNode)
        {
            // Root and Parent are set before the child is listed and before ControlAdded fires on
            // this parent, so handlers see a fully attached child.
            control.Root = rootNode;
            control.Parent = this;
            this.Children.Add(control);
            this.RaiseTorbetraControlsEventHandler(control);
        }

        /// <summary>
        /// Событие при вызове из BaseControl.AddChildren
        /// </summary>
        public event torbetraControlsEventHandler ControlAdded;

        protected void RaiseTorbetraControlsEventHandler(BaseControl control)
        {
            if (ControlAdded != null)
                ControlAdded(this, new torbetraControlsEventHandlerArgs(control));
        }

        /// <summary>
        /// Событие при вызове из BaseControl.Remove
        /// </summary>
        public event torbetraControlsEventHandler ControlRemoving;

        protected void RaiseControlRemovingEventHandler(BaseControl control)
        {
            if (ControlRemoving != null)
                ControlRemoving(this, new torbetraControlsEventHandlerArgs(control));
        }

        /// <summary>
        /// The copy gets the given parent; the original keeps its own.
        /// </summary>
        public virtual object Clone(BaseControl parent)
        {
            // Calls the virtual Clone, so a Page override's deep copy is made before the copy's
            // parent is reassigned.
            BaseControl copy = (BaseControl)this.Clone();
            copy.Parent = parent;
            return copy;
        }

        public virtual object Clone()
        {
            // Makes a shallow copy: Children, EditorValidators, Tag and event handlers are shared
            // with the original.
            return this.MemberwiseClone();
        }

		[DataMember]
        [Browsable(false)]
		public List<IValidationItem> EditorValidators { get; set; }

        /// <summary>
        /// Checks the value passed in, not the stored EditValue, because the parameter hides the
        /// property. Validators run in list order, and the first non-null message is written to
        /// info. If all return null, info is left unchanged.
        /// </summary>
        public void GetPropertyError(string propertyName, ErrorInfo info, Object EditValue)
        {
            if (propertyName != "EditValue") return;
            string error;
            foreach (IValidationItem valItem in EditorValidators)
            {
                error = valItem.Execute(EditValue);
                if (error != null)
                {
                    info.ErrorText = error;
                    return ;
                }
            }
        }

        /// <summary>
        /// Works like the overload above but validates the stored EditValue.
        /// </summary>
        public void GetPropertyError(string propertyName, ErrorInfo info)
        {
            if (propertyName != "EditValue") return;
            string error;
            foreach (IValidationItem valItem in EditorValidators)
            {
                error = valItem.Execute(EditValue);
                if (error != null)
                {
                    info.ErrorText = error;
                    return;
                }

            }
        }

        /// <summary>
        /// Whole-object errors are not reported; only the per-property methods set error text.
        /// </summary>
        public void GetError(ErrorInfo info) { }

        /// <summary>
        /// A control whose AddChildren and Remove do nothing, exposed through the static Null
        /// field.
        /// </summary>
        public class NullTorbetraControl : BaseControl
        {
            public override void AddChildren(BaseControl control, BaseControl rootNode)
            {

            }

            public override void Remove()
            {

            }
        }
    }
}
