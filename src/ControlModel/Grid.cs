/*
 * Describes the report's grids as data-contract types whose layout properties appear in the
 * designer's property grid. BaseGrid holds the sizes that all grid kinds share. Grid fixes its
 * rows and columns in advance and gives each cell its own type, formula and dictionary.
 * GridAddedRow types whole columns instead and lets the user add rows. MetaGrid stacks several
 * grids whose formulas can refer to one another, and the grid editor controls build their tables,
 * editors and layout from these objects.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace torbetra.Common.ControlModel
{
    /// <summary>
    /// Layout shared by the grids.
    /// </summary>
    [DataContract]
    public class BaseGrid : BaseControl
    {
        [DataMember]
        [DisplayName("Ширина подписи"), Category("Макет")]
        public int WidthCaption { get; set; }

        [DataMember]
        [DisplayName("Ширина таблицы"), Category("Макет")]
        public int WidthGrid { get; set; }

        [DataMember]
        [DisplayName("Расстояние между подписью и таблицей"), Category("Макет")]
        public int Interval { get; set; }

        /// <summary>
        /// Used as the control height of a GridAddedRow table inside a MetaGrid; a Grid table there
        /// is sized from its row count instead, at 21 pixels per row plus 50.
        /// </summary>
        [DataMember]
        [DisplayName("Высота таблицы"), Category("Макет")]
        public int HeightGrid { get; set; }

        /// <summary>
        /// The grid is a table of a MetaGrid.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public bool Meta_Table { get; set; }

        /// <summary>
        /// With these defaults the grid control starts at 106 pixels, which is max(100 caption, 100
        /// button) + 6, whether or not buttons are present. A table inside a MetaGrid gets a
        /// control width of 480 + 100 + 6 + 100 = 686.
        /// </summary>
        public BaseGrid()
        {
            WidthCaption = 100;
            WidthGrid = 480;
            Interval = 6;
            HeightGrid = 200;
        }
    }

    /// <summary>
    /// A grid of fixed rows and columns; each row holds one cell per column.
    /// </summary>
    [DataContract]
    public class Grid : BaseGrid
    {
        /// <summary>
        /// Cells are matched to columns by position: cell i of each row fills table column i, and
        /// an edit in column i is written back to cell i. A row therefore must not hold more cells
        /// than there are columns.
        /// </summary>
        [DataMember]
        public GridRowCollection Rows { get; set; }

        [DataMember]
        public GridColumnCollection Columns { get; set; }

        [DataMember]
        [DisplayName("Автоматическая высота"), Category("Макет")]
        public bool AutoHeight { get; set; }

        public Grid()
        {
            Rows = new GridRowCollection();
            Columns = new GridColumnCollection();
        }

        [Browsable(false)]
        protected override String TemplateName { get { return "Grid_{0}"; } }

        [Browsable(false)]
        protected override string TemplateCaption { get { return "Grid {0}"; } }
    }

    [DataContract]
    public class GridColumn : BaseControl
    {
        [DataMember]
        [DisplayName("Ширина столбца")]
        public int WidthColumn { get; set; }
    }

    [DataContract]
    public class GridRow : BaseControl
    {
        [DataMember]
        public Collection<GridCellItem> Cells { get; set; }

        public GridRow()
        {
            Cells = new Collection<GridCellItem>();
        }
    }

    /// <summary>
    /// A cell of a grid; a cell with a formula is computed from other cells.
    /// </summary>
    [DataContract]
    public class GridCellItem : BaseControl
    {
        /// <summary>
        /// Picks the cell's editor. Label shows the caption read-only; Check, Date, Double and
        /// Integer get matching editors; List offers Source's codes; String gets a text box.
        /// </summary>
        [DataMember]
        public GridCellType Type { get; set; }

        /// <summary>
        /// A non-empty formula makes the cell's editor read-only, so the user cannot type into a
        /// computed cell.
        /// </summary>
        [DataMember]
        [DisplayName("Формула")]
        public string FormulaForCalculating { get; set; }

        /// <summary>
        /// Read only for List cells; when it is null, the list is empty.
        /// </summary>
        [DataMember]
        [TypeConverter(typeof(DictionaryTypeConverter))]
        public DictionaryList Source { get; set; }

        [DataMember]
        public BoolSerializationType boolSerializationType { get; set; }
    }

    [Serializable]
    public class GridRowCollection : Collection<GridRow>
    {
    }

    [Serializable]
    public class GridColumnCollection : Collection<GridColumn>
    {
    }

    /// <summary>
    /// A grid whose rows the user adds and deletes; its columns give each cell's type.
    /// </summary>
    [DataContract]
    public class GridAddedRow : BaseGrid
    {
        /// <summary>
        /// Each column's Name becomes a table column, and its Type picks one editor for the whole
        /// column rather than per cell.
        /// </summary>
        [DataMember]
        public GridAddedRowColumnCollection Columns { get; set; }

        [DataMember]
        [DisplayName("Имя тэга строки"), Category("Сериализация")]
        public string SerializingRowTag { get; set; }

        public GridAddedRow()
        {
            Columns = new GridAddedRowColumnCollection();
            SerializingRowTag = "Row";
        }

        [Browsable(false)]
        protected override String TemplateName { get { return "GridAddedRow_{0}"; } }

        [Browsable(false)]
        protected override string TemplateCaption { get { return "GridAddedRow {0}"; } }
    }

    [DataContract]
    public class GridAddedRowColumn : BaseControl
    {
        [DataMember]
        public GridCellType Type { get; set; }

        [DataMember]
        [TypeConverter(typeof(DictionaryTypeConverter))]
        public DictionaryList Source { get; set; }

        [DataMember]
        public BoolSerializationType boolSerializationType { get; set; }

        [DataMember]
        [DisplayName("Ширина столбца")]
        public int WidthColumn { get; set; }
    }

    [Serializable]
    public class GridAddedRowColumnCollection : Collection<GridAddedRowColumn>
    {
    }

    /// <summary>
    /// Several grids shown together, whose formulas may use each other's cells and columns.
    /// </summary>
    [DataContract]
    public class MetaGrid : BaseGrid
    {
        /// <summary>
        /// The MetaGrid control shows Grid and GridAddedRow tables in order and skips any other
        /// grid kind. All the tables share one CalculationHelper.
        /// </summary>
        [DataMember]
        public TableCollection Tables { get; set; }

        public MetaGrid()
        {
            Tables = new TableCollection();
        }

        [Browsable(false)]
        protected override String TemplateName { get { return "MetaGrid_{0}"; } }

        [Browsable(false)]
        protected override string TemplateCaption { get { return "MetaGrid {0}"; } }
    }

    [Serializable]
    public class TableCollection : Collection<BaseGrid>
    {
    }
}
