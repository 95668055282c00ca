/*
 * Contracts between the editor's window and the code that drives it. ITreeListWindow gives the
 * report, the tree list that shows it, the focused node and the model control behind that node.
 * IEditorWindow adds the page panels, the buttons and bar items it hands out, the loading of
 * pages, and the events the window raises for the user's commands. The delegates type the
 * validating, closing and page-collection events, and CloseWindowEventArgs carries the report of
 * the closing window to its handler.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using torbetra.Common.ControlModel;

namespace torbetra.Common.View
{
    /// <summary>
    /// A window whose tree list shows the report.
    /// </summary>
    public interface ITreeListWindow
    {
        /// <summary>
        /// Settable, so the window can be given another report to show.
        /// </summary>
        Report Report { get; set; }
        TreeList tlControls { get; set; }
        TreeListNode GetFocusedTreeListNode();
        BaseControl GetFocusedControl();
    }

    /// <summary>
    /// The editor's window, as its model, mediator and serializer use it.
    /// </summary>
    public interface IEditorWindow : ITreeListWindow
    {
        string PageCaption { get; set; }
        string Title { get; set; }
        SimpleButton CreatePageButton { get; }
        SimpleButton ClearPageButton { get; }
        XtraScrollableControl ContentPanel { get; }
        BarButtonItem AttachFileButton { get; set; }
        BarButtonItem SaveButton { get; set; }
        FlowLayoutPanel FlowPanel { get; set; }
        PanelControl PanelFile { get; set; }
        PageViewInfoCollection PagePanels { get; }
        Page CurrentPage { get; }
        bool IsLoadPage(Page page);
        void LoadAllPages();
        void LoadPage(Page page);
        void ShowFirstPage();
        void ReInit();
        ScrollableControl GetPage(Page page);
        /// <summary>
        /// The page argument may be left out and is then null, so a caller can give the page only
        /// by its name.
        /// </summary>
        System.Windows.Forms.Control GetControl(string pageName, string controlName, Page page = null);

        event EventHandler AddSign;
        /// <summary>
        /// Raised with a CloseWindowEventArgs, so a handler knows which report the closing window
        /// holds.
        /// </summary>
        event CloseWindowEventHandler CloseWindow;
        event EventHandler CreateNew;
        event EventHandler Save;
        event EventHandler SaveAs;
        event EventHandler OrganizationData;
        event EventHandler SavePacketAs;
        event EventHandler SendPacket;
        event EventHandler PrintPacket;
        event EventHandler LoadFile;
        event EventHandler OpenModels;
        event EventHandler DocumentsSubmitterOpen;
        event ValidatingEventHandler Validating;
        event EventHandler AttachFile;
    }

    public delegate void ValidatingEventHandler(object sender, ValidatingEventArgs e);

    public delegate void CloseWindowEventHandler(object sender, CloseWindowEventArgs e);

    public delegate void PageViewInfoCollectionChangeEventHandler(object sender, PageViewInfoCollectionChangeEventArgs e);

    /// <summary>
    /// Carries the report of the window being closed.
    /// </summary>
    public class CloseWindowEventArgs : EventArgs
    {
        /// <summary>
        /// Left null unless the raiser sets it.
        /// </summary>
        public Report report { get; set; }
    }
}
