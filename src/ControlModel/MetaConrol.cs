/*
 * Describes a container control, serialized through DataContract and edited in a property grid,
 * that links to another control chosen by name through ListControlConverter. The type property
 * selects whether the linked control is a combo box or a boolean edit, and changing type drops the
 * link. Items and IsChecked carry DynamicPropertyFilter attributes keyed on combo and check. Clone
 * copies the children and the items into new collections, then relinks the copy and its nested
 * controls through CloneListControl.
 */
using System;
using System.Collections.Generic;


namespace torbetra.Common.ControlModel
{
    using torbetra.Common.Control;
    using torbetra.Common.ControlModel.Attributes;
    using torbetra.Common.ControlModel.TypeConverters;
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    [DataContract]
    [TypeConverter(typeof(PropertySorter))]

    public class MetaConrol : BaseControl, ICloneable, IListConrol
    {
        
        /// <summary>
        /// Backing field of ListControl. MemberwiseClone copies this reference, so a fresh clone
        /// still points at the original's linked control until CloneListControl runs.
        /// </summary>
        public BaseControl _element ;
        private TypeControl _type;

        [DataMember]
        [Browsable(false)]
        public override Boolean IsMandatoryToFill { get; set; }

        
        /// <summary>
        /// Allows combo boxes, simple edits, the grid types and further MetaConrol instances as
        /// children; any other type is refused.
        /// </summary>
        public override Boolean CanContains(Type t)
        {
            return  (t == typeof(ComboBox) || t == typeof(MetaGrid) || t == typeof(SimpleEdit)||
                     t == typeof(Grid) || t == typeof(GridAddedPage) || t == typeof(GridAddedRow) || t == typeof(MetaConrol));
        }

        [PropertyOrder(20)]
        [Category("Привязка")]
        [DisplayName("Имя управл.контрола")]
        [DataMember(Order = 20)]
        [TypeConverter(typeof(ListControlConverter))]
        public BaseControl ListControl { get { return _element; } set { _element = value; } }

        [DataMember]
        [Browsable(false)]

        public Boolean Visible { get; set; }

        [DisplayName("Свойство")]
        [PropertyOrder(40)]
        [TypeConverter(typeof(EnumTypeConverter))]
        [Category("Привязка")]
        [DataMember]
        public PropertiesElement Properties { get; set; }

        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(10)]
        [Category("Привязка")]

        [DataMember(Order = 10)]
        [DisplayName("Тип управл.контрола")] public TypeControl type
        {
            get { return _type; }
            // Only a real change clears ListControl, so a control linked under the old type is
            // never kept; setting the same value leaves the link in place.
            set
            {
                if (value != _type)
                {
                    this.ListControl = null;
                    _type = value;

                }
            }
        }

        [DisplayName("Отслеживаемое значение")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(30)]
        [DynamicPropertyFilter("type", "check")]
        [Category("Привязка")]
        [DataMember]
        public Check_State IsChecked { get; set; }




        private StringCollection _items = new StringCollection();
        [DataMember]
        [Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor,System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [PropertyOrder(30)]
        [DynamicPropertyFilter("type", "combo")]
        [DisplayName("Отслеживаемое значение")]
        [Category("Привязка")]
        public StringCollection Items { get { return _items; } set { _items = value; } }

        [Browsable(false)]
        protected override String TemplateName { get { return "MetaControl_{0}"; } }

        [Browsable(false)]
        protected override String TemplateCaption { get { return "MetaControl {0}"; } }
        public override Object Clone()
        {
            // MemberwiseClone shares Children and Items with the original, so both are replaced
            // with new collections before being filled.
            MetaConrol result = (MetaConrol)MemberwiseClone();
            result.Children = new List<BaseControl>();
            result.Items = new StringCollection();
            foreach (String item in Items)
            {
                result.Items.Add(item);
            }
            foreach (BaseControl child in Children)
            {
                // Each child is cloned with the copy as its new parent and attached to it.
                BaseControl cl = (BaseControl)child.Clone(result);
                cl.Parent = result;
                result.Children.Add(cl);

            }
            // Runs on the original with the copy as argument, after the children exist, so that
            // the copy's nested controls are relinked as well.
            CloneListControl(result);
            return result;

        }
        /// <summary>
        /// Сохраняем ListControl в копии имя привязаного делаем равным  Name нового контрола
        /// </summary>
        /// <param name="newControl"></param>
        public void CloneListControl(IListConrol newControl)
        {
            // The name of the control the copy still references is looked up again with
            // ReportUtils.GetControlByNameUp, starting from the copy and its Root, and the copy is
            // bound to whatever that lookup returns.
            if (this.ListControl != null)
                newControl.ListControl = ReportUtils.GetControlByNameUp(newControl as BaseControl, newControl.ListControl.Name, (newControl as BaseControl).Root);

            // Each IListConrol among the copy's children relinks itself the same way, acting as
            // both source and copy in that call.
            ReportUtils.DoAction((newControl as BaseControl).Children,
                (BaseControl bs)=>{
                if (bs is IListConrol)
                {
                    (bs as IListConrol).CloneListControl(bs as IListConrol);
                }
                });
        }
    }
}
