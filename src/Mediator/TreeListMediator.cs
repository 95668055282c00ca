/*
 * Keeps a tree list of report controls in step with the report model. RefreshTreeList rebuilds the
 * whole tree from the report's children and dictionaries. In constructor (designer) mode every
 * control gets a node showing its name and caption; otherwise only pages get nodes, captioned in
 * both columns. list_control and list_page record every control walked, so pages tied to a
 * ListControl can be shown or hidden when a bool edit or combo box changes value. Add and remove
 * events from the report, its controls, its metadata and the editor's page panels later add or
 * delete single nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torbetra.Common.ControlModel;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes.Operations;
using torbetra.Common.View;
using torbetra.Common.Validator;

namespace torbetra.Common.Mediator
{
    public class TreeListMediator
    {
        /// <summary>
        /// Hidden so that every instance comes through the public constructor, which wires the view
        /// events and sets formMediator.
        /// </summary>
        private TreeListMediator()
        { }

        /// <summary>
        /// Every control visited while building the tree, in visit order. It is cleared on refresh
        /// and searched by the visibility handlers to find pages bound to a changed control.
        /// </summary>
        public List<BaseControl> list_control = new List<BaseControl>();

        /// <summary>
        /// Pages among the visited controls, plus pages found under meta controls;
        /// PageVisibleChange walks these to attach value-change handlers.
        /// </summary>
        public List<Page> list_page = new List<Page>();

        /// <summary>
        /// The state image request is hooked for every view, but page panel changes only when the
        /// view is an editor window. formMediator is assigned after the hooks, which is fine
        /// because the handlers only read it when the events fire later.
        /// </summary>
        public TreeListMediator(BaseMediator formMediator)
        {
            formMediator.View.tlControls.GetStateImage += tlControls_GetStateImage;

            if (formMediator.View is IEditorWindow)
            {
                IEditorWindow view = formMediator.View as IEditorWindow;
                view.PagePanels.Changed += PagePanels_Changed;
            }

            this.formMediator = formMediator;
        }

        /// <summary>
        /// Adding a page panel builds nodes for that page's children with CreateNotMandatoryPage
        /// set, then reruns the visibility pass. Any other change deletes the page's child nodes
        /// and drops the page from validation.
        /// </summary>
        private void PagePanels_Changed(object sender, PageViewInfoCollectionChangeEventArgs e)
        {
            if (e.type == ChangeType.Add)
            {
                this.createTreeList(e.page.page.tlItem, e.page.page.Children, false, true);
                this.PageVisibleChange();
            }
            else
            {
                this.removeTreeList(e.page.page);
                ValidationCollection.RemovePage(e.page.page);
            }
        }

        /// <summary>
        /// Picks the node icon by control type. The branches are tested in order, so a type that
        /// matches more than one test gets the first. A SimpleEdit whose data type is not listed,
        /// or any type not listed, leaves the index unchanged.
        /// </summary>
        void tlControls_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            if (e.Node.Tag == null) return;

            BaseControl control = (BaseControl)e.Node.Tag;

            if (control is Page)
            {
                e.NodeImageIndex = 0;
            }
            else if (control is SimpleEdit)
            {
                if ((control as SimpleEdit).DataType == SimpleDataType.DateTime)
                {
                    e.NodeImageIndex = 9;
                }
                if ((control as SimpleEdit).DataType == SimpleDataType.Bool)
                {
                    e.NodeImageIndex = 13;
                }
                if ((control as SimpleEdit).DataType == SimpleDataType.Double)
                {
                    e.NodeImageIndex = 10;
                }
                if ((control as SimpleEdit).DataType == SimpleDataType.Integer)
                {
                    e.NodeImageIndex = 12;
                }
                if ((control as SimpleEdit).DataType == SimpleDataType.String)
                {
                    e.NodeImageIndex = 11;
                }
            }
            else if (control is Grid)
            {
                e.NodeImageIndex = 5;
            }
            else if (control is GridAddedRow)
            {
                e.NodeImageIndex = 6;
            }
            else if (control is GridAddedPage || control is MetaGrid)
            {
                e.NodeImageIndex = 7;
            }
            else if (control is ComboBox)
            {
                e.NodeImageIndex = 2;
            }
            else if (control is Link)
            {
                e.NodeImageIndex = 3;
            }
            else if (control is DictionaryList)
            {
                e.NodeImageIndex = 4;
            }
            else if (control is MetaConrol)
            {
                e.NodeImageIndex = 8;
            }
        }

        /// <summary>
        /// A dictionary list added to the metadata goes under rootNode, which is the top level. Its
        /// removal is hooked so the node is deleted along with the list.
        /// </summary>
        private void MetaData_ListAdded(object sender, MetaDataListAddedEventArgs e)
        {
            DictionaryList newItem = e.newItem;

            TreeListNode createdItem = formMediator.View.tlControls.AppendNode(new string[] { newItem.Name , newItem.Caption}, this.rootNode, newItem);

            newItem.tlItem = createdItem;

            newItem.ListRemoving += new AddListHandler(this.control_ListRemoving);
        }

        private void control_ListRemoving(object sender, MetaDataListAddedEventArgs e)
        {

            formMediator.View.tlControls.DeleteNode(e.newItem.tlItem);
        }


        /// <summary>
        /// Fires for controls that were hooked in addChangeHandler; the node stored in the
        /// control's tlItem is deleted.
        /// </summary>
        private void Report_ControlRemoving(object sender, torbetraControlsEventHandlerArgs args)
        {
            formMediator.View.tlControls.DeleteNode(args.control.tlItem);
        }

        /// <summary>
        /// Deletes the tree node and the list entries of each direct child of the page. For a
        /// GridAddedPage it also deletes the added children from the tree, the lists and the grid,
        /// walking indexes downward so that each Remove does not shift the entries still to visit.
        /// </summary>
        private void removeTreeList(Page page)
        {
            foreach (BaseControl control in page.Children)
            {
                if (control is GridAddedPage)
                {
                    GridAddedPage gridAddedPage = control as GridAddedPage;

                    for (int gIndex = gridAddedPage.Children.Count -1; gIndex > 0 ; gIndex--)
                    {
                       this.formMediator.View.tlControls.DeleteNode(gridAddedPage.Children[gIndex].tlItem);

                       this.list_page.Remove(gridAddedPage.Children[gIndex] as Page);
                       this.list_control.Remove(gridAddedPage.Children[gIndex]);
                       gridAddedPage.Children[gIndex].Remove();
                    }
                }

                this.formMediator.View.tlControls.DeleteNode(control.tlItem);
                // For a control that is not a page, the as cast yields null. list_page holds only
                // real pages, so nothing is removed.
                this.list_page.Remove(control as Page);
                this.list_control.Remove(control);
            }
        }

        /// <summary>
        /// Rebuilds from scratch. It clears the nodes and both lists, then adds the report node at
        /// the top level, because rootNode is null. Designer mode shows name and caption; run mode
        /// shows the caption in both columns. Report children go under the report node and
        /// dictionaries at the top level. Each handler is removed before it is added, so repeated
        /// refreshes leave one subscription each.
        /// </summary>
        public void RefreshTreeList()
        {
            this.formMediator.View.tlControls.ClearNodes();
            this.list_control.Clear();
            this.list_page.Clear();

            this.rootNode = null;
 
            if (this.formMediator.Report != null)
            {
                bool IsDesigner = this.formMediator.Report.RunMode == ViewType.Constructor;

                if (IsDesigner)
                {
                    this.reportNode = this.formMediator.View.tlControls.AppendNode(
                        new string[] { this.formMediator.Report.Name , this.formMediator.Report.Caption},
                        this.rootNode, this.formMediator.Report);
                }
                else
                {
                    if (IsDesigner == false)
                    {
                        this.reportNode = this.formMediator.View.tlControls.AppendNode(
                        new string[] { this.formMediator.Report.Caption, this.formMediator.Report.Caption },
                        this.rootNode, this.formMediator.Report);
                    }
                }

                // Stored on the report so that code reading a control's tlItem, such as
                // Report_ControlAdded through ParentPage, finds the report's node.
                this.formMediator.Report.tlItem = reportNode; 
         
                this.createTreeList(this.reportNode, this.formMediator.Report.Children, IsDesigner);
                
                // Must run after reportNode is set, because designer-mode dictionaries are
                // reparented to reportNode.Tag. In run mode dictionaries are only recorded in
                // list_control and get no node.
                this.createTreeList(this.rootNode, this.formMediator.Report.MetaData.Dictionarys.ToList() , IsDesigner);

                PageVisibleChange();

                this.formMediator.Report.ControlAdded -= new torbetraControlsEventHandler(this.Report_ControlAdded);
                this.formMediator.Report.ControlAdded += new torbetraControlsEventHandler(this.Report_ControlAdded);

                this.formMediator.Report.MetaData.ListAdded -= new AddListHandler(MetaData_ListAdded);
                this.formMediator.Report.MetaData.ListAdded += new AddListHandler(MetaData_ListAdded);
            }

            // Runs even when there is no report, on the emptied tree.
            formMediator.View.tlControls.ExpandAll();
        }

        /// <summary>
        /// Works only in run mode. For each page with a ListControl, it finds that control in
        /// list_control. If the control is a bool SimpleEdit or a ComboBox, it hooks
        /// PropertyChanged and applies the current value at once, so node visibility matches before
        /// any edit. The work grows as pages times controls.
        /// </summary>
        private void PageVisibleChange()
        {
            bool IsDesigner = this.formMediator.Report.RunMode == ViewType.Constructor;

            if (!IsDesigner)
            {
                foreach (Page page in list_page)
                {
                    foreach (BaseControl control in list_control)
                    {
                        if(page.ListControl != null)
                            if (control == page.ListControl)
                            {

                                if (control is SimpleEdit && (control as SimpleEdit).DataType == SimpleDataType.Bool)
                                { AddHandlerCheck_Changed((SimpleEdit)control, page);
                                    Check_Change((SimpleEdit)control);
                                }

                                if (control is ComboBox)
                                { AddHandlerComboBox_Changed((ComboBox)control, page);
                                    torbetra_ComboBox_Changed(control, null);
                                }
                            }
                    }
                }
            }
        }

        /// <summary>
        /// A control added after the build gets its node under its ParentPage's node, in the
        /// report's current mode.
        /// </summary>
        private void Report_ControlAdded(object sender, torbetraControlsEventHandlerArgs args)
        {
            BaseControl control = args.control;

            TreeListNode Node = control.ParentPage.tlItem;

            bool IsDesigner = this.formMediator.Report.RunMode == ViewType.Constructor;

            CreateTreeListControl(control,Node, IsDesigner);
        }
        
        /// <summary>
        /// Two guards apply only in run mode, and only when the parent node holds a page. With
        /// CreateNotMandatoryPage true, a mandatory page's children are skipped; with it false, a
        /// non-mandatory page's children are skipped. So the initial build fills mandatory pages
        /// and the page-panel add fills the others. A null or non-page parent skips both checks.
        /// </summary>
        private void createTreeList(TreeListNode parentNode, List<BaseControl> children, bool IsDesigner, bool CreateNotMandatoryPage = false)
        {
            if (parentNode != null)
            {
                if (parentNode.Tag is Page)
                {
                    if (CreateNotMandatoryPage && !IsDesigner)
                    {
                        Page page = parentNode.Tag as Page;
                        if (page.IsMandatoryToFill)
                        {
                            return;
                        }
                    }
                }
            }

            if (parentNode != null)
            {
                if (parentNode.Tag is Page && CreateNotMandatoryPage == false && !IsDesigner)
                {
                    Page page = parentNode.Tag as Page;
                    if (!page.IsMandatoryToFill)
                    {
                        return;
                    }
                }
            }

            

            foreach (BaseControl child in children)
            {
                CreateTreeListControl(child, parentNode, IsDesigner); 
            }
        }

        /// <summary>
        /// Records the control first. In designer mode it adds a node and recurses into the
        /// children. In run mode only pages get nodes, and a meta control adds no node but records
        /// and hooks its direct children. Designer-mode dictionary lists are reparented to the
        /// report and get a removal hook instead of the change hooks.
        /// </summary>
        private void CreateTreeListControl(BaseControl control, TreeListNode parentNode, bool IsDesigner) // Создание элементов древа для дизайнера формы
        {

            if (control is Page)
            {
                this.list_page.Add(control as Page);
            }
            
            this.list_control.Add(control);
            if (control is DictionaryList && IsDesigner == true)
            {
                (control as DictionaryList).ListRemoving -= new AddListHandler(this.control_ListRemoving);

                (control as DictionaryList).ListRemoving += new AddListHandler(this.control_ListRemoving);

                // reportNode.Tag is the report object set in RefreshTreeList, so reportNode has to
                // exist before any dictionary list is handled here.
                control.Parent = reportNode.Tag as BaseControl;

                TreeListNode createdItem = formMediator.View.tlControls.AppendNode(new string[] { control.Name, control.Caption }, parentNode, control);

                control.tlItem = createdItem;

            }
            else
            {
                // Runs in both modes; addChangeHandler decides which controls actually get the add
                // and remove hooks.
                addChangeHandler(IsDesigner, control);

                if (IsDesigner == false)
                {
                    // In run mode, anything other than a page or meta control stops here. It has
                    // already been recorded in list_control, so it can still serve as a page's
                    // ListControl.
                    if (!(control is Page || control is MetaConrol))
                    {
                        return;
                    }
                }

                if (IsDesigner == false)
                {
                    if (control is Page)
                    {
                        TreeListNode createdItem = formMediator.View.tlControls.AppendNode(
                            new string[] { control.Caption, control.Caption }, parentNode, control);
                        
                        control.tlItem = createdItem;

                        formMediator.PostProcessingControlAdd(control);

                        // The first visibility comes from Visible_Page. Check_Change and the combo
                        // handler later switch it between IsVisible and Visible_Page.
                        createdItem.Visible = (control as Page).Visible_Page; 

                        if (control.Children.Count > 0)
                        {
                            this.createTreeList(createdItem, control.Children, IsDesigner);
                        }
                    }
                }
                if (IsDesigner == false)
                {
                    if (control is MetaConrol)
                    {
                        // Only the meta control's direct children are recorded and hooked; this
                        // loop does not walk deeper levels.
                        foreach (BaseControl metaCon in control.Children) // метаподзанчения 
                        {
                            if(metaCon is Page)
                            { list_page.Add(metaCon as Page); }

                            this.list_control.Add(metaCon);

                            addChangeHandler(IsDesigner, metaCon);
                        }
                    }
                }

                {
                    if (IsDesigner == true)
                    {
                        TreeListNode createdItem = formMediator.View.tlControls.AppendNode(new string[] { control.Name, control.Caption }, parentNode, control);

                        control.tlItem = createdItem;

                        formMediator.PostProcessingControlAdd(control);

                        if (control.Children.Count > 0)
                        {
                            this.createTreeList(createdItem, control.Children, IsDesigner);
                        }
                    }

                }
            }

            // Expanded after each child is added, so built branches show open.
            if (parentNode != null)
            {
                parentNode.Expanded = true;
            }
        }

        /// <summary>
        /// In designer mode every control gets the hooks. In run mode only grid pages, grid added
        /// pages and pages whose parent is a grid added page get them, so rows added or removed in
        /// such grids update the tree. Each handler is removed before it is added, so repeat calls
        /// keep a single subscription.
        /// </summary>
        private void addChangeHandler(bool IsDesigner, BaseControl control)
        {
            if (IsDesigner || (control is GridPage && IsDesigner == false)
                || (control is GridAddedPage && IsDesigner == false) || (IsDesigner == false && control is Page && control.Parent is GridAddedPage))
            {
                control.ControlAdded -= new torbetraControlsEventHandler(Report_ControlAdded);

                control.ControlAdded += new torbetraControlsEventHandler(Report_ControlAdded);

                control.ControlRemoving -= new torbetraControlsEventHandler(Report_ControlRemoving);
                
                control.ControlRemoving += new torbetraControlsEventHandler(Report_ControlRemoving);
            }
        }

        
        
        
        
        
        /// <summary>
        /// Removing before adding keeps one subscription per editor even when PageVisibleChange
        /// runs more than once.
        /// </summary>
        private void AddHandlerCheck_Changed (SimpleEdit editor, Page p)
        { editor.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(torbetra_Check_Changed);
          editor.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(torbetra_Check_Changed);}
      
        private void AddHandlerComboBox_Changed(ComboBox editor, Page p)
        { editor.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(torbetra_ComboBox_Changed);
          editor.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(torbetra_ComboBox_Changed);}

        private void torbetra_Check_Changed(object sender, EventArgs e)
        {
            Check_Change(sender as SimpleEdit);
        }

        /// <summary>
        /// Sets the visibility of each page node whose ListControl is this editor, comparing
        /// trimmed text. If the value equals the page's IsChecked text, the node takes IsVisible.
        /// If the value is neither "True" nor "False" and IsChecked is "None", it also takes
        /// IsVisible. Otherwise it falls back to Visible_Page. E.g. EditValue true with IsChecked
        /// True gives IsVisible. A null value or missing node leaves visibility unchanged.
        /// </summary>
        private void Check_Change(SimpleEdit se)
        { TreeListNode Node;
            foreach (BaseControl control in list_control)
            {
                if (control is Page && (control as Page).ListControl != null)
                    if ((control as Page).ListControl == se)
                    {
                        Node = (control as Page).tlItem;

                        if (se.EditValue != null && Node != null)
                        { 
                        if (se.EditValue.ToString().Trim() == (control as Page).IsChecked.ToString().Trim())
                        { Node.Visible = (control as Page).IsVisible; }
                        else if (se.EditValue.ToString().Trim() != "False" && se.EditValue.ToString().Trim() != "True"
                                 && (control as Page).IsChecked.ToString().Trim() == "None")
                        { Node.Visible = (control as Page).IsVisible; }
                            else
                            {
                                Node.Visible = (control as Page).Visible_Page;
                            }
                    }}
            }

        }



        /// <summary>
        /// For each page bound to this combo box, the node takes IsVisible when the selected item's
        /// trimmed Code is in the page's Items, and Visible_Page otherwise, including when nothing
        /// is selected. A non-null EditValue is expected to be a DictionaryListItem.
        /// PageVisibleChange calls this with null event arguments to apply the initial value.
        /// </summary>
        private void torbetra_ComboBox_Changed(object sender, EventArgs e)
        {
            TreeListNode Node;
            foreach (BaseControl control in list_control)
            {
                if (control is Page && (control as Page).ListControl != null)
                    if ((control as Page).ListControl == sender)
                    {
                        Node = (control as Page).tlItem;
                        if (Node == null)
                            continue;

                        if ((sender as ComboBox).EditValue != null)
                        {
                            if ((control as Page).Items != null &&
                                (control as Page).Items.Contains(((sender as ComboBox).EditValue as DictionaryListItem).Code.Trim()))
                            { Node.Visible = (control as Page).IsVisible; }
                            else
                            { Node.Visible = (control as Page).Visible_Page; }


                        }
                        else if ((sender as ComboBox).EditValue == null)
                        {
                            Node.Visible = (control as Page).Visible_Page;
                        }


                    }
            }

        }

        /// <summary>
        /// Source of the view, its tlControls tree and the report; set once in the public
        /// constructor.
        /// </summary>
        private BaseMediator formMediator
        {
            get;
            set;
        }

        /// <summary>
        /// rootNode stays null, so nodes appended under it land at the top level of the tree.
        /// reportNode is the report's node from the last refresh.
        /// </summary>
        TreeListNode rootNode;
        TreeListNode reportNode;
    }
}
