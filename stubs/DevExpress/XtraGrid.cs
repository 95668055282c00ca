// Stands in for DevExpress (no registry serves it): the GridControl, its GridView and columns, on Windows Forms.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    // Hosts a WinForms DataGridView bound to the DataSource (a DataTable or DataView), shown through MainView.
    public class GridControl : Control, ISupportInitialize
    {
        private GridView mainView;
        private object dataSource;
        private int initCount;
        private DataTable boundTable;
        private DataRow pendingRow;
        private string pendingField;
        private object pendingValue;

        public GridControl()
        {
            Size = new System.Drawing.Size(300, 200);
            DataGridView grid = DataGridView;
            grid.CellBeginEdit += (s, e) => e.Cancel = mainView == null || mainView.IsCellReadOnly(e.RowIndex, ColumnAt(e.ColumnIndex));
            grid.CellValidating += OnCellValidating;
            grid.CellEndEdit += (s, e) => pendingRow = null;
            grid.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (grid.IsCurrentCellDirty && grid.CurrentCell is DataGridViewCheckBoxCell)
                    grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };
            grid.CurrentCellChanged += (s, e) =>
            {
                if (mainView != null && grid.CurrentCell != null)
                    mainView.focusedRow = grid.CurrentCell.RowIndex;
            };
            grid.DataError += (s, e) => e.ThrowException = false;
            // A cell whose own editor (CustomRowCellEdit) is not its column's gets that editor's cell.
            grid.DataBindingComplete += (s, e) =>
            {
                foreach (DataGridViewRow row in grid.Rows)
                {
                    for (int i = 0; i < row.Cells.Count && mainView != null; i++)
                    {
                        RepositoryItem item = mainView.GetEditor(row.Index, ColumnAt(i));
                        if (item != ColumnAt(i)?.ColumnEdit)
                            row.Cells[i] = GridView.MakeCell(item);
                    }
                }
            };
            Controls.Add(grid);
            MainView = new GridView();
        }

        public DataGridView DataGridView { get; } = new DataGridView
        {
            Dock = DockStyle.Fill,
            AutoGenerateColumns = false,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false
        };

        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                Bind();
            }
        }

        public GridView MainView
        {
            get { return mainView; }
            set
            {
                if (value == mainView)
                    return;
                mainView = value;
                if (value != null)
                    value.grid = this;
                Bind();
            }
        }

        public void BeginInit() => initCount++;

        public void EndInit()
        {
            if (initCount > 0 && --initCount == 0)
                Bind();
        }

        internal void Bind()
        {
            if (initCount > 0)
                return;
            DataGridView.DataSource = null;
            if (boundTable != null)
                boundTable.ColumnChanging -= OnColumnChanging;
            boundTable = dataSource is DataView ? ((DataView)dataSource).Table : dataSource as DataTable;
            if (boundTable != null)
                boundTable.ColumnChanging += OnColumnChanging;
            if (mainView == null)
                return;
            mainView.CreateColumns();
            DataGridView.DataSource = dataSource;
        }

        private GridColumn ColumnAt(int index) => index >= 0 && index < DataGridView.Columns.Count ? DataGridView.Columns[index].Tag as GridColumn : null;

        // A user's commit in the DataGridView goes through the view, which writes the row itself;
        // the DataGridView's own write of that cell which follows is then made to keep what the view wrote.
        private void OnCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            GridColumn column = ColumnAt(e.ColumnIndex);
            DataRow row = mainView == null ? null : mainView.GetDataRow(e.RowIndex);
            if (!DataGridView.IsCurrentCellInEditMode || column == null || row == null || !row.Table.Columns.Contains(column.FieldName))
                return;
            pendingRow = null;
            object value = e.FormattedValue as string == string.Empty ? null : e.FormattedValue;
            Type type = row.Table.Columns[column.FieldName].DataType;
            try
            {
                if (value != null && !(value is DBNull) && !type.IsInstanceOfType(value))
                    value = Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
                mainView.CommitByUser(e.RowIndex, column, value);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                // Not a value of the column's type or its editor's: the cell keeps its value.
            }
            pendingRow = row;
            pendingField = column.FieldName;
            pendingValue = row[column.FieldName];
        }

        private void OnColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            if (e.Row == pendingRow && e.Column.ColumnName == pendingField)
                e.ProposedValue = pendingValue;
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
    }

    public class GridColumn
    {
        private string fieldName;
        private string caption;
        private bool visible = true;
        /// <summary>
        /// A new column starts visible with VisibleIndex 0 in this stub, unlike DevExpress, where a
        /// column added in code stays hidden (VisibleIndex -1) until it is made visible.
        /// </summary>
        private int visibleIndex;
        private int width = 75;
        private RepositoryItem columnEdit;

        public string Name { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public GridView View { get; internal set; }

        public string FieldName
        {
            get { return fieldName; }
            set { Set(ref fieldName, value); }
        }

        public string Caption
        {
            get { return caption; }
            set { Set(ref caption, value); }
        }

        public bool Visible
        {
            get { return visible; }
            set { Set(ref visible, value); }
        }

        public int VisibleIndex
        {
            get { return visibleIndex; }
            set { Set(ref visibleIndex, value); }
        }

        public int Width
        {
            get { return width; }
            set { Set(ref width, value); }
        }

        public RepositoryItem ColumnEdit
        {
            get { return columnEdit; }
            set { Set(ref columnEdit, value); }
        }

        // The DataGridView's column follows what it shows of this one.
        private void Set<T>(ref T field, T value)
        {
            field = value;
            View?.RefreshColumns();
        }
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);

        public GridColumn AddField(string fieldName)
        {
            // AddField gives a visible column here, unlike DevExpress, where AddField adds a
            // hidden column and AddVisible adds a shown one.
            GridColumn column = new GridColumn { FieldName = fieldName, Name = fieldName, VisibleIndex = Count };
            Add(column);
            return column;
        }

        public GridColumn ColumnByFieldName(string fieldName)
        {
            foreach (GridColumn column in this)
            {
                if (column.FieldName == fieldName)
                    return column;
            }
            return null;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
        {
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class InitNewRowEventArgs : EventArgs
    {
        public InitNewRowEventArgs(int rowHandle) => RowHandle = rowHandle;

        public int RowHandle { get; }
    }

    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class CustomRowCellEditEventArgs : EventArgs
    {
        public CustomRowCellEditEventArgs(int rowHandle, GridColumn column)
        {
            RowHandle = rowHandle;
            Column = column;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }

    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    public class GridOptionsView
    {
        /// <summary>
        /// Only stored in this stub, which draws no group panel and groups nothing, unlike
        /// DevExpress, where true (the default) shows the panel for grouping rows by column.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;
    }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }

    // Row handles are indexes into the data's DataView, the order the DataGridView shows.
    public class GridView
    {
        internal GridControl grid;
        internal int focusedRow;
        private bool autoColumns;
        private bool creatingColumns;

        public event CellValueChangedEventHandler CellValueChanged;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event InitNewRowEventHandler InitNewRow;
        public GridView() => Columns.CollectionChanged += OnColumnsChanged;

        public GridView(GridControl grid) : this()
        {
            if (grid != null)
                grid.MainView = this;
        }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        /// <summary>
        /// Only a DataTable or DataView source gives rows in this stub, so RowCount is 0 for any
        /// other source, unlike DevExpress, which also reads lists and other binding sources.
        /// </summary>
        public int RowCount => Data == null ? 0 : Data.Count;

        public int FocusedRowHandle
        {
            // With no rows this stub gives -1, unlike DevExpress, which gives
            // GridControl.InvalidRowHandle.
            get { return RowCount == 0 ? -1 : Math.Min(focusedRow, RowCount - 1); }
            set
            {
                focusedRow = value;
                DataGridView view = grid?.DataGridView;
                if (view == null || value < 0 || value >= view.Rows.Count)
                    return;
                foreach (DataGridViewCell cell in view.Rows[value].Cells)
                {
                    if (cell.Visible)
                    {
                        view.CurrentCell = cell;
                        break;
                    }
                }
            }
        }

        private DataView Data
        {
            get
            {
                object source = grid?.DataSource;
                return source is DataTable ? ((DataTable)source).DefaultView : source as DataView;
            }
        }

        public DataRow GetDataRow(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount ? Data[rowHandle].Row : null;
        public object GetRowCellValue(int rowHandle, GridColumn column) => column == null ? null : GetRowCellValue(rowHandle, column.FieldName);

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            DataRow row = GetDataRow(rowHandle);
            return row == null || fieldName == null || !row.Table.Columns.Contains(fieldName) ? null : row[fieldName];
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            DataRow row = GetDataRow(rowHandle);
            if (row == null || fieldName == null || !row.Table.Columns.Contains(fieldName))
                return;
            row[fieldName] = value ?? DBNull.Value;
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, Columns.ColumnByFieldName(fieldName), row[fieldName]));
        }

        // Does what a user's commit of the value in that cell does.
        public void SetCellByUser(int rowHandle, string fieldName, object value) => CommitByUser(rowHandle, Columns.ColumnByFieldName(fieldName), value);

        /// <summary>
        /// This stub adds the row to the table at once and passes its ordinary handle to
        /// InitNewRow, unlike DevExpress, which focuses a new-item row
        /// (GridControl.NewItemRowHandle) whose data reaches the source only when that row is
        /// committed.
        /// </summary>
        public void AddNewRow()
        {
            DataView data = Data;
            if (data == null)
                return;
            DataRow row = data.Table.NewRow();
            data.Table.Rows.Add(row);
            int handle = data.Count - 1;
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i].Row == row)
                    handle = i;
            }
            FocusedRowHandle = handle;
            InitNewRow?.Invoke(this, new InitNewRowEventArgs(handle));
        }

        public void DeleteRow(int rowHandle)
        {
            DataRow row = GetDataRow(rowHandle);
            if (row != null)
                row.Table.Rows.Remove(row);
        }

        internal bool IsCellReadOnly(int rowHandle, GridColumn column)
        {
            if (column == null || !OptionsBehavior.Editable || !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly)
                return true;
            RepositoryItem item = GetEditor(rowHandle, column);
            return item != null && item.ReadOnly;
        }

        // The editor of a cell: the item CustomRowCellEdit gives, else the column's ColumnEdit.
        internal RepositoryItem GetEditor(int rowHandle, GridColumn column)
        {
            if (column == null)
                return null;
            CustomRowCellEditEventArgs e = new CustomRowCellEditEventArgs(rowHandle, column);
            CustomRowCellEdit?.Invoke(this, e);
            return e.RepositoryItem ?? column.ColumnEdit;
        }

        // The text read as the editor reads it (a FormatException when it reads none), the editor's
        // EditValueChanging (Cancel refuses the value), the write, EditValueChanged, then CellValueChanged.
        internal void CommitByUser(int rowHandle, GridColumn column, object value)
        {
            DataRow row = GetDataRow(rowHandle);
            if (row == null || IsCellReadOnly(rowHandle, column) || !row.Table.Columns.Contains(column.FieldName))
                return;
            RepositoryItem item = GetEditor(rowHandle, column);
            if (value is string && item != null)
                value = item.ParseText((string)value);
            object old = row[column.FieldName];
            if (Equals(old, value ?? DBNull.Value))
                return;
            ChangingEventArgs e = new ChangingEventArgs(old, value);
            if (item != null && !item.RaiseEditValueChanging(this, e))
                return;
            row[column.FieldName] = e.NewValue ?? DBNull.Value;
            item?.RaiseEditValueChanged(this);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, row[column.FieldName]));
        }

        // The DataGridView cell that edits as the item does: a check box, a drop-down of the combo box's items, else a text box.
        internal static DataGridViewCell MakeCell(RepositoryItem item)
        {
            if (item is RepositoryItemCheckEdit)
                return new DataGridViewCheckBoxCell();
            if (!(item is RepositoryItemComboBox))
                return new DataGridViewTextBoxCell() { Style = { Format = item is RepositoryItemDateEdit ? "d" : string.Empty } };
            DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell() { DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox };
            cell.Items.AddRange(((RepositoryItemComboBox)item).Items.ToArray());
            return cell;
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (GridColumn column in Columns)
                column.View = this;
            if (!creatingColumns)
                autoColumns = false;
            RefreshColumns();
        }

        internal void RefreshColumns()
        {
            if (!creatingColumns && grid != null && grid.MainView == this)
                grid.Bind();
        }

        // Makes a column per data column (kept while its field stays) unless columns came from code,
        // then the DataGridView's columns for the visible ones in VisibleIndex order.
        internal void CreateColumns()
        {
            DataView data = Data;
            creatingColumns = true;
            if (data != null && (autoColumns || Columns.Count == 0))
            {
                for (int i = Columns.Count - 1; i >= 0; i--)
                {
                    if (!data.Table.Columns.Contains(Columns[i].FieldName))
                        Columns.RemoveAt(i);
                }
                foreach (DataColumn dataColumn in data.Table.Columns)
                {
                    if (Columns.ColumnByFieldName(dataColumn.ColumnName) == null)
                        Columns.AddField(dataColumn.ColumnName);
                }
                autoColumns = true;
            }
            creatingColumns = false;
            DataGridView view = grid.DataGridView;
            view.Columns.Clear();
            foreach (GridColumn column in Columns.Where(c => c.Visible && c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex))
            {
                DataGridViewColumn viewColumn = new DataGridViewColumn(MakeCell(column.ColumnEdit));
                viewColumn.Tag = column;
                viewColumn.Name = column.FieldName;
                viewColumn.DataPropertyName = column.FieldName;
                viewColumn.HeaderText = column.Caption ?? column.FieldName;
                viewColumn.Width = Math.Max(20, column.Width);
                viewColumn.ReadOnly = !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly
                    || column.ColumnEdit != null && column.ColumnEdit.ReadOnly;
                view.Columns.Add(viewColumn);
            }
        }
    }
}
