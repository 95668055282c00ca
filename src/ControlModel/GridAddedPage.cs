/*
 * Models a table whose body is a single nested GridPage, with a column collection that keeps each
 * column pointing back to its table. The constructor makes that page the only child and also
 * stores it in Page. The Root setter and Clone both rely on Children[0] being that page. When a
 * column is inserted or replaced, the collection stamps the owning table on it. A column's Name
 * setter checks the new name against its sibling columns. The collection editor enables OK only
 * when every column has a non-empty name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using torbetra.Common.ControlModel.Editors;

namespace torbetra.Common.ControlModel
{	
	[DataContract]
	public class GridAddedPage : BaseGrid
	{
        /// <summary>
        /// Колонки
        /// </summary>
        [Editor(typeof(GridAddedPageColumnEditor), typeof(UITypeEditor))]
        [DataMember]
        [DisplayName("Колонки")]
        [Category("Проектирование")]
        public GridAddedPageColumnCollection Columns { get; set; }

        [Browsable(false)]
        public override bool IsMandatoryToFill { get; set; }

        /// <summary>
        /// Setting the root also pushes it to the first child, the nested page, so controls on that
        /// page share the table's root. Only Children[0] receives it, and the Count check avoids an
        /// index error when there are no children.
        /// </summary>
        public override BaseControl Root
        {
            get
            {
                return base.Root;
            }
            set
            {
                base.Root = value;
                if (Children.Count > 0)
                {
                    Children[0].Root = value;
                }
            }
        }
        
        /// <summary>
        /// Первая страница таблицы
        /// </summary>
        [DataMember]
        public Page Page { get; set; }

        [Browsable(false)]
        [DisplayName("PagePrefix")]
        public string PagePrefix
        {
            // Returns the ParentPrefix of the containing Page. It returns null when the parent is
            // any other control or there is no parent.
            get
            {
                if (this.Parent is Page)
                {
                    return ((Page)this.Parent).ParentPrefix;
                }
                return null;
            }
        }

        public GridAddedPage()
        {
            Columns = new GridAddedPageColumnCollection(this);
            
            WidthCaption = 100;
            WidthGrid = 480;
            Interval = 6;
            HeightGrid = 200;
            Meta_Table = false;

            // The same GridPage becomes both the Page property and Children[0]. Clone and the Root
            // setter read it through Children[0].
            Page p = new GridPage();
            this.Page = p;
            AddChildren(p, null);
        }




        [Browsable(false)]
        protected override String TemplateName { get { return "Table_{0}"; } }

        [Browsable(false)]
        protected override string TemplateCaption { get { return "Table {0}"; } }

        public override object Clone()
        {
            

            // The constructor always adds one child, so Children[0] exists for an instance built
            // through it.
            Page c = (Page)this.Children[0].Clone();
            
            // MemberwiseClone shares references, so Children and Columns are rebuilt to avoid
            // sharing lists with the original, and the Page property points to the copy's page.
            var g = ((GridAddedPage)base.MemberwiseClone());
            g.Children = new List<BaseControl>();
            g.Children.Add(c);
            g.Page = c;
            c.Parent = g;
            // The fresh collection is bound to the copy. Its InsertItem then stamps g on every
            // cloned column, and the assignment on the next lines does the same.
            g.Columns = new GridAddedPageColumnCollection(g);

            foreach (GridAddedPageColumn r in this.Columns)
            {
                GridAddedPageColumn nc = (GridAddedPageColumn)r.Clone();
                nc.Grid = g;
                g.Columns.Add(nc);
            }

            return g;
        }
	}

    /// <summary>
    /// Страница для вставки в таблицу с листами
    /// </summary>
    public class GridPage : Page
    {
        [Browsable(false)]
        public override BaseControl ListControl { get; set; }

        [Browsable(false)]
        public override TypeControl type { get; set; }

        [Browsable(false)]
        public override bool Visible_Page { get; set; }

        /// <summary>
        /// Dragging is always reported as off, and assignments are ignored.
        /// </summary>
        [Browsable(false)]
        public override bool CanDrags
        {
            get { return false; }
            set { }
        }
    }

    /// <summary>
    /// This is the owner of the grid.Columns-collection
    /// </summary>
    [DataContract]
    public class GridAddedPageColumnCollection : System.Collections.ObjectModel.Collection<GridAddedPageColumn>
    {
        int _widthcolumn = 0;

        [DataMember]
        public GridAddedPage Grid { get; set; }
       
        public GridAddedPageColumnCollection(GridAddedPage grid)
        {
            this.Grid = grid;
        }

        /// <summary>
        /// Every Add or Insert on a Collection&lt;T&gt; goes through InsertItem, so each column
        /// added to this collection gets Grid set to the owning table.
        /// </summary>
        protected override void InsertItem(int index, GridAddedPageColumn item)
        {
            item.Grid = this.Grid;

            base.InsertItem(index, item);
        }

        /// <summary>
        /// Replacing a column through the indexer goes through SetItem, so the new column also gets
        /// this owner.
        /// </summary>
        protected override void SetItem(int index, GridAddedPageColumn item)
        {
            item.Grid = this.Grid;

            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
        }

    }

    /// <summary>
    /// GridColumnCollectionEditor
    /// </summary>
    public class GridAddedPageColumnEditor : GridCollectionEditor
    {
        public GridAddedPageColumnEditor(Type type): base(type) { }

        protected override Type CreateCollectionItemType()
        {
            return typeof(GridAddedPageColumn);
        }

        protected override object CreateInstance(Type itemType)
        {
            return base.CreateInstance(itemType);
        }

        protected override void DestroyInstance(object instance)
        {
            base.DestroyInstance(instance);
        }

        /// <summary>
        /// okayButtons is keyed by form, and only forms it contains are checked. The OK button is
        /// enabled only if every column has a non-empty Name. An empty collection counts as valid.
        /// </summary>
        protected override void ValidateEditValue(CollectionForm collectionForm)
        {
            if(okayButtons.ContainsKey(collectionForm))
            {
                System.Windows.Forms.Button okButton = okayButtons[collectionForm];
                GridAddedPageColumnCollection colCollection = collectionForm.EditValue as GridAddedPageColumnCollection;

                bool valid = true;
                for (int i = 0; i < colCollection.Count; i++)
                    if (string.IsNullOrEmpty(colCollection[i].Name))
                    {
                        valid = false;
                        break;
                    }
                okButton.Enabled = valid;
            }
        }

        /// <summary>
        /// Validating right after load sets the OK button state before the user edits anything.
        /// </summary>
        public override void collectionForm_Load(object sender, EventArgs e)
        {
            collectionForm.Text = "Таблица с добавлением листов";
            this.ValidateEditValue((CollectionForm)sender);
        }
    }

    [DataContract]
    public class GridAddedPageColumn : BaseControl
    {
        /// <summary>
        /// Ширина столбца
        /// </summary>
        int _widthcolumn = 0;

        /// <summary>
        /// Закрыточек для подмены имени
        /// </summary>
        private string _name;

        [Browsable(false)]
        public override bool IsMandatoryToFill { get; set; }

        [DataMember,Browsable(false)]
        public GridAddedPage Grid { get; set; }
        



        [DataMember]
        [DisplayName("Имя элемента управления источника данных")]
        [Category("Проектирование")]
        [Description("Имя элемента управления из которого будет браться значение для подстановки в ячейки данной колонки")]
        public string FieldName 
        {
            get;
            set;
        }

        [DataMember]
        [DisplayName("Имя")]
        [Category("Проектирование")]
        public override String Name 
        {
            // The name is generated on the first read when it is empty and then stored, so later
            // reads return the same value. For example, if new_element_index is 3, the result is
            // "Column_3".
            get 
            {
                if (String.IsNullOrEmpty(_name) )
                    _name = String.Format(TemplateName, new_element_index);

                return _name;
            }
            set 
            {
                // Uniqueness is checked against the sibling columns only when the column is
                // attached to a table. A detached column accepts any name.
                if (Grid != null)
                    nameValidator.Validate(this.Grid.Columns.ToList<BaseControl>(), value, this);
                
                _name = value; 
            }
        }
        
        
        

        [DataMember]
        [Category("Проектирование")]
        [DefaultValue(100)]
        [DisplayName("Ширина столбца")]
        public int WidthColumn
        {
            get { return _widthcolumn; }
            // A value of zero or less is replaced with 100. For example, 0 or -5 stores 100, and 1
            // is kept as is.
            set
            {
                if(value > 0)
                    _widthcolumn = value;
                else
                    _widthcolumn = 100;
            }
        }


        [Browsable(false)]
        protected override String TemplateName { get { return "Column_{0}"; } }
    }
}
