/*
 * Finds duplicate names among grid cells, rows and columns in a report. Operation first flattens
 * the report's control tree into the shared controls list. It then walks that list backwards and
 * records a TableItem for each cell of a plain Grid, and for the columns, rows and cells of tables
 * inside a MetaGrid. Finally it compares every pair of items and concatenates the text of each
 * duplicate. Both controls and list persist between calls and are cleared at the start of each
 * Operation.
 */
using System.Collections.Generic;

namespace torbetra.Common.ControlModel.Validator
{
    public class CellValidator
    {
        Report Report;
        List<TableItem> list = new List<TableItem>();
        public List<BaseControl> controls = new List<BaseControl>();

        public CellValidator(Report report)
        {
            this.Report = report;
        }

        /// <summary>
        /// Children are collected depth-first, and a nested control's descendants are added before
        /// the control itself. A null page adds nothing.
        /// </summary>
        public void GetChildren(Page p)
        {
            if (p == null)
            {
                return;
            }
            else
            {
                foreach (BaseControl c in p.Children)
                {
                    if (c is Page)
                    {
                        GetChildren(c as Page);
                    }
                    if (c is MetaConrol)
                    {
                        GetChildrenMetaControl(c as MetaConrol);
                    }
                    controls.Add(c);
                }
            }
        }

        /// <summary>
        /// Recurses the same way as GetChildren. The meta control must not be null, because its
        /// Children is read directly.
        /// </summary>
        public void GetChildrenMetaControl(MetaConrol p)
        {
            foreach (BaseControl c in p.Children)
            {
                if (c is Page)
                {
                    GetChildren(c as Page);
                }
                if (c is MetaConrol)
                {
                    GetChildrenMetaControl(c as MetaConrol);
                }
                controls.Add(c);
            }
        }

        public string Operation(Report report)
        {
            // Both lists are fields, so without clearing them the results of earlier calls would
            // pile up.
            controls.Clear();
            GetChildren(report);
            list.Clear();
            // Descendants were added before their containers, so walking backwards reaches
            // containers before their contents.
            for (int i = controls.Count - 1; i >= 0; i--)
            {
               
                if (controls[i] is Grid)
                {
                    GetGridCell(controls[i] as Grid);
                }

                if (controls[i] is MetaGrid)
                {
                    TableCollection tables = (controls[i] as MetaGrid).Tables;
                    // A Grid inside a MetaGrid contributes its columns, rows and cells. A
                    // GridAddedRow contributes only its columns.
                    foreach (BaseGrid t in tables)
                    {
                        if (t is Grid)
                        {
                            GetMetaGridCell(t as Grid, controls[i] as MetaGrid);
                        }

                        if(t is GridAddedRow)
                        {
                            GetMetaGridAddedRowCell(t as GridAddedRow, controls[i] as MetaGrid);
                        }
                    }
                }
            }
            string msg = string.Empty;
            // Every ordered pair with i different from j is compared, so a name shared by two
            // items is appended twice, once from each side. The first rule finds plain-grid items
            // with the same name in the same grid. The second rule finds items with the same name
            // anywhere in the same MetaGrid. For example, a column X in Grid A and a column X in
            // GridAddedRow B, both under MetaGrid M, give two entries.
            for (int i = 0; i < list.Count; i++)
            {
                for (int j = 0; j < list.Count; j++)
                {
                    if((list[i].Name == list[j].Name && list[i].ParentName == list[j].ParentName && list[i].GridControl == "Grid" && list[j].GridControl == "Grid" && i != j && !list[j].MetaTable))
                    {
                        msg += list[i].ToString();
                    }
                    if (list[i].Name == list[j].Name && list[i].MetaTableName == list[j].MetaTableName && i != j && list[j].MetaTable)
                    {
                        msg += list[i].ToString();
                    }
                }
            }
            // The result is an empty string when there are no duplicates.
            return msg;
        }

        /// <summary>
        /// Only cells are recorded, with MetaTable false and an empty meta name, so only the first
        /// comparison rule can match them.
        /// </summary>
        public void GetGridCell(Grid grid)
        {
            foreach (GridRow r in grid.Rows)
            {
                for (int i = 0; i < r.Cells.Count; i++)
                {
                    list.Add(new TableItem(r.Cells[i].Name, grid.Name , 
                        "ячейка", "Grid", false, ""));
                }
            }
        }

        public void GetMetaGridCell(Grid grid, MetaGrid parent)
        {
            GridColumnCollection cols = grid.Columns;
            for (int i = 0; i < cols.Count; i++)
            {
                list.Add(new TableItem(cols[i].Name, grid.Name, "колонка", "Grid", true, parent.Name));
            }

            GridRowCollection rows = grid.Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                list.Add(new TableItem(rows[i].Name, grid.Name,
                        "строка","Grid", true, parent.Name));
            }

            foreach (GridRow r in grid.Rows)
            {
                for (int i = 0; i < r.Cells.Count; i++)
                {
                    list.Add(new TableItem(r.Cells[i].Name, grid.Name,
                        "ячейка", "Grid", true, parent.Name));
                }
            }
        }

        public void GetMetaGridAddedRowCell(GridAddedRow grid, MetaGrid parent)
        {
            GridAddedRowColumnCollection cols = grid.Columns;
            for (int i = 0; i < cols.Count; i++)
            {
                list.Add(new TableItem(cols[i].Name, grid.Name,
                    "колонка", "GridAddedRow",true, parent.Name));
            }
        }
    }
}
