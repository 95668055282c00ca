namespace torbetra.Common.ControlModel
{
    /// <summary>
    /// Kind of control that a page or a section is bound to.
    /// </summary>
    public enum TypeControl
    {
        check,
        combo
    }

    /// <summary>
    /// State of a checkbox that a page or a section follows; compared by name with the checkbox value.
    /// </summary>
    public enum Check_State
    {
        True,
        False,
        None
    }

    /// <summary>
    /// Property of a section that its bound control drives.
    /// </summary>
    public enum PropertiesElement
    {
        Visible
    }

    /// <summary>
    /// Mode the report runs in.
    /// </summary>
    public enum ViewType
    {
        Editor,
        Constructor
    }

    /// <summary>
    /// The designer shell is the constructor mode.
    /// </summary>
    public static class RunModes
    {
        public const ViewType SHELL = ViewType.Constructor;
    }

    public enum ChangeType
    {
        Add,
        Remove
    }

    /// <summary>
    /// How a flag is written to the document.
    /// </summary>
    public enum BoolSerializationType
    {
        YesNo
    }

    public enum SimpleDataType
    {
        String,
        DateTime,
        Integer,
        Double,
        Bool
    }

    public enum GridCellType
    {
        String,
        Label,
        Check,
        Date,
        Double,
        Integer,
        List
    }

    /// <summary>
    /// Control whose bound control (ListControl) is re-bound by name in a copy.
    /// </summary>
    public interface IListConrol
    {
        BaseControl ListControl { get; set; }
        void CloneListControl(IListConrol newControl);
    }

    public delegate void torbetraControlsEventHandler(object sender, torbetraControlsEventHandlerArgs args);

    public class torbetraControlsEventHandlerArgs : System.EventArgs
    {
        public BaseControl control { get; set; }

        public torbetraControlsEventHandlerArgs(BaseControl control)
        {
            this.control = control;
        }
    }
}
