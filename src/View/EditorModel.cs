/*
 * Builds and runs a WinForms editor for a report model made of nested pages, sections (MetaConrol)
 * and edit controls. Assigning Report flattens every nested control into basecontrols, initialises
 * dependantControls and wires handlers that show or hide sections from a linked checkbox or combo
 * box. Each page gets one scrolling panel, keyed by page name in PagePanels and created on demand
 * by LoadPage. ShowElement then lays editors out in flow panels, using the shared offsets top and
 * top_panel. Section panels are kept in panels so the visibility handlers can find them by name,
 * and gc_PageChanged keeps the flat list in step when grid pages are added or removed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using torbetra.Common.ControlModel;
using torbetra.Common.Control;
using torbetra.Common.Validator;
using DevExpress.XtraTreeList.Nodes;

using torbetra.Common.ControlModel.UITypeEditors;
using torbetra.Utils;

using ComboBox = torbetra.Common.ControlModel.ComboBox;
using ContainerControl = System.Windows.Forms.ContainerControl;


namespace torbetra.Common.View
{
    public class EditorModel
    {
        /// <summary>
        /// Host window that supplies the content panel, page caption, the create/clear page buttons
        /// and the focused tree node.
        /// </summary>
        private IEditorWindow window;

        /// <summary>
        /// Set by ConfigPageEditPanel. ClearCurrentPage reads it without a null check, so a page
        /// must have been shown first.
        /// </summary>
        public torbetra.Common.ControlModel.Page CurrentPage;
        /// <summary>
        /// Backing field for PagePanels, created lazily by its getter.
        /// </summary>
        private PageViewInfoCollection _pagePanels;
        /// <summary>
        /// Flat list of every control below Report, nested ones included, in post-order: a
        /// container is added after its descendants. For Report → page A → edit x the list is [x,
        /// A].
        /// </summary>
        public List<BaseControl> basecontrols = new List<BaseControl>();
        private DependantControl dependantControls = new DependantControl();
        private Report _report;
        /// <summary>
        /// Flow panels built for sections, each named after its MetaConrol. The visibility handlers
        /// look panels up here by name, so a section without an entry gets a throwaway panel
        /// instead.
        /// </summary>
        private List<FlowLayoutPanel> panels = new List<FlowLayoutPanel>();
        /// <summary>
        /// Running vertical offset for editors placed on the page-level flow panel; reset at the
        /// start of each ShowElement.
        /// </summary>
        private int top = 1;
        /// <summary>
        /// Running vertical offset inside the current section panel; Element resyncs it to top
        /// after each page-level editor.
        /// </summary>
        private int top_panel = 1;
        /// <summary>
        /// Scratch list that GetPageByName clears and GetChildrenPage refills on every lookup.
        /// </summary>
        public List<Page> list_page = new List<Page>();

        public EditorModel(IEditorWindow window)
        {
            this.window = window;
        }

        #region === Public Properties ===

        /// <summary>
        /// The getter creates the collection on first use, so it never returns null. Assigning to
        /// the property installs a new empty collection whatever value is given.
        /// </summary>
        public PageViewInfoCollection PagePanels
        {
            get
            {
                if (_pagePanels == null)
                {
                    _pagePanels = new PageViewInfoCollection();
                }

                return _pagePanels;
            }
            set
            {
                _pagePanels = new PageViewInfoCollection();
            }
        }

        public Report Report
        {
          get { return _report; }
          set 
          {
              _report = value;
              // The order matters here: the flat control list must be filled before
              // dependantControls is set up and before the events look it up. Setting a new report
              // drops the controls of the one before.
              basecontrols.Clear();
              GetChildren(_report);
              dependantControls.Init(value);
              GetEvents();
          }
        }

        #endregion

        #region === Public Methods ===

        /// <summary>
        /// Recursively appends the children of p to basecontrols, descending into pages and
        /// sections before adding the container itself. p is not added. A null page adds nothing.
        /// </summary>
        public void GetChildren(Page p)
        {
            if (p == null)
            {
                return;
            }
            foreach (BaseControl bc in p.Children)
            {
                if (bc is Page)
                {
                    GetChildren(bc as Page);
                }
                if (bc is MetaConrol)
                {
                    GetChildrenMetaControl(bc as MetaConrol);
                }
                basecontrols.Add(bc);
            }
        }

        
        /// <summary>
        /// Same walk as the public overload, but it collects into the caller's list and leaves
        /// basecontrols untouched, so gc_PageChanged can gather exactly one grid page's controls.
        /// </summary>
        private void GetChildren(Page p, ref List<BaseControl> list)
        {
            if (p == null)
            {
                return;
            }
            foreach (BaseControl bc in p.Children)
            {
                if (bc is Page)
                {
                    GetChildren(bc as Page, ref list);
                }
                if (bc is MetaConrol)
                {
                    GetChildrenMetaControl(bc as MetaConrol, ref list);
                }
                list.Add(bc);
            }
        }

        /// <summary>
        /// Section counterpart of GetChildren. It has no null check, but every caller passes a
        /// value that has just passed an is-test, so p is non-null there.
        /// </summary>
        public void GetChildrenMetaControl(MetaConrol p)
        {
            foreach (BaseControl bc in p.Children)
            {
                if (bc is Page)
                {
                    GetChildren(bc as Page);
                }
                if (bc is MetaConrol)
                {
                    GetChildrenMetaControl(bc as MetaConrol);
                }
                basecontrols.Add(bc);
            }
        }

        /// <summary>
        /// Collects a section's descendants into list instead of basecontrols; used only through
        /// the ref overload of GetChildren.
        /// </summary>
        public void GetChildrenMetaControl(MetaConrol p, ref List<BaseControl> list)
        {
            foreach (BaseControl bc in p.Children)
            {
                if (bc is Page)
                {
                    GetChildren(bc as Page, ref list);
                }
                if (bc is MetaConrol)
                {
                    GetChildrenMetaControl(bc as MetaConrol, ref list);
                }
                list.Add(bc);
            }
        }

        public void GetEvents()
        {
            GetEvents(basecontrols);
            
        }

        /// <summary>
        /// For each control in list, this scans all of basecontrols for sections whose ListControl
        /// is that control. The cost is list size × basecontrols size. A control that drives
        /// several sections is evaluated and re-subscribed once per section. Each handler is
        /// removed before it is added, so it stays subscribed once.
        /// </summary>
        private void GetEvents(List<BaseControl> list)
        {
            foreach (BaseControl bc1 in list)
            {
                foreach (BaseControl bc2 in basecontrols)
                {
                    // Для работы с Combo и Результат контроля (Да, Нет, Комиссия создана) 
                    // Элемент видим только если есть соотвествующий аргумент например (Да)
                    if ((bc2 is MetaConrol) && ((bc2 as MetaConrol).ListControl != null) && ((bc2 as MetaConrol).ListControl == bc1))
                    {
                        // Only Bool SimpleEdits and combo boxes drive sections. A linked control
                        // of any other kind gets no visibility handler and no initial evaluation.
                        if ((bc1 is SimpleEdit) && ((bc1 as SimpleEdit).DataType == SimpleDataType.Bool))
                        {
                            // явная инициализация для выполнения Validation после создания Edit для первого открытия
                            Check_Change((bc1 as SimpleEdit));
                            AddHandlerCheckBox_CheckedChanged(bc1 as SimpleEdit);
                        } 
                        else if (bc1 is ComboBox)
                        {
                            // явная инициализация для выполнения Validation после создания Edit для первого открытия
                            torbetra_ComboBox_Changed(bc1, null);
                            AddHandlerComboBox_Changed(bc1 as ComboBox);
                        }
                    }
                    AddHandlerControlEditValue_Changed(bc1);
                }
            }
        }
        
        /// <summary>
        /// True once a panel is registered under the page's name. Pages are keyed by name only, so
        /// two pages with equal names share one panel entry.
        /// </summary>
        public bool IsLoadPage(Page page)
        {
            return PagePanels.PanelExists(page.Name);
        }

        public void LoadAllPages()
        {
            LoadPages(Report);
        }

        /// <summary>
        /// Загрузка всех страниц
        /// </summary>

        private void LoadPages(Page page)
        {
            if (page == null)
            {
                return;
            }

            // The root page is loaded only if it is itself mandatory; its mandatory children are
            // still visited either way.
            if (page.IsMandatoryToFill)
            {
                LoadPage(page);
            }

            foreach (BaseControl bc in page.Children)
            {
                if ((bc is Page) && (bc as Page).IsMandatoryToFill)
                {
                    LoadPages(bc as Page);
                }

                if (bc is GridAddedPage)
                {
                    // For an added-page grid, children are checked from index 1 on, so the child
                    // at index 0 is never loaded by this loop.
                    for (int i = 1; i < bc.Children.Count; i++)
                    {
                        if ((bc.Children[i] is Page) && (bc.Children[i] as Page).IsMandatoryToFill)
                        {
                            LoadPages(bc.Children[i] as Page);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Открытие нового документа
        /// </summary>

        public void ReInit()
        {
            // Drops all page panels, resets validation for the current report's guid and forgets
            // the section panels. basecontrols and the report itself are left as they are.
            PagePanels.ReInit();
            if (Report != null)
            {
                ValidationCollection.ReInit(Report.guid);
            }
            panels.Clear();
        }

        public void ShowFirstPage()
        {
            if (Report != null)
            {
                ShowPage(Report);
            }
        }
        
        /// <summary>
        /// Builds the page's panel on first request and returns the registered panel after that.
        /// </summary>
        public ScrollableControl GetPage(Page page)
        {
            if (!PagePanels.PanelExists(page.Name))
            {
                LoadPage(page);
            }
            return PagePanels.GetPanel(page.Name);
            
        }

        /// <summary>
        /// Searches the loaded panel of pageName and all its nested controls for a control named
        /// controlName. It returns the first match, or null if that page has no panel yet or
        /// nothing matches.
        /// </summary>
        public System.Windows.Forms.Control GetControl(string pageName, string controlName, Page page = null)
        {
            ScrollableControl panels = PagePanels.GetPanel(pageName);
            if (panels == null)
            {
                return null;
            }
            System.Windows.Forms.Control[] control = panels.Controls.Find(controlName, true);
            if (control.Length == 0)
            {
                return null;
            }
            return control[0];
        }
        #endregion   


        #region === Private Methods ===

        public void ShowPage(Page page)
        {
            ConfigPageEditPanel(page);
        }

        /// <summary>
        /// Only the requested page's panel is left visible, after all are hidden. There are three
        /// cases. A mandatory page is always built, and both buttons are disabled. An optional page
        /// that has a panel is shown with Clear enabled. An optional page without a panel shows
        /// nothing and enables only Create.
        /// </summary>
        private void ConfigPageEditPanel(Page page)
        {
            CurrentPage = page;
            HideAllPanels();
            window.PageCaption = page.Caption;
            if (page.IsMandatoryToFill)
            {
                LoadPage(page);
                PagePanels.GetPanel(page.Name).Visible = true;
                window.CreatePageButton.Enabled = false;
                window.ClearPageButton.Enabled = false;
            }
            else if (PagePanels.PanelExists(page.Name))
            {
                PagePanels.GetPanel(page.Name).Visible = true;
                window.CreatePageButton.Enabled = false;
                window.ClearPageButton.Enabled = true;
            }
            else
            {
                window.CreatePageButton.Enabled = true;
                window.ClearPageButton.Enabled = false;
            }
        }
        
        /// <summary>
        /// Recursively clears every descendant's values and disposes the panel of any nested page
        /// that has one; the control passed in is not cleared itself.
        /// </summary>
        private void ClearControls(BaseControl control)
        {
            foreach (BaseControl child in control.Children)
            {
                child.ClearProperty();
                if (child is Page)
                {
                    Page p = child as Page;
                    if (PagePanels.PanelExists(p.Name))
                    {
                        PagePanels.DisposePanel(p.Name);
                    }
                }
                if (child.Children.Count > 0)
                {
                    ClearControls(child);
                }
            }
        }        

        private void HideAllPanels()
        {
            foreach (PageViewInfo p in PagePanels.GetValues())
            {
                p.panel.Visible = false;
            }
        }

        /// <summary>
        /// Загрузка данных страницы
        /// </summary>

        public void LoadPage(Page page)
        {
            // The panel is built only once per page name. Later calls reuse it and only rewire
            // handlers.
            if (!PagePanels.PanelExists(page.Name))
            {
                ScrollableControl page_panel = new ScrollableControl();
                // добавим возможность просмотра в случае если контролов на странице будет не поместиться в размеры панели
                page_panel.AutoScroll = true;
                page_panel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                page_panel.Tag = page.Tag;
                // назначим размера панели 
                page_panel.Dock = DockStyle.Fill;
                page_panel.Tag = page.Tag;
                // Registered and added to the window before ShowElement fills it. IsLoadPage and
                // GetPage rely on the name key set here.
                PagePanels.AddPanel(page.Name, page, page_panel);
                window.ContentPanel.Controls.Add(page_panel);
                ShowElement(page_panel, page, page.tlItem);
            }
            // Handlers are rewired on every call, even when the panel already exists; each is
            // dropped before it is added, so a control keeps one subscription of each.
            GetEvents();
        }
        
        /// <summary>
        /// Показать элементы старницы
        /// </summary>
        /// <param name="panel">панель</param>
        /// <param name="p">страница</param>
        /// <param name="tlItem">элемент TreeList</param>

        private void ShowElement(ScrollableControl panel, Page p, TreeListNode tlItem)
        {
            // Root flow panel of the page. Every editor placed on it gets a flow break, so editors
            // stack one per row instead of wrapping side by side.
            FlowLayoutPanel _flowpanel = new FlowLayoutPanel();
            _flowpanel.Height = panel.Height;
            _flowpanel.Width = panel.Width;
            _flowpanel.Dock = DockStyle.Fill;
            _flowpanel.FlowDirection = FlowDirection.LeftToRight;
            _flowpanel.AutoScroll = true;
            _flowpanel.HorizontalScroll.Visible = false;
            _flowpanel.WrapContents = true;
            _flowpanel.Top = 1;
            panel.Controls.Add(_flowpanel);
            if (tlItem == null)
            {
                tlItem = window.GetFocusedTreeListNode();
            }

            // Only direct children are walked here; sections recurse through Panel_MetaControl.
            var children = p.Children;

            top = 1;
            top_panel = 1;
            XtraUserControl editor = null;
            foreach (var child in children)
            {
                // A handler is added each time a page is built; the one of an earlier build, before
                // the page was cleared, is dropped first.
                child.PropertyChanged -= new PropertyChangedEventHandler(torbetra_ControlEditValue_Changed);
                child.PropertyChanged += new PropertyChangedEventHandler(torbetra_ControlEditValue_Changed);
               
                // Parent is set before the editor is built because AddHandlerToEditChange reads
                // se.Parent.Parent.
                child.Parent = p;
                //--- Обработка MetaControl для корректного интерфейса -- чтоб показывался например вид деятельности при тсоответствующем выборе в комбинированном списке
                if (child is MetaConrol)
                {
                    // editor is passed as null. Element builds into its own parameter, so nothing
                    // flows back to this loop.
                    Panel_MetaControl(child as MetaConrol, _flowpanel, panel, p, editor);
                }
                //--- Для обычных контролов -- вывод на панель
                else
                {
                    Element(child, editor, p, panel, 2, null, _flowpanel);
                }
            }
        }

        /// <summary>
        /// Builds a flow panel for one section and registers it in panels under the section's name.
        /// The visibility handlers toggle that panel. Nested sections recurse into it. Plain
        /// children go through Element in mode 1, so they land in this panel.
        /// </summary>
        private void Panel_MetaControl(MetaConrol ctrl, FlowLayoutPanel parent, ScrollableControl panel, Page p, XtraUserControl editor)
        {
            List<BaseControl> controlChildren = ctrl.Children;
            FlowLayoutPanel _flowpanel = new FlowLayoutPanel();
            _flowpanel.Name = ctrl.Name;
            _flowpanel.AutoSize = true;
            _flowpanel.AutoSizeMode = AutoSizeMode.GrowOnly;
            // The panel starts 5 wide. Element widens it to the page panel's width once an editor
            // is added, and GrowOnly auto-sizing never shrinks it below its content.
            _flowpanel.Width = 5;

            _flowpanel.Top = top;
            _flowpanel.FlowDirection = FlowDirection.LeftToRight;
            _flowpanel.HorizontalScroll.Visible = false;
            parent.Controls.Add(_flowpanel);
            _flowpanel.BorderStyle = BorderStyle.None;

            // The initial visibility comes from the model; Check_Change or the combo handler may
            // flip it later.
            _flowpanel.Visible = ctrl.Visible;
            panels.Add(_flowpanel);
            foreach (var child in controlChildren)
            {
                if (child is MetaConrol)
                {
                    Panel_MetaControl(child as MetaConrol, _flowpanel,  panel, p, editor);
                    // After a nested section, top grows by the height of this enclosing section
                    // panel plus 1.
                    top = top + _flowpanel.Height + 1;
                }
                else
                {
                    Element(child, editor, p, panel, 1, _flowpanel, parent);
                }
            }
            
        }


        /// <summary>
        /// Элемент
        /// </summary>
        private void Element(BaseControl ctrl, XtraUserControl editor, Page p, ScrollableControl panel, int priznak, FlowLayoutPanel pc, FlowLayoutPanel _flowpanel)
        {
            if (ctrl is SimpleEdit)
            {
                ShowSimpleEdit(ctrl as SimpleEdit, ref editor);
            }
            else if (ctrl is Grid)
            {
                Grid grid = ctrl as Grid;
                torbetraGrid ag = new torbetraGrid();
                ag.Configure(grid);

                editor = ag;
                editor.Width = window.ContentPanel.Width;
                editor.Height = ag.gc.Height;
                if (grid.AutoHeight)
                {
                    // With AutoHeight the grid gets 21 px per row plus 50, so 3 rows give 113.
                    // Without it, HeightGrid is used; either way the gc height set just above is
                    // replaced.
                    editor.Height = grid.Rows.Count * 21 + 50;
                }
                else
                {
                    editor.Height = grid.HeightGrid;
                }
                
                ag.gc.Width = grid.WidthGrid;
                // Total width is grid + caption + interval + a 100 margin. For example, 400 + 150
                // + 10 + 100 = 660, which replaces the content-panel width set above because ag
                // and editor are the same object.
                ag.Width = grid.WidthGrid + grid.WidthCaption + grid.Interval + 100;
                ag.ChangeCell += new EventHandler(torbetra_ControlEditValue_Changed);
            }
            else if (ctrl is GridAddedRow)
            {
                GridAddedRow grid = ctrl as GridAddedRow;
                torbetraGridAddedRow ag = new torbetraGridAddedRow();
                ag.Configure(grid);

                editor = ag;
                editor.Width = window.ContentPanel.Width;
                editor.Height = ag.gc.Height;
                ag.Width = grid.WidthGrid;
                ag.gc.Width = grid.WidthGrid;
                ag.Width = grid.WidthGrid + grid.WidthCaption + grid.Interval + 100;
                ag.ChangeCell += new EventHandler(torbetra_ControlEditValue_Changed);
            }
            else if (ctrl is GridAddedPage)
            {
                GridAddedPage dynamicGrid = ctrl as GridAddedPage;
                torbetraGridAddedPage torbetraGridAddedPage = new torbetraGridAddedPage();
                torbetraGridAddedPage.Configure(dynamicGrid);

                editor = torbetraGridAddedPage;
                editor.Width = window.ContentPanel.Width;
                editor.Height = dynamicGrid.HeightGrid;
                torbetraGridAddedPage.gc.Width = dynamicGrid.WidthGrid;
                torbetraGridAddedPage.gc.Height = dynamicGrid.HeightGrid;
                // Adding or removing a grid page is reported through this event, so gc_PageChanged
                // can keep basecontrols and dependantControls in step.
                torbetraGridAddedPage.PageChanged += new torbetraGridAddedPageChangeEventHandler(gc_PageChanged);
            }
            else if (ctrl is MetaGrid)
            {
                MetaGrid grid = ctrl as MetaGrid;
                torbetraMetaGrid ag = new torbetraMetaGrid();
                ag.Configure(grid);

                editor = ag;
                editor.Width = window.ContentPanel.Width;
            }
            else if (ctrl is Link)
            {
                Link link = ctrl as Link;
                if (link.LinkPage != null)
                {
                    // The target is resolved by name in Report's page tree, not taken from
                    // LinkPage directly. If no page matches, Link is null.
                    editor = new torbetraLinkEdit() { Name = link.Name, Caption = link.Caption };
                    (editor as torbetraBaseNavigate).Link = GetPageByName(link.LinkPage.Name, Report);
                    (editor as torbetraBaseNavigate).CurrentPage = p;
                    (editor as torbetraBaseNavigate).Navigate += new NavigateEventHandler(EditMainForm_Navigate);
                }
            }
            else if (ctrl is ComboBox)
            {
                ComboBox combo = ctrl as ComboBox;
                editor = new torbetraComboBoxEdit()
                {
                    Name = combo.Name,
                    Caption = combo.Caption,
                    Items = combo.Source
                };
                // Registers the value-changed hooks before validation is attached and before the
                // default value is applied.
                AddHandlerToEditChange(combo, ref editor);
                (editor as torbetraBaseEdit).WidthCaption = combo.WidthCaption;
                (editor as torbetraBaseEdit).Interval = combo.Interval;
                (editor as torbetraBaseEdit).Editor.Width = combo.ComboWidth;
                ComboEditorValidation.AddValidation(combo, editor, window as ContainerControl);
                editor.Width = window.ContentPanel.Width;
                if (combo.DefaultValue != null)
                {
                    // Runs on every build, replacing the model's current value. The match compares
                    // each item's Code with DefaultValue.ToString(); with no match EditValue
                    // becomes null.
                    combo.EditValue = combo.Source.Items.Cast<DictionaryListItem>().FirstOrDefault(i => i.Code == combo.DefaultValue.ToString());
                }
            }
            // When no editor was created, nothing is placed and neither offset moves.
            if (editor != null)
            {
                if (priznak == 1)
                {
                    editor.Top = top_panel;
                    pc.Controls.Add(editor);
                    top_panel = top_panel + editor.Height + 1;
                    // The section panel's height grows by the editor height plus 1 per editor, so
                    // it tracks its stacked content.
                    pc.Height = pc.Height + editor.Height + 1;
                    pc.SetFlowBreak(editor, true);
                    pc.Width = panel.Width;
                    top = top + editor.Height + 1;
                }
                else if (priznak == 2)
                {
                    editor.Top = top;
                    _flowpanel.Controls.Add(editor);
                    _flowpanel.SetFlowBreak(editor, true);
                    top = top + editor.Height + 1;
                    top_panel = top;
                }
            }
        }

        /// <summary>
        /// On Add, the new page's controls are appended to basecontrols and dependantControls, and
        /// events are wired for them. GetEvents still scans the whole flat list to find their
        /// sections. On remove, the same set is collected and each entry is removed from
        /// basecontrols. The page object itself is never in the list, because GetChildren adds only
        /// children.
        /// </summary>
        private void gc_PageChanged(object sender, torbetraGridAddedPageChange e)
        {
            if (e.changeType == ChangeType.Add)
            {
                List<BaseControl> pageControls = new List<BaseControl>();
                GetChildren(e.page, ref pageControls);
                basecontrols.AddRange(pageControls);
                dependantControls.AddRange(e.page);
                GetEvents(pageControls);
            }
            else
            {
                List<BaseControl> pageControls = new List<BaseControl>();
                GetChildren(e.page, ref pageControls);
                foreach (BaseControl bc in pageControls)
                {
                    basecontrols.Remove(bc);
                }
                dependantControls.RemoveRange(e.page);
            }
        }

        #region === Event Handlers ===
        
        /// <summary>
        /// Событие навигации по ссылке
        /// </summary>

        private void EditMainForm_Navigate(object sender, NavigateEventArgs args)
        {
            // Navigation reuses ShowPage, so the button state and lazy loading follow the same
            // rules as a normal page switch.
            ShowPage(args.newPage);
        }
        

        /// <summary>
        /// Добавление обработчиков на контролы для вычислимых контролов
        /// </summary>

        private void AddHandlerToEditChange(BaseControl se, ref XtraUserControl editor)
        {
            // An editor on a page held by an added-page grid, whose name maps to one of that
            // grid's columns, also writes its value back to the row's DataRow. Every editor is
            // registered with dependantControls.
            if ((se.Parent.Parent is GridAddedPage) && IsNameInColumn(se.Parent.Parent as GridAddedPage, editor.Name))
            {
                (editor as torbetraBaseEdit).EditValueChanged += new EventHandler(torbetraBaseEdit_EditValueChanged);
            }
            dependantControls.AddEditValueHandler(se, editor as torbetraBaseEdit);
        }

        /// <summary>
        /// Removing before adding keeps a single subscription however often GetEvents runs.
        /// </summary>
        private void AddHandlerComboBox_Changed(ComboBox editor)
        {
            editor.PropertyChanged -= new PropertyChangedEventHandler(torbetra_ComboBox_Changed);
            editor.PropertyChanged += new PropertyChangedEventHandler(torbetra_ComboBox_Changed);
        }

        private void AddHandlerControlEditValue_Changed(BaseControl editor)
        {
        }

        /// <summary>
        /// Any change reported by a control or grid marks the report as modified.
        /// </summary>
        private void torbetra_ControlEditValue_Changed(object sender, EventArgs e)
        {
            Report.ReportChange = true;
        }
        /// <summary>
        /// Добавить обработчик для проверки на выбор данного чекбокса (чтобы вывести контролы)
        /// </summary>
        private void AddHandlerCheckBox_CheckedChanged(SimpleEdit editor)
        {
            editor.PropertyChanged -= new PropertyChangedEventHandler(torbetra_Checked_Changed);
            editor.PropertyChanged += new PropertyChangedEventHandler(torbetra_Checked_Changed);
        }

        /// <summary>
        /// Chooses the editor class from DataType, then applies caption, name, sizes, validation,
        /// change hooks and the default value. Integer editors take MinValue/MaxValue as decimals;
        /// Double editors get only MaxLength.
        /// </summary>
        private void ShowSimpleEdit(SimpleEdit se, ref XtraUserControl editor)
        {
            switch (se.DataType)
            {
                case SimpleDataType.String:
                    editor = new torbetraTextEdit();
                    (editor as torbetraTextEdit).MaxLength = se.MaxLength; 
                    break;
                case SimpleDataType.DateTime:
                    editor = new torbetraDateEdit();
                    break;
                case SimpleDataType.Integer:
                    editor = new torbetraNumericEdit();
                    (editor as torbetraNumericEdit).IsFloatValue = false;
                    (editor as torbetraNumericEdit).MaxValue = (decimal)se.MaxValue;
                    (editor as torbetraNumericEdit).MinValue = (decimal)se.MinValue;
                    break;
                case SimpleDataType.Double:
                    editor = new torbetraNumericEdit();
                    (editor as torbetraNumericEdit).IsFloatValue = true;
                    (editor as torbetraNumericEdit).MaxLength = se.MaxLength;
                    break;
                case SimpleDataType.Bool:
                    editor = new torbetraCheckEdit();
                    // A checkbox keeps a flag that the model already holds; anything else starts as
                    // null, so Check_Change treats it as unset and only shows sections whose
                    // IsChecked is "None".
                    se.EditValue = se.EditValue as bool?;
                    break;
            }

            
            SimpleEditorValidation.AddValidation(se, editor, window as ContainerControl);
           (editor as torbetraBaseEdit).Caption = se.Caption;
            editor.Name = se.Name;
            
            AddHandlerToEditChange(se, ref editor);
            editor.Width = window.ContentPanel.Width;
           (editor as torbetraBaseEdit).Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            (editor as torbetraBaseEdit).Editor.Width = se.WidthControl;
            (editor as torbetraBaseEdit).Editor.Height = se.HeigthControl;
            (editor as torbetraBaseEdit).WidthCaption = se.WidthCaption;
            (editor as torbetraBaseEdit).Interval = se.Interval;
            // A default is applied on each build. An OrganizationDataItem default chooses an
            // organisation field by its display text. The loops do not stop at a match, so the
            // last config entry with that name wins. Unknown text leaves EditValue as it was.
            if (se.DefaultValue != null)
            {
                if (se.DefaultValue is OrganizationDataItem)
                {
                    #region Подставляем данные об организации
                    if (se.DefaultValue.ToString() == "ИНН")
                    {
                        foreach (OrganizationDataConfig.OrganizationDataInfo item in AppGlobal.Instance.OrganizationConfig.ListOrganizationDataInfo)
                        {
                            if (item.Name == "ИНН")
                            {
                                se.EditValue = item.Data;
                            }
                        }
                    }
                    else if (se.DefaultValue.ToString() == "ОГРН")
                    {
                        foreach (OrganizationDataConfig.OrganizationDataInfo item in AppGlobal.Instance.OrganizationConfig.ListOrganizationDataInfo)
                        {
                            if (item.Name == "ОГРН")
                            {
                                se.EditValue = item.Data;
                            }
                        }
                    }
                    else if (se.DefaultValue.ToString() == "Полное Наименование")
                    {
                        foreach (OrganizationDataConfig.OrganizationDataInfo item in AppGlobal.Instance.OrganizationConfig.ListOrganizationDataInfo)
                        {
                            if (item.Name == "ПолноеНаименование")
                            {
                                se.EditValue = item.Data;
                            }
                        }
                    }
                    else if (se.DefaultValue.ToString() == "Краткое Наименование")
                    {
                        foreach (OrganizationDataConfig.OrganizationDataInfo item in AppGlobal.Instance.OrganizationConfig.ListOrganizationDataInfo)
                        {
                            if (item.Name == "КраткоеНаименование")
                            {
                                se.EditValue = item.Data;
                            }
                        }
                    }
                    else if (se.DefaultValue.ToString() == "Признак Организации")
                    {
                        foreach (OrganizationDataConfig.OrganizationDataInfo item in AppGlobal.Instance.OrganizationConfig.ListOrganizationDataInfo)
                        {
                            if (item.Name == "ПризнакОрганизации")
                            {
                                se.EditValue = item.Data;
                            }
                        }
                    }
                    else if (se.DefaultValue.ToString() == "Адрес Места Нахождения")
                    {
                        foreach (OrganizationDataConfig.OrganizationDataInfo item in AppGlobal.Instance.OrganizationConfig.ListOrganizationDataInfo)
                        {
                            if (item.Name == "АдресМестаНахождения")
                            {
                                se.EditValue = item.Data;
                            }
                        }
                    }
                    else if (se.DefaultValue.ToString() == "Контактный Телефон")
                    {
                        foreach (OrganizationDataConfig.OrganizationDataInfo item in AppGlobal.Instance.OrganizationConfig.ListOrganizationDataInfo)
                        {
                            if (item.Name == "КонтактныйТелефон")
                            {
                                se.EditValue = item.Data;
                            }
                        }
                    }
                    else if (se.DefaultValue.ToString() == "Адрес электронной почты")
                    {
                        foreach (OrganizationDataConfig.OrganizationDataInfo item in AppGlobal.Instance.OrganizationConfig.ListOrganizationDataInfo)
                        {
                            if (item.Name == "АдресЭП")
                            {
                                se.EditValue = item.Data;
                            }
                        }
                    }
                    else if (se.DefaultValue.ToString() == "ФИО Руководителя")
                    {
                        foreach (OrganizationDataConfig.OrganizationDataInfo item in AppGlobal.Instance.OrganizationConfig.ListOrganizationDataInfo)
                        {
                            if (item.Name == "ФИОРуководителя")
                            {
                                se.EditValue = item.Data;
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    // Any other default is copied to the value unchanged.
                    se.EditValue = se.DefaultValue;
                }
            }
        }


        /// <summary>
        /// True when some column's FieldName equals the field name derived from the editor's
        /// control name.
        /// </summary>
        private bool IsNameInColumn(GridAddedPage grid, string name)
        {
            GridAddedPageColumn column = grid.Columns.Where(c => c.FieldName == Utils.Utils.GetFieldName(name)).FirstOrDefault();
            return column != null;
        }

        /// <summary>
        /// The target row is taken from the Tag of the editor's grandparent control. The column is
        /// derived from the editor name, and the value is stored as a string, so a null value is
        /// written as an empty string.
        /// </summary>
        private void torbetraBaseEdit_EditValueChanged(object sender, EventArgs e)
        {
            if (sender is torbetraBaseEdit)
            {
                DataRow dr = (sender as torbetraBaseEdit).Parent.Parent.Tag as DataRow;
                if (dr != null)
                {
                    dr[Utils.Utils.GetFieldName((sender as System.Windows.Forms.Control).Name)] = Convert.ToString((sender as torbetraBaseEdit).EditValue);
                }
            }
        }

        /// <summary>
        /// Called directly from GetEvents with the model combo and later as its PropertyChanged
        /// handler. For each section driven by this combo, the section is shown if its Items
        /// contain the selected item's trimmed Code and hidden otherwise. With Items {"01","02"}, a
        /// Code of "02 " shows it. A null selection or null Items leaves visibility unchanged.
        /// </summary>
        private void torbetra_ComboBox_Changed(object sender, EventArgs e)
        {
            // Same placeholder role as in Check_Change: an unloaded section has no panel in the
            // list, so each section starts from a fresh one.
            FlowLayoutPanel panel = new FlowLayoutPanel();
            if ((sender as ComboBox).EditValue != null)
            {
                foreach (BaseControl bc in basecontrols)
                {
                    if ((bc is MetaConrol) && (((bc as MetaConrol).ListControl != null) && ((bc as MetaConrol).ListControl.Name != null))
                        && (((bc as MetaConrol).ListControl == sender)))
                    {
                        panel = new FlowLayoutPanel();
                        foreach (FlowLayoutPanel item in panels)
                        {
                            if (item.Name == bc.Name)
                            {
                                panel = item; break;
                            }
                        }
                        if ((bc as MetaConrol).Items != null)
                        {
                            // EditValue is expected to be a DictionaryListItem here, as set
                            // through the Source items.
                            if ((bc as MetaConrol).Items.Contains(((sender as ComboBox).EditValue as DictionaryListItem).Code.Trim()))
                            {
                                (bc as MetaConrol).Visible = true;
                                panel.Visible = (bc as MetaConrol).Visible;
                            }
                            else
                            {
                                (bc as MetaConrol).Visible = false;
                                panel.Visible = (bc as MetaConrol).Visible;
                            }
                        }
                    }
                }
            }
        }

        private void torbetra_Checked_Changed(object sender, EventArgs e)
        {
            Check_Change(sender as SimpleEdit);
        }

        /// <summary>
        /// For each section driven by se there are three cases. The section is visible when the
        /// value's text equals IsChecked's text. It is also visible when IsChecked is "None" and
        /// the value is neither "True" nor "False". Otherwise it is hidden. For example, value true
        /// gives "True": a section with IsChecked True shows and a "None" section hides. With a
        /// null value only "None" sections show.
        /// </summary>
        private void Check_Change(SimpleEdit se)
        {
            // This placeholder, made afresh for each section, stands in when the dependent
            // section's page has not been loaded, so the visibility assignment below has a target.
            FlowLayoutPanel panel = new FlowLayoutPanel();
            foreach (BaseControl bc in basecontrols)
            {
                if ((bc is MetaConrol) && (((bc as MetaConrol).ListControl != null) && ((bc as MetaConrol).ListControl.Name != null))
                    && (((bc as MetaConrol).ListControl == se)))
                {
                    panel = new FlowLayoutPanel();
                    foreach (FlowLayoutPanel item in panels)
                    {
                        if (item.Name == bc.Name)
                        {
                            panel = item; break;
                        }
                    }
                    if (se.EditValue != null)
                    {
                        if (se.EditValue.ToString().Trim() == (bc as MetaConrol).IsChecked.ToString().Trim())
                        {
                            (bc as MetaConrol).Visible = true;
                        }
                        else if ((bc as MetaConrol).IsChecked.ToString().Trim() == "None" && (se.EditValue.ToString().Trim() != "False" && se.EditValue.ToString().Trim() != "True"))
                        {
                            (bc as MetaConrol).Visible = true;
                        }
                        else
                        {
                            (bc as MetaConrol).Visible = false;
                        }
                    }
                    else if (se.EditValue == null)
                    {
                        if ((bc as MetaConrol).IsChecked.ToString().Trim() == "None")
                        {
                            (bc as MetaConrol).Visible = true;
                        }
                        else
                        {
                            (bc as MetaConrol).Visible = false;
                        }
                    }
                    // The model flag and its panel are kept equal; for an unloaded section this
                    // only changes the placeholder.
                    panel.Visible = (bc as MetaConrol).Visible;
                }
            }
        }

        /// <summary>
        /// Rebuilds list_page from Report on every call and returns the first page with that name
        /// in pre-order, or null. Only pages reached through other pages are searched.
        /// </summary>
        private Page GetPageByName(string Name, BaseControl parent)
        {
            list_page.Clear();
            GetChildrenPage(Report);
            foreach (Page pg in list_page)
            {
                if (pg.Name == Name)
                {
                    return pg;
                }
            }
            return null;
        }
        /// <summary>
        /// Pre-order walk: each page is added before its own child pages. Children that are not
        /// pages, sections for example, are not entered.
        /// </summary>
        public void GetChildrenPage(BaseControl parent)
        {
            foreach (BaseControl child in parent.Children)
            {
                if (child is Page)
                {
                    list_page.Add(child as Page);
                    GetChildrenPage(child);
                }
            }
        }
        /// <summary>
        /// Each direct section child of the current page has its panel removed from panels by name.
        /// The model values are then cleared, and the page panel is disposed. The last step drops
        /// any disposed panels still listed.
        /// </summary>
        public void ClearCurrentPage()
        {
            List<FlowLayoutPanel> sectionPanels = new List<FlowLayoutPanel>();
            for (int i = 0; i < CurrentPage.Children.Count; i++)
            {
                if (CurrentPage.Children[i] is MetaConrol)
                {
                    sectionPanels = panels.Where(panel => panel.Name == CurrentPage.Children[i].Name).ToList();
                    for (int k = 0; k < sectionPanels.Count; k++)
                    {
                        panels.Remove(sectionPanels[k]);
                    }
                }
            }
            ClearProperty(CurrentPage);
            // The model's values are cleared first, and then the page's panel is disposed; the
            // panels of nested sections and pages go with it and leave the list too.
            PagePanels.DisposePanel(CurrentPage.Name);
            panels.RemoveAll(panel => panel.IsDisposed);
        }
        /// <summary>
        /// Depth-first reset of every descendant's values; the control passed in is not cleared
        /// itself.
        /// </summary>
        private void ClearProperty(BaseControl parent)
        {
            foreach (BaseControl child in parent.Children)
            {
                child.ClearProperty();
                if (child.Children.Count > 0)
                {
                    ClearProperty(child);
                }
            }
        }
        #endregion
        #endregion
    }
}
