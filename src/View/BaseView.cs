/*
 * A ribbon form that maps the focused tlControls node to the BaseControl stored in that node's
 * Tag, returning null when no node is focused.
 */
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using torbetra.Common.ControlModel;

namespace torbetra.Common.View
{
    public class BaseView : RibbonForm, ITreeListWindow
    {
        public virtual Report Report { get; set; }
        public virtual TreeList tlControls { get; set; }

        public TreeListNode GetFocusedTreeListNode()
        {
            return tlControls.FocusedNode;
        }

        public BaseControl GetFocusedControl()
        {
            TreeListNode node = GetFocusedTreeListNode();
            if (node != null)
                return (BaseControl)node.Tag;
            return null;
        }
    }
}
