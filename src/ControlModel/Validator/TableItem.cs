/*
 * Record of one named grid part, kept with its parent table and grid so that a repeated name can
 * be reported; ToString gives the message line for it.
 */
namespace torbetra.Common.ControlModel.Validator
{
    /// <summary>
    /// A named part of a grid (cell, column or row) checked for a repeated name.
    /// </summary>
    public class TableItem
    {
        public string Name { get; set; }
        public string ParentName { get; set; }
        public string Kind { get; set; }
        public string GridControl { get; set; }
        public bool MetaTable { get; set; }
        public string MetaTableName { get; set; }

        public TableItem(string name, string parentName, string kind, string gridControl, bool metaTable, string metaTableName)
        {
            Name = name;
            ParentName = parentName;
            Kind = kind;
            GridControl = gridControl;
            MetaTable = metaTable;
            MetaTableName = metaTableName;
        }

        public override string ToString()
        {
            // Each message ends with a newline, so joined items read one per line; GridControl and
            // the meta-table fields do not appear in it.
            return string.Format("Повторяется имя ({0}) {1} в таблице {2}\n", Kind, Name, ParentName);
        }
    }
}
