/*
 * Evaluates spreadsheet-like formulas over registered grids. Registration indexes cells, numeric
 * added-row columns and formula cells by name, and stores each formula in expanded form, where a
 * range call has become cell names joined by '+'. CalculateFormula runs 40 regex patterns through
 * RegexReplace, which hands each sum, avg, count, min or max call to CalcRange; ReplaceCells then
 * swaps the remaining names for cell values, and RecalcCellValue evaluates the text with NCalc.
 * Edits reach UpdateTotal through the SetEvent handlers; it recalculates each formula naming the
 * changed cell or column, and SetCellValue writes the result into the grid's DataTable and
 * cascades further.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using torbetra.Common.ControlModel;
using System.Text.RegularExpressions;
using System.Collections;

namespace torbetra.Common
{
    public class CalculationHelper
    {
        /// <summary>
        /// Every cell of every registered Grid, keyed by name; names must be unique across all
        /// grids, because Dictionary.Add throws on a repeated key.
        /// </summary>
        public Dictionary<String, GridCellItem> Cells = new Dictionary<String, GridCellItem>();
        /// <summary>
        /// Only Double and Integer columns of GridAddedRow grids are kept here, so a column of any
        /// other type counts as unknown in CheckFormula and CalcRange.
        /// </summary>
        public Dictionary<String, GridAddedRowColumn> Columns = new Dictionary<string, GridAddedRowColumn>();
        /// <summary>
        /// Each formula cell mapped to its expanded formula; because a range call has already
        /// become the names of the cells it covers, UpdateTotal finds the formula when any covered
        /// cell changes.
        /// </summary>
        public Dictionary<GridCellItem, String> Formulas = new Dictionary<GridCellItem, String>();

        /// <summary>
        /// Maps each registered grid to its DataTable; SetCellValue and CalcRange walk it to find
        /// the grid holding a cell or column, and the value is null for a grid that CheckFormula
        /// registered.
        /// </summary>
        public Hashtable Grid2DT = new Hashtable();

        /// <summary>
        /// A name is one letter from a-z, A-Z, а-я or А-Я followed by such letters, digits or
        /// underscores; OnlyObjectName and RangeName anchor it as a single name or as a name:name
        /// range.
        /// </summary>
        private static string ObjectName = @"[a-zA-Zа-яА-Я]{1}[a-zA-Zа-яА-Я0-9_]*";
        private static string OnlyObjectName = String.Format("^{0}$", ObjectName);
        private static string RangeName = String.Format("^{0}:{0}$", ObjectName);

        /// <summary>
        /// What may stand before and after a function call in the patterns: the start or end of the
        /// text, or one whitespace, operator or closing-bracket character.
        /// </summary>
        private readonly string[] begin_chars = new string[] { "^", @"[\s+\-*/)]{1}" };
        private readonly string[] end_chars = new string[] { "$", @"[\s+\-*/)]{1}" };
        private readonly string[] funcs = new string[] { "sum", "avg", "count", "min", "max" };
        /// <summary>
        /// The two argument forms, one name or two names joined by a colon; {0} is later filled
        /// with ObjectName.
        /// </summary>
        private readonly string[] func_value = new string[] { @"({0})", @"({0}):({0})" };

        #region public methods
        public CalculationHelper()
        { }

        /// <summary>
        /// Indexes every grid key of the given table, and that same table becomes Grid2DT, so later
        /// AddToCollection calls also add to the caller's Hashtable.
        /// </summary>
        public CalculationHelper(Hashtable Grid2DT)
        {
            this.Grid2DT = Grid2DT;
            foreach(DictionaryEntry de in Grid2DT)
            {
                this.GetAllCellsAndColumns(de.Key as BaseGrid, this.Cells, this.Columns, this.Formulas);
            }
        }

        /// <summary>
        /// The grid goes into Grid2DT before indexing, because expanding a range formula during
        /// indexing searches Grid2DT for the grid that holds the range's cells. Registering the
        /// same grid twice adds its names again, and Dictionary.Add rejects them with an exception.
        /// </summary>
        public void AddToCollection(BaseGrid baseGrid, DataTable dt)
        {
            Grid2DT[baseGrid] = dt;
            this.GetAllCellsAndColumns(baseGrid, this.Cells, this.Columns, this.Formulas);
        }


        /// <summary>
        /// Returns true for a null or empty formula. Otherwise it expands the formula and accepts
        /// it only if every name left belongs to exactly one of Cells and Columns, showing a
        /// message and returning false at the first name that does not.
        /// </summary>
        public Boolean CheckFormula(String formula, Grid Grid)
        {
            if ((formula ?? String.Empty) == String.Empty) return true;
            try{
                // Adding a grid not yet registered may throw on duplicate names; the message is
                // shown and the formula rejected. A registered grid keeps its DataTable.
                if (!Grid2DT.ContainsKey(Grid))
                    this.AddToCollection(Grid, null);
            }
            catch(Exception ex){
                MessageBox.Show(ex.Message.ToString()); return false;
            }

            // A matched call on a single name becomes that name, and a matched range call becomes
            // its cell names joined by '+', so each token checked below is a bare name.
            string ExpandedFormula = CalculateFormula(formula, true);

            // Function names from calls the patterns did not match are dropped, and splitting on
            // brackets, operators and ':' leaves the bare names; for example "max(A:B)*C" yields
            // A, B and C.
            string[] arr = ExpandedFormula.Replace("sum(", "(")
                                          .Replace("avg(", "(")
                                          .Replace("min(", "(")
                                          .Replace("max(", "(")
                                          .Replace("count(", "(").Split(new char[] { '(', ')', '*', '/', '+', '-', ':' });
            
            foreach (string str in arr)
            {
                string _str = str.Trim();
                if (_str == String.Empty) continue;
                // A name present both as a cell and as a column is rejected as ambiguous.
                if (this.Cells.Keys.Contains(_str) && this.Columns.Keys.Contains(_str))
                {
                    MessageBox.Show("Неоднозначное имя ячейки/колонки в формуле");
                    return false;
                }
                if (!this.Cells.Keys.Contains(_str) && !this.Columns.Keys.Contains(_str))
                {
                    MessageBox.Show("Имя ячейки/колонки в формуле не существует в таблице");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fills the dictionaries passed in and walks MetaGrid tables recursively. A GridAddedRow
        /// contributes only its numeric columns, while a Grid contributes all of its cells plus the
        /// expanded formula of each cell that has one.
        /// </summary>
        public void GetAllCellsAndColumns(BaseGrid Grid, Dictionary<String, GridCellItem> Cells, Dictionary<String, GridAddedRowColumn> Columns, Dictionary<GridCellItem, String> Formulas)
        {
            if (Grid is MetaGrid)
            {
                foreach (BaseGrid bg in (Grid as MetaGrid).Tables) GetAllCellsAndColumns(bg, Cells, Columns, Formulas);
            }
            else if (Grid is GridAddedRow)
            {
                GridAddedRow Grd = ((Grid as GridAddedRow));
                foreach (GridAddedRowColumn col in Grd.Columns)
                {
                    if (col.Type == GridCellType.Double || col.Type == GridCellType.Integer)
                        Columns.Add(col.Name, col);
                }
            }
            else if (Grid is Grid)
            {
                Grid Grd = ((Grid as Grid));
                foreach (GridRow r in Grd.Rows)
                {
                    foreach (GridCellItem cell in r.Cells)
                    {
                        Cells.Add(cell.Name, cell);
                        // Expansion resolves range ends through this.Cells, so those cells must
                        // already be indexed, either from an earlier grid or from an earlier row
                        // or cell of this one.
                        if ((cell.FormulaForCalculating ?? String.Empty) != String.Empty)
                            Formulas.Add(cell, CalculateFormula(cell.FormulaForCalculating, true));
                    }
                }
            }
        }


        /// <summary>
        /// Writes the value into the DataTable of the first registered Grid that contains the cell,
        /// at the same row index and at the cell's position in its row; for example, the third cell
        /// of the second row goes to Rows[1][2]. It then cascades through UpdateTotal. A cell found
        /// in no Grid is ignored, and the DataTable must have a row and column at that position.
        /// </summary>
        public void SetCellValue(GridCellItem cell, Decimal value)
        {
            foreach (DictionaryEntry de in this.Grid2DT)
            {
                if (de.Key is Grid)
                {
                    Grid grd = de.Key as Grid;
                    foreach (GridRow r in grd.Rows)
                    {
                        if (r.Cells.IndexOf(cell) >= 0)
                        {
                            Int32 actual_row_index = grd.Rows.IndexOf(r);
                            (de.Value as DataTable).Rows[actual_row_index][r.Cells.IndexOf(cell)] = value;
                            this.UpdateTotal(cell, null);
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Accepts either a cell, whose Name is used, or a column name passed as a string; any
        /// other sender is ignored. RecalcCellValue writes back through SetCellValue, which calls
        /// this method again for the recalculated cell, so dependent formulas update in chains.
        /// </summary>
        public void UpdateTotal(Object sender, EventArgs e)
        {
            String cell_name = "";
            if (sender is GridCellItem)
                cell_name = (sender as GridCellItem).Name;
            else if (sender is string)
                cell_name = sender as string;
            else return;

            foreach (KeyValuePair<GridCellItem, String> frm in Formulas)
            {
                // Whole names only, so A1 does not match formulas holding A10.
                if (Regex.IsMatch(frm.Value, @"\b" + Regex.Escape(cell_name.Trim()) + @"\b"))
                {
                    RecalcCellValue(frm.Key);
                }
            }
        }
        public void RecalcCellValue(GridCellItem cell)
        {
            // Gets the formula with cells replaced by numbers; "NaN" or empty leaves the cell
            // value unevaluated, else the cell holds the number that formulas over it read.
            cell.EditValue = CalculateFormula(cell.FormulaForCalculating);
            if (cell.EditValue.ToString() != "NaN" && cell.EditValue.ToString() != "")
            {
                // Commas become dots before NCalc parses the text, since values written by
                // ReplaceCells may contain a comma; a result that decimal.TryParse cannot read
                // leaves ev_result at 0.
                var ev = new NCalc.Expression(cell.EditValue.ToString().Replace(',', '.')).Evaluate().ToString();
                decimal ev_result = 0; decimal.TryParse(ev, out ev_result);
                cell.EditValue = ev_result;
                // Writing through SetCellValue stores the value in the DataTable and recalculates
                // the formulas that depend on this cell.
                this.SetCellValue(cell, ev_result);
            }
        }
        
        #endregion


        /// <summary>
        /// Builds 2 x 5 x 2 x 2 = 40 patterns, one per start, function, argument form and end, and
        /// applies each in turn.
        /// </summary>
        private string CalculateFormula(String formula, bool OnlyExpandFormula = false)
        {
            List<string> mask = new List<string>();
            foreach (var bc in begin_chars)
            {
                foreach (var f in funcs)
                {
                    foreach (var fv in func_value)
                    {
                        foreach (var ec in end_chars)
                        {
                            // Format runs twice. The first pass fills in start, function, argument
                            // form and end while passing "{1}" through; the second fills {0} with
                            // ObjectName and passes "{1}" through again, so the regex quantifier
                            // {1} survives both passes. For example, start "^", sum, one name and
                            // end "$" give a pattern that matches the whole text "sum(Total)".
                            string tmpl = String.Format(@"{0}((?'func'{2})[/(]{1}(?'func_value'{3})[/)]{1}){4}",
                                                          bc, "{1}", f, fv, ec);
                            mask.Add(String.Format(tmpl, CalculationHelper.ObjectName, "{1}"));
                        }
                    }
                }
            }

            // Each pattern rewrites its matching calls in turn, so later patterns work on the
            // output of earlier ones.
            foreach (var m in mask)
            {
                formula = RegexReplace(formula, m, OnlyExpandFormula);
            }

            // A text that has become exactly "NaN" is returned unchanged in both modes.
            if (formula == "NaN") return formula;

            // Expand mode stops here with the names still in place, while evaluation mode also
            // replaces each name with its cell value.
            if (OnlyExpandFormula)
                return formula;
            else
                return ReplaceCells(formula);
        }

        /// <summary>
        /// Returns the text with each cell name replaced by its cell's number, or "NaN" as soon as
        /// one cell's value does not parse; for example "2*B1" becomes "2*7" when B1 holds 7.
        /// </summary>
        private string ReplaceCells(string formula)
        {
            string[] exp = new string[] { "sum", "avg", "min", "max", "count" };
            for (int i = 0; i < exp.Length; i++)
                formula = formula.Replace(exp[i] + "(", "(");

            string[] arr = formula.Split(new char[] { '(', ')', '*', '/', '+', '-' });

            Decimal result = 0;
            foreach (string str in arr)
            {
                string _str = str.Trim();
                if (_str == String.Empty) continue;
                // Tokens that parse as numbers are kept as they are. Dots become commas and
                // trailing commas are trimmed before parsing, so "2.5" is tried as "2,5". Any
                // other token is taken as a cell name and looked up in Cells.
                if (!Decimal.TryParse(_str.Replace('.', ',').TrimEnd(new char[] {','}), out result))
                {
                    var tmp = (this.Cells[_str].EditValue ?? "") + "";
                    // Whole-word replacement keeps A1 from changing part of A10; the value is
                    // written back with Decimal.ToString.
                    if (Decimal.TryParse(tmp.Replace('.', ',').TrimEnd(new char[] {','}), out result))
                        formula = Regex.Replace(formula, @"\b" + Regex.Escape(_str) + @"\b", result.ToString());
                    else
                        return "NaN";
                }
            }
            return formula;
        }

        /// <summary>
        /// For every match, reads the argument either as a single name (s1 only) or as a name:name
        /// range (s1 and s2), reads the function name, and replaces the call in the formula with
        /// the CalcRange result.
        /// </summary>
        private string RegexReplace(String formula, String mask, bool OnlyExpandFormula)
        {
            Regex regex = new Regex(mask);
            foreach (Match m in regex.Matches(formula))
            {
                GroupCollection gc = m.Groups;
                string s2 = "", s1 = "", func = "";
                foreach (String key in regex.GetGroupNames())
                {
                    if (key == "func_value"
                     && Regex.IsMatch(gc[key].Value, CalculationHelper.OnlyObjectName))
                    {
                        s1 = gc[key].Value + ""; s2 = "";
                    }
                    else if (key == "func_value"
                          && Regex.IsMatch(gc[key].Value, CalculationHelper.RangeName))
                    {
                        var v = (gc[key].Value + "").Split(new char[] { ':' });
                        s1 = v[0]; s2 = v[1];
                    }

                    if (key == "func")
                    {
                        if (gc[key].Value == "sum"
                         || gc[key].Value == "count"
                         || gc[key].Value == "avg"
                         || gc[key].Value == "min"
                         || gc[key].Value == "max")
                        {
                            func = gc[key].Value;
                        }
                    }
                }
                if (s1 != String.Empty && func != String.Empty)
                {
                    // The call is rebuilt as "func(value)" rather than taken from the match text,
                    // because the match also includes the start or end character around the call,
                    // and that character must stay in the formula. String.Replace then rewrites
                    // every occurrence of that same call.
                    formula = formula.Replace(
                        String.Format("{0}({1})", func, gc["func_value"]),
                        this.CalcRange(s1, s2, func, OnlyExpandFormula).ToString());
                }
            }
            return formula;
        }

        /// <summary>
        /// Computes sum, count, avg, min or max over a numeric column (single name) or over a
        /// rectangle of grid cells (range). In expand mode it instead returns the single name
        /// itself or the range's cell names joined by '+'. Any value that does not parse gives
        /// "NaN".
        /// </summary>
        private string CalcRange(String S1, String S2, String func, bool OnlyExpandFormula)
        {
            decimal res = 0; decimal count = 0;
            decimal min = decimal.MaxValue; decimal max = decimal.MinValue;
            decimal tmp;
            string result = "";

            if (S2 == "")
            {
                if (OnlyExpandFormula)
                    return S1;

                else
                {
                    // A single cell's name is no column to run over, so the function gives no result.
                    if (!this.Columns.ContainsKey(S1)) return "NaN";
                    // Uses the first GridAddedRow that holds the column and reads that column from
                    // every row of its DataTable; an empty table leaves count at 0.
                    foreach (DictionaryEntry dt in Grid2DT)
                    {
                        if (dt.Key is GridAddedRow)
                        {
                            GridAddedRow grd_r = (dt.Key as GridAddedRow);

                            if (grd_r.Columns.Contains(this.Columns[S1]))
                            {
                                DataRow[] dr = (dt.Value as DataTable).Select();

                                foreach (DataRow row in dr)
                                {
                                    if (decimal.TryParse(row[S1].ToString(), out tmp))
                                    {
                                        res = res + tmp;
                                        count++;
                                        min = Math.Min(min, tmp); max = Math.Max(max, tmp);
                                    }
                                    else
                                    {
                                        return "NaN";
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Row and column positions of the range's first and last cells, where -1 means not
                // found; they keep their values from one grid to the next.
                int i1 = -1; int j1 = -1; int i2 = -1; int j2 = -1;
                foreach (DictionaryEntry dt in this.Grid2DT)
                {
                    if (dt.Key is Grid)
                    {
                        Grid grd = (dt.Key as Grid);

                        foreach (GridRow row in grd.Rows)
                        {
                            try
                            {
                                // Cells[S1] and Cells[S2] throw for a name that is not indexed,
                                // and the catch turns that into "NaN".
                                if (row.Cells.Contains(Cells[S1]))
                                {
                                    i1 = grd.Rows.IndexOf(row);
                                    j1 = row.Cells.IndexOf(Cells[S1]);
                                }
                                if (row.Cells.Contains(Cells[S2]))
                                {
                                    i2 = grd.Rows.IndexOf(row);
                                    j2 = row.Cells.IndexOf(Cells[S2]);
                                }
                            }
                            catch
                            {
                                return "NaN";
                            }
                        }
                        // The four indices add up to -4 only while neither end has been found, so
                        // grids that hold neither end are passed over.
                        if (i1 + j2 + j1 + i2 != -4)
                        {
                            // An end still at (-1, -1) sums to -2, which means one end has been
                            // found and the other has not.
                            if (i1 + j1 == -2 || i2 + j2 == -2)
                            {
                                MessageBox.Show("Ячейки принадлежат разным таблицам!", "Ошибка");
                                return "NaN";
                            }

                            // When both ends are the same cell, only the message is shown and
                            // nothing is added, and the search goes on to the next grid.
                            if (i2 == i1 && j2 == j1)
                            {
                                MessageBox.Show("Ячейки принадлежат разным таблицам!", "Ошибка");
                            }
                            else
                            {
                                if (OnlyExpandFormula)
                                {
                                    // Names are joined row by row; with S1 at row 0, column 1 and
                                    // S2 at row 1, column 2 the order is (0,1)+(0,2)+(1,1)+(1,2).
                                    // S1 must be the top-left corner and S2 the bottom-right, or
                                    // the loops do not run.
                                    for (int i = i1; i <= i2; i++)
                                        for (int j = j1; j <= j2; j++)
                                            result += (result == "" ? "" : "+") + grd.Rows[i].Cells[j].Name;
                                    break;
                                }
                                for (Int32 i = i1; i <= i2; i++)
                                {
                                    for (Int32 j = j1; j <= j2; j++)
                                    {
                                        // Cells of other types inside the rectangle are skipped,
                                        // and a numeric cell whose value does not parse makes the
                                        // whole result "NaN". Every row in the rectangle must have
                                        // at least j2 + 1 cells.
                                        if (grd.Rows[i].Cells[j].Type == GridCellType.Double || grd.Rows[i].Cells[j].Type == GridCellType.Integer)
                                        {
                                            if (decimal.TryParse((grd.Rows[i].Cells[j].EditValue ?? "").ToString().Replace('.', ',').TrimEnd(new char[] {','}), out tmp))
                                            {
                                                res += tmp;
                                                count++;
                                                min = Math.Min(min, tmp); max = Math.Max(max, tmp);
                                            }
                                            else
                                            {
                                                return "NaN";
                                            }

                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
            // Expand mode returns the joined names, or an empty string when nothing was joined.
            if (OnlyExpandFormula)
                return result;

            // For example, values 2, 4 and 9 give sum 15, count 3, avg 5, min 2 and max 9. min and
            // max start at the decimal extremes so the first value replaces them. With no values,
            // sum and count give 0 while avg, min and max give "NaN", as does an unknown function.
            if (func == "sum")
                return Convert.ToString(res);
            else if (func == "count")
                return Convert.ToString(count);
            else if (func == "avg")
            {
                if (count == 0) return "NaN";
                return Convert.ToString(res / count);
            }
            else if (func == "min" || func == "max")
            {
                if (count == 0) return "NaN";
                return Convert.ToString(func == "min" ? min : max);
            }
            return "NaN";
        }

        /// <summary>
        /// Hooks the editor of an indexed cell. The pending value is copied into the cell before
        /// UpdateTotal runs, so formulas recalculated during EditValueChanging read the new value
        /// rather than the committed one.
        /// </summary>
        internal void SetEvent(DevExpress.XtraEditors.Repository.RepositoryItem repositoryItem, GridCellItem se)
        {
            if (!this.Cells.Keys.Contains(se.Name)) return;

            repositoryItem.EditValueChanging += (sender, args) =>
            {
                se.EditValue = args.NewValue;
                this.UpdateTotal(se, args);
            };
        }

        /// <summary>
        /// Hooks the editor of an indexed column. The column name goes to UpdateTotal, which finds
        /// formulas such as sum(Amount) because expansion leaves a single column name in place.
        /// </summary>
        internal void SetEvent(DevExpress.XtraEditors.Repository.RepositoryItem repositoryItem, GridAddedRowColumn col)
        {
            if (!this.Columns.Keys.Contains(col.Name)) return;

            repositoryItem.EditValueChanging += (sender, args) =>
            {
                this.UpdateTotal(col.Name, args);
            };
        }
    }
}
