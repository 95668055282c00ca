using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList.Nodes;
using torbetra.Common.ControlModel;

namespace torbetra.Common.Control
{
    /// <summary>
    /// Base of the grid editors: the caption on the left, the grid control after it.
    /// </summary>
    public class torbetraGridBase : XtraUserControl
    {
        public GridControl gc = new GridControl();
        public GridView gv;
        protected Label caption = new Label();
        protected DataTable dt;

        public torbetraGridBase()
        {
            gv = gc.MainView;
            caption.AutoSize = false;
            caption.Height = 40;
            gc.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom;
            Controls.Add(caption);
            Controls.Add(gc);
        }

        protected void Configure(BaseGrid grid, IEnumerable<string> columns)
        {
            Name = grid.Name;
            caption.Text = grid.Caption;
            caption.Width = grid.WidthCaption;
            // The grid stands right of the caption and of the buttons below it.
            gc.Left = Controls.OfType<SimpleButton>().Select(b => b.Width).Concat(new[] { grid.WidthCaption }).Max() + grid.Interval;
            gc.Height = Height;
            dt = new DataTable(grid.Name);
            foreach (string column in columns)
                dt.Columns.Add(column, typeof(object));
        }

        /// <summary>
        /// Adds the add and delete buttons below the caption.
        /// </summary>
        protected void AddButtons(string add, EventHandler onAdd, string delete, EventHandler onDelete)
        {
            SimpleButton btnAdd = new SimpleButton() { Text = add, Width = 100, Top = caption.Bottom };
            SimpleButton btnDelete = new SimpleButton() { Text = delete, Width = 100, Top = btnAdd.Bottom + 2 };
            btnAdd.Click += onAdd;
            btnDelete.Click += onDelete;
            Controls.Add(btnAdd);
            Controls.Add(btnDelete);
        }

        /// <summary>
        /// The editor of a cell of the given type; a list cell offers its dictionary's codes.
        /// </summary>
        public static RepositoryItem CreateEditor(GridCellType type, DictionaryList source)
        {
            switch (type)
            {
                case GridCellType.Check:
                    return new RepositoryItemCheckEdit();
                case GridCellType.Date:
                    return new RepositoryItemDateEdit();
                case GridCellType.Double:
                    return new RepositoryItemSpinEdit() { IsFloatValue = true };
                case GridCellType.Integer:
                    return new RepositoryItemSpinEdit() { IsFloatValue = false };
                case GridCellType.List:
                    RepositoryItemComboBox combo = new RepositoryItemComboBox();
                    if (source != null)
                        combo.Items.AddRange(source.Items.Select(i => (object)i.Code).ToArray());
                    return combo;
                default:
                    return new RepositoryItemTextEdit() { ReadOnly = type == GridCellType.Label };
            }
        }
    }

    /// <summary>
    /// A grid of fixed cells; entering a number recomputes the formula cells.
    /// </summary>
    public class torbetraGrid : torbetraGridBase
    {
        private RepositoryItem[][] editors;

        public CalculationHelper CalculationHelper { get; set; }

        public event EventHandler ChangeCell;

        public void Configure(Grid grid)
        {
            Configure(grid, new CalculationHelper());
        }

        /// <summary>
        /// Shows the grid's cells (a label cell shows its caption) and keeps the model's cells in
        /// step with the table; the helper may be shared with the other tables of a MetaGrid.
        /// </summary>
        public void Configure(Grid grid, CalculationHelper helper)
        {
            Configure(grid, grid.Columns.Select(c => c.Name));
            CalculationHelper = helper;
            foreach (GridRow row in grid.Rows)
                dt.Rows.Add(row.Cells.Select(c => c.Type == GridCellType.Label ? c.Caption : c.EditValue ?? DBNull.Value).ToArray());
            gc.DataSource = dt;
            foreach (ControlModel.GridColumn column in grid.Columns)
                gv.Columns[column.Name].Caption = column.Caption;
            helper.AddToCollection(grid, dt);
            editors = grid.Rows.Select(r => r.Cells.Select(c =>
            {
                RepositoryItem editor = CreateEditor(c.Type, c.Source);
                editor.ReadOnly |= !string.IsNullOrEmpty(c.FormulaForCalculating);
                helper.SetEvent(editor, c);
                return editor;
            }).ToArray()).ToArray();
            gv.CustomRowCellEdit += (s, e) => e.RepositoryItem = editors[e.RowHandle][dt.Columns[e.Column.FieldName].Ordinal];
            dt.ColumnChanged += (s, e) => grid.Rows[dt.Rows.IndexOf(e.Row)].Cells[e.Column.Ordinal].EditValue = e.ProposedValue == DBNull.Value ? null : e.ProposedValue;
            gv.CellValueChanged += (s, e) =>
            {
                if (ChangeCell != null)
                    ChangeCell(this, e);
            };
        }
    }

    /// <summary>
    /// A grid whose rows the user adds and deletes; its numeric columns feed column formulas.
    /// </summary>
    public class torbetraGridAddedRow : torbetraGridBase
    {
        private GridAddedRow grid;

        public CalculationHelper CalculationHelper { get; set; }

        public event EventHandler ChangeCell;

        public torbetraGridAddedRow()
        {
            AddButtons("Добавить строку", (s, e) => AddRow(), "Удалить строку", (s, e) => DeleteRow(gv.FocusedRowHandle));
        }

        public void Configure(GridAddedRow grid)
        {
            Configure(grid, new CalculationHelper());
        }

        public void Configure(GridAddedRow grid, CalculationHelper helper)
        {
            this.grid = grid;
            Configure(grid, grid.Columns.Select(c => c.Name));
            CalculationHelper = helper;
            gc.DataSource = dt;
            helper.AddToCollection(grid, dt);
            foreach (GridAddedRowColumn column in grid.Columns)
            {
                gv.Columns[column.Name].Caption = column.Caption;
                gv.Columns[column.Name].ColumnEdit = CreateEditor(column.Type, column.Source);
                helper.SetEvent(gv.Columns[column.Name].ColumnEdit, column);
            }
            gv.CellValueChanged += (s, e) =>
            {
                helper.UpdateTotal(e.Column.FieldName, e);
                RaiseChangeCell();
            };
        }

        public void AddRow()
        {
            gv.AddNewRow();
            RaiseChangeCell();
        }

        /// <summary>
        /// Deletes the row and recomputes the formulas over the columns.
        /// </summary>
        public void DeleteRow(int rowHandle)
        {
            if (rowHandle < 0 || rowHandle >= dt.Rows.Count)
                return;
            gv.DeleteRow(rowHandle);
            foreach (GridAddedRowColumn column in grid.Columns)
                CalculationHelper.UpdateTotal(column.Name, null);
            RaiseChangeCell();
        }

        private void RaiseChangeCell()
        {
            if (ChangeCell != null)
                ChangeCell(this, EventArgs.Empty);
        }
    }

    public delegate void torbetraGridAddedPageChangeEventHandler(object sender, torbetraGridAddedPageChange e);

    public class torbetraGridAddedPageChange : EventArgs
    {
        public Page page { get; set; }
        public ChangeType changeType { get; set; }
    }

    /// <summary>
    /// A grid with a row per repeated page: each page is a copy of the grid's first page whose
    /// names get a "$" postfix; a field named as a column's FieldName fills its row.
    /// </summary>
    public class torbetraGridAddedPage : torbetraGridBase
    {
        private GridAddedPage grid;
        private int index;

        /// <summary>
        /// The tree node under which the pages' nodes stand.
        /// </summary>
        public TreeListNode tlParent { get; set; }

        public event torbetraGridAddedPageChangeEventHandler PageChanged;

        public torbetraGridAddedPage()
        {
            AddButtons("Добавить лист", (s, e) => NewPage(), "Удалить лист", (s, e) => DeletePage(gv.FocusedRowHandle));
        }

        public void Configure(GridAddedPage grid)
        {
            this.grid = grid;
            Configure(grid, grid.Columns.Select(c => c.FieldName));
            for (int i = 1; i < grid.Children.Count; i++)
            {
                DataRow row = dt.Rows.Add();
                grid.Children[i].Tag = row;
            }
            gc.DataSource = dt;
            foreach (GridAddedPageColumn column in grid.Columns)
            {
                gv.Columns[column.FieldName].Caption = column.Caption;
                gv.Columns[column.FieldName].OptionsColumn.AllowEdit = false;
            }
            index = grid.Children.Count;
        }

        /// <summary>
        /// Adds a copy of the first page with its row; the copy keeps the serializing tags of the
        /// names it copies.
        /// </summary>
        public Page NewPage()
        {
            Page page = (Page)grid.Children[0].Clone();
            string postfix = "$" + index++;
            ReportUtils.DoAction(new List<BaseControl>() { page }, c =>
            {
                c.SerializingTag = c.SerializingTag;
                c.Name = c.Name + postfix;
            });
            page.Tag = dt.Rows.Add();
            grid.AddChildren(page, grid.Root);
            if (tlParent != null)
                tlParent.Expanded = true;
            RaisePageChanged(page, ChangeType.Add);
            return page;
        }

        /// <summary>
        /// Deletes the page of the row with its row.
        /// </summary>
        public void DeletePage(int rowHandle)
        {
            if (rowHandle < 0 || rowHandle >= dt.Rows.Count)
                return;
            Page page = grid.Children[rowHandle + 1] as Page;
            dt.Rows.RemoveAt(rowHandle);
            page.Remove();
            RaisePageChanged(page, ChangeType.Remove);
        }

        private void RaisePageChanged(Page page, ChangeType changeType)
        {
            if (PageChanged != null)
                PageChanged(this, new torbetraGridAddedPageChange() { page = page, changeType = changeType });
        }
    }

    /// <summary>
    /// The tables of a MetaGrid one below the other, sharing one CalculationHelper so that a
    /// formula may use another table's cells and columns.
    /// </summary>
    public class torbetraMetaGrid : XtraUserControl
    {
        public CalculationHelper CalculationHelper { get; private set; }

        public void Configure(MetaGrid grid)
        {
            Name = grid.Name;
            CalculationHelper = new CalculationHelper();
            int top = 0;
            foreach (BaseGrid table in grid.Tables)
            {
                XtraUserControl editor = null;
                if (table is Grid)
                {
                    torbetraGrid g = new torbetraGrid() { Height = (table as Grid).Rows.Count * 21 + 50 };
                    g.Configure(table as Grid, CalculationHelper);
                    editor = g;
                }
                else if (table is GridAddedRow)
                {
                    torbetraGridAddedRow g = new torbetraGridAddedRow() { Height = table.HeightGrid };
                    g.Configure(table as GridAddedRow, CalculationHelper);
                    editor = g;
                }
                if (editor == null)
                    continue;
                (editor as torbetraGridBase).gc.Width = table.WidthGrid;
                editor.Width = table.WidthGrid + table.WidthCaption + table.Interval + 100;
                editor.Top = top;
                Controls.Add(editor);
                top += editor.Height + 4;
            }
            Height = top;
        }
    }
}
