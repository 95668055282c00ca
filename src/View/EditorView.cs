/*
 * Hosts the report editor window. A tree of pages sits on the left of a split container, and the
 * right side shows the selected page under a header bar of page buttons, with an optional strip
 * for attachments. Ribbon and header clicks do no work here; each one calls a Raise method that
 * fires a public event for whatever code subscribed. Loading, showing and clearing pages, and the
 * Report itself, are handed to an EditorModel built in the constructor around this view. The
 * constructor also registers the .xtdd extension when it is not yet associated, and closing the
 * form removes the temp work folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using torbetra.Common.ControlModel;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using System.IO;
using torbetra.Common;
using System.Xml.Linq;
using System.Xml.XPath;
using NCalc;
using torbetra.Common.Properties;
using torbetra.Utils;

namespace torbetra.Common.View
{
    public class EditorView : BaseView, IEditorWindow
    {
        private System.ComponentModel.IContainer components = null;
        public TreeList tlMain;
        private TreeListColumn colCaption;
        private RepositoryItemHyperLinkEdit repositoryItemHyperLinkEdit1;
        private SplitContainerControl splitContainerControl1;
        private RibbonControl ribbon;
        private RibbonPage rpAction;
        private RibbonPageGroup rpgAction;
        private RibbonPageGroup rpgError;
        private RibbonPageGroup rpgOrganization;
        private RibbonPageGroup rpgSendPacket;
        private RibbonPageGroup rpgPrint;
        private BarButtonItem bbiSaveAs;
        private BarButtonItem bbiSave;
        private BarButtonItem bbiLoadFile;
        private ImageList imageList1;
        private BarButtonItem bbiSavePacket;
        private BarButtonItem bbiPrintPacket;
        private BarButtonItem bbiSendPacket;
        private BarButtonItem bbiDocumentsSubmitterOpen;
        private BarButtonItem bbiCreateNew;
        private XtraScrollableControl contentPanel;
        private PanelControl panelControl1;
        private PanelControl panel_file;
        private SimpleButton btnClearPage;
        private SimpleButton btnCreatePage;
        private LabelControl lblPageCaption;
        private PictureBox pictureBox1;
        private BarButtonItem bbiValidate;
        private SimpleButton btnValidatePage;
        private BarButtonItem bbiOpenFile;
        private BarButtonItem bbiAddSign;
        private BarButtonItem bbiImportModels;
        private BarButtonItem bbiOrganizationData;
        private BarButtonItem bbiAttachFile;
        private DropDownButton btn_file;
        private PopupControlContainer popup_container;
        private FlowLayoutPanel flow_panel;

        /// <summary>
        /// Assigned in the constructor right after InitializeComponent, because EditorModel is
        /// given this view and needs its controls to exist; every page operation and the Report
        /// property go through it.
        /// </summary>
        private EditorModel model = null;
        /// <summary>
        /// Every Raise method follows the same rule: check for subscribers, then invoke; with no
        /// subscriber the click does nothing.
        /// </summary>
        protected void RaiseAddSign()
        {
            if (AddSign != null)
                AddSign(this, new EventArgs());
        }
        /// <summary>
        /// Unlike the other events, this one carries data: the current Report, read from the model
        /// at the moment of raising.
        /// </summary>
        protected void RaiseCloseWindow()
        {
            if (CloseWindow != null)
                CloseWindow(this, new CloseWindowEventArgs { report = Report });
        }

        /// <summary>
        /// This event and most of the others below pass null as EventArgs, so handlers must not
        /// read e.
        /// </summary>
        protected void RaiseCreateNew()
        {
            if (CreateNew != null)
                CreateNew(this, null);
        }
        protected void RaiseSave()
        {
            if (Save != null)
                Save(this, null);
        }
        protected void RaiseSaveAs()
        {
            if (SaveAs != null)
                SaveAs(this, null);
        }
        protected void RaiseOrganizationData()
        {
            if (OrganizationData != null)
                OrganizationData(this, null);
        }
        protected void RaiseSavePacketAs()
        {
            if (SavePacketAs != null)
                SavePacketAs(this, null);
        }
        protected void RaiseSendPacket()
        {
            if (SendPacket != null)
                SendPacket(this, null);
        }
        protected void RaisePrintPacket()
        {
            if (PrintPacket != null)
                PrintPacket(this, null);
        }
        protected void RaiseLoad()
        {
            if (Load != null)
                Load(this, null);
        }
        protected void RaiseLoadFile()
        {
            if (LoadFile != null)
                LoadFile(this, null);
        }
        protected void RaiseOpenModels()
        {
            if (OpenModels != null)
                OpenModels(this, null);
        }
        protected void RaiseDocumentsSubmitterOpen()
        {
            if (DocumentsSubmitterOpen != null)
                DocumentsSubmitterOpen(this, null);
        }
        /// <summary>
        /// Two callers use this. The ribbon passes a null page with isRecurently true, and the page
        /// button passes the model's current page with false.
        /// </summary>
        protected void RaiseValidating(Page page, bool isRecurently)
        {
            if (Validating != null)
                Validating(this, new ValidatingEventArgs { Page=page, IsRecurently = isRecurently });
        }
        protected void RaiseAttachFile()
        {
            if (AttachFile != null)
                AttachFile(this, null);
        }      
        

        public event EventHandler AddSign;
        public event CloseWindowEventHandler CloseWindow;
        public event EventHandler CreateNew;
        public event EventHandler Save;        
        public event EventHandler SaveAs;
        public event EventHandler OrganizationData;
        public event EventHandler SavePacketAs;
        public event EventHandler SendPacket;
        public event EventHandler PrintPacket;
        public event EventHandler Load;
        public event EventHandler LoadFile;
        public event EventHandler OpenModels;
        public event EventHandler DocumentsSubmitterOpen;
        public event ValidatingEventHandler Validating;
        public event EventHandler AttachFile;
        

        /// <summary>
        /// Order matters: the controls must exist before the model is built on them, and the title
        /// overwrites the Text that InitializeComponent set.
        /// </summary>
        public EditorView()
        {
            InitializeComponent();          
            model = new EditorModel(this);
            contentPanel.AutoScrollPosition = new Point(0, 0);
            Title = "Анкета.Редактор " + GetType().Assembly.GetName().Version.ToString();
            if (!FileAssociation.IsAssociated(".xtdd"))
            {
                try
                {
                    // Cuts the path at the last backslash to get the executable's folder, e.g.
                    // C:\App\Editor.exe becomes C:\App, where anketa.ico is expected.
                    string iconPath = Application.ExecutablePath.Remove(Application.ExecutablePath.LastIndexOf('\\'));
                    iconPath = Path.Combine(iconPath, "anketa.ico");
                    // The catch below swallows any failure, so the editor still opens without the
                    // association; the check runs again at every start.
                    FileAssociation.Associate(".xtdd", "Editor.exe", "xtdd File", iconPath, Application.ExecutablePath);
                }
                catch
                {

                }
            }            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The ribbon is 144 px high and the split fills the rest, with a 250 px
        /// tree. In Panel2 the control added last docks first, so panelControl1 (65 px) sits on
        /// top, the hidden panel_file (40 px) sits below it, and contentPanel fills what remains.
        /// The create/clear page buttons, Save, Send and the submitter window start disabled, while
        /// the attach item and btn_file start hidden; outside code turns them on through the
        /// exposed properties. bbiOpenFile reuses the LoadFile click handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditorView));
            this.tlMain = new TreeList();
            this.colCaption = new TreeListColumn();
            this.repositoryItemHyperLinkEdit1 = new RepositoryItemHyperLinkEdit();
            this.imageList1 = new ImageList();
            this.splitContainerControl1 = new SplitContainerControl();
            this.contentPanel = new XtraScrollableControl();
            this.panelControl1 = new PanelControl();
            this.panel_file = new PanelControl();
            this.flow_panel = new FlowLayoutPanel();
            this.btnValidatePage = new SimpleButton();
            this.pictureBox1 = new PictureBox();
            this.lblPageCaption = new LabelControl();
            this.btnClearPage = new SimpleButton();
            this.btnCreatePage = new SimpleButton();
            this.ribbon = new RibbonControl();
            this.bbiSaveAs = new BarButtonItem();
            this.bbiSave = new BarButtonItem();
            this.bbiOrganizationData = new BarButtonItem();
            this.bbiAttachFile = new BarButtonItem();
            this.bbiLoadFile = new BarButtonItem();
            this.bbiSavePacket = new BarButtonItem();
            this.bbiSendPacket = new BarButtonItem();
            this.bbiPrintPacket = new BarButtonItem();
            this.bbiDocumentsSubmitterOpen = new BarButtonItem();
            this.bbiCreateNew = new BarButtonItem();
            this.bbiValidate = new BarButtonItem();
            this.bbiOpenFile = new BarButtonItem();
            this.bbiAddSign = new BarButtonItem();
            this.bbiImportModels = new BarButtonItem();
            this.rpAction = new RibbonPage();
            this.rpgAction = new RibbonPageGroup();
            this.rpgError = new RibbonPageGroup();
            this.rpgOrganization = new RibbonPageGroup();
            this.rpgSendPacket = new RibbonPageGroup();
            this.rpgPrint = new RibbonPageGroup();
            this.btn_file = new DropDownButton();
            this.popup_container = new PopupControlContainer();
            this.FormClosing += new FormClosingEventHandler(this.EditorView_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.tlMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemHyperLinkEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).BeginInit();
            this.SuspendLayout();
            // 
            // tlMain
            // 
            this.tlMain.Columns.AddRange(new TreeListColumn[] {
            this.colCaption});
            this.tlMain.Dock = DockStyle.Fill;
            this.tlMain.Location = new Point(0, 0);
            this.tlMain.Name = "tlMain";
            this.tlMain.RepositoryItems.AddRange(new RepositoryItem[] {
            this.repositoryItemHyperLinkEdit1});
            this.tlMain.Size = new Size(250, 557);
            this.tlMain.StateImageList = this.imageList1;
            this.tlMain.TabIndex = 8;
            // 
            // colCaption
            // 
            this.colCaption.Caption = "Наименование";
            this.colCaption.ColumnEdit = this.repositoryItemHyperLinkEdit1;
            this.colCaption.FieldName = "Caption";
            this.colCaption.MinWidth = 33;
            this.colCaption.Name = "colCaption";
            this.colCaption.Visible = true;
            this.colCaption.VisibleIndex = 0;
            // 
            // repositoryItemHyperLinkEdit1
            // 
            this.repositoryItemHyperLinkEdit1.AutoHeight = false;
            this.repositoryItemHyperLinkEdit1.Name = "repositoryItemHyperLinkEdit1";
            this.repositoryItemHyperLinkEdit1.Click += new EventHandler(this.repositoryItemHyperLinkEdit1_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "page_white.png");
            this.imageList1.Images.SetKeyName(1, "text_editor.png");
            this.imageList1.Images.SetKeyName(2, "grid.png");
            this.imageList1.Images.SetKeyName(3, "ui_combo_box_blue.png");
            this.imageList1.Images.SetKeyName(4, "stock_form_combobox.png");
            this.imageList1.Images.SetKeyName(5, "hyperlink_blue (1).png");
            this.imageList1.Images.SetKeyName(6, "accessories_dictionary (1).png");
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = DockStyle.Fill;
            this.splitContainerControl1.Location = new Point(0, 144);
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.tlMain);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            this.splitContainerControl1.Panel2.Controls.Add(this.contentPanel);
            this.splitContainerControl1.Panel2.Controls.Add(this.panel_file);
            this.splitContainerControl1.Panel2.Controls.Add(this.panelControl1);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new Size(1136, 557);
            this.splitContainerControl1.SplitterPosition = 250;
            this.splitContainerControl1.TabIndex = 9;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // contentPanel
            // 
            this.contentPanel.Dock = DockStyle.Fill;
            this.contentPanel.Location = new Point(0, 75);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new Size(881, 492);
            this.contentPanel.TabIndex = 0;
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.btnValidatePage);
            this.panelControl1.Controls.Add(this.pictureBox1);
            this.panelControl1.Controls.Add(this.lblPageCaption);
            this.panelControl1.Controls.Add(this.btnClearPage);
            this.panelControl1.Controls.Add(this.btnCreatePage);
            this.panelControl1.Controls.Add(this.btn_file);
            this.panelControl1.Dock = DockStyle.Top;
            this.panelControl1.Location = new Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new Size(881, 65);
            this.panelControl1.TabIndex = 1;
            // 
            // flow_panel
            // 
            this.flow_panel.Height = 36;
            this.flow_panel.Width = 881;
            this.flow_panel.Dock = DockStyle.Fill;
            this.flow_panel.FlowDirection = FlowDirection.LeftToRight;
            this.flow_panel.AutoScroll = true;
            this.flow_panel.HorizontalScroll.Visible = false;
            this.flow_panel.WrapContents = true;
            // 
            // panel_file
            // 
            this.panel_file.Dock = DockStyle.Top;
            this.panel_file.Location = new Point(0, 65);
            this.panel_file.Name = "panel_file";
            this.panel_file.Size = new Size(881, 40);
            this.panel_file.TabIndex = 1;
            this.panel_file.Controls.Add(this.flow_panel);
            this.panel_file.Visible = false;
            // 
            // btnValidatePage
            // 
            this.btnValidatePage.Location = new Point(236, 36);
            this.btnValidatePage.Name = "btnValidatePage";
            this.btnValidatePage.Size = new Size(75, 23);
            this.btnValidatePage.TabIndex = 4;
            this.btnValidatePage.Text = "Проверить";
            this.btnValidatePage.Click += new EventHandler(this.btnValidatePage_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.info_box_blue;
            this.pictureBox1.Location = new Point(20, 17);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(33, 32);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // lblPageCaption
            // 
            this.lblPageCaption.Location = new Point(74, 7);
            this.lblPageCaption.Name = "lblPageCaption";
            this.lblPageCaption.Size = new Size(0, 13);
            this.lblPageCaption.TabIndex = 2;
            // 
            // btnClearPage
            // 
            this.btnClearPage.Enabled = false;
            this.btnClearPage.Location = new Point(155, 36);
            this.btnClearPage.Name = "btnClearPage";
            this.btnClearPage.Size = new Size(75, 23);
            this.btnClearPage.TabIndex = 1;
            this.btnClearPage.Text = "Очистить";
            this.btnClearPage.Click += new EventHandler(this.btnClearPage_Click_1);
            // 
            // btnCreatePage
            // 
            this.btnCreatePage.Enabled = false;
            this.btnCreatePage.Location = new Point(74, 36);
            this.btnCreatePage.Name = "btnCreatePage";
            this.btnCreatePage.Size = new Size(75, 23);
            this.btnCreatePage.TabIndex = 0;
            this.btnCreatePage.Text = "Создать";
            this.btnCreatePage.Click += new EventHandler(this.btnCreatePage_Click_1);
            // 
            // popup_container
            // 
            this.popup_container.Width = 148;
            this.popup_container.Height = 5;
            this.popup_container.BackColor = Color.White;
            this.popup_container.CloseOnOuterMouseClick = false;
            this.popup_container.CloseOnLostFocus = false;
            this.popup_container.AutoSize = true;
            this.popup_container.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // 
            // btn_file
            // 
            this.btn_file.Location = new Point(317, 36);
            this.btn_file.MenuManager = this.ribbon.Manager;
            this.btn_file.Name = "btn_file";
            this.btn_file.Size = new Size(35, 23);
            this.btn_file.TabIndex = 2;
            this.btn_file.Image = Resources.attach20;
            this.btn_file.ImageLocation = ImageLocation.TopCenter;
            this.btn_file.DropDownControl = this.popup_container;
            this.btn_file.Visible = false;
            // 
            // ribbon
            // 
            this.ribbon.ApplicationButtonText = null;
            this.ribbon.ApplicationIcon = Resources.anketa;
            this.ribbon.ExpandCollapseItem.Id = 0;
            this.ribbon.ExpandCollapseItem.Name = "";
            this.ribbon.Items.AddRange(new BarItem[] {
            this.ribbon.ExpandCollapseItem,
            this.bbiSaveAs,
            this.bbiSave,
            this.bbiLoadFile,
            this.bbiSavePacket,
            this.bbiSendPacket,
            this.bbiPrintPacket,
            this.bbiDocumentsSubmitterOpen,
            this.bbiCreateNew,
            this.bbiValidate,
            this.bbiOpenFile,
            this.bbiAddSign,
            this.bbiImportModels});
            this.ribbon.Location = new Point(0, 0);
            this.ribbon.MaxItemId = 16;
            this.ribbon.Name = "ribbon";
            this.ribbon.Pages.AddRange(new RibbonPage[] {
            this.rpAction});
            this.ribbon.Size = new Size(1136, 144);
            this.ribbon.Toolbar.ItemLinks.Add(this.bbiCreateNew);
            this.ribbon.Toolbar.ItemLinks.Add(this.bbiSaveAs);
            this.ribbon.Toolbar.ItemLinks.Add(this.bbiLoadFile);
            // 
            // bbiSaveAs
            // 
            this.bbiSaveAs.Caption = "Сохранить отчёт как...";
            this.bbiSaveAs.Glyph = Resources._32_сохранить;
            this.bbiSaveAs.Id = 4;
            this.bbiSaveAs.Name = "bbiSaveAs";
            this.bbiSaveAs.RibbonStyle = RibbonItemStyles.Large;
            this.bbiSaveAs.ItemClick += new ItemClickEventHandler(this.bbiSaveAs_ItemClick);
            // 
            // bbiAttachFile
            // 
            this.bbiAttachFile.Caption = "Прикрепить файл";
            this.bbiAttachFile.Visibility = BarItemVisibility.Never;
            this.bbiAttachFile.Id = 31;
            this.bbiAttachFile.LargeGlyph = Resources.attach;
            this.bbiAttachFile.Name = "bbiAttachFile";
            this.bbiAttachFile.RibbonStyle = RibbonItemStyles.Large;
            this.bbiAttachFile.ItemClick += new ItemClickEventHandler(this.bbiAttachFile_ItemClick);
            // 
            // bbiSave
            // 
            this.bbiSave.Caption = "Сохранить отчёт";
            this.bbiSave.Enabled = false;
            this.bbiSave.Glyph = Resources._32_сохранить;
            this.bbiSave.Id = 21;
            this.bbiSave.Name = "bbiSave";
            this.bbiSave.RibbonStyle = RibbonItemStyles.Large;
            this.bbiSave.ItemClick += new ItemClickEventHandler(this.bbiSave_ItemClick);
            // 
            // bbiOrganizationData
            // 
            this.bbiOrganizationData.Caption = "Реквизиты организации";
            this.bbiOrganizationData.Glyph = Resources.organization;
            this.bbiOrganizationData.Id = 20;
            this.bbiOrganizationData.Name = "bbiOrganizationData";
            this.bbiOrganizationData.RibbonStyle = RibbonItemStyles.Large;
            this.bbiOrganizationData.ItemClick += new ItemClickEventHandler(this.bbiOrganizationData_ItemClick);
            // 
            // bbiLoadFile
            // 
            this.bbiLoadFile.Caption = "Открыть...";
            this.bbiLoadFile.Glyph = Resources._32_открыть;
            this.bbiLoadFile.Id = 5;
            this.bbiLoadFile.Name = "bbiLoadFile";
            this.bbiLoadFile.RibbonStyle = RibbonItemStyles.Large;
            this.bbiLoadFile.ItemClick += new ItemClickEventHandler(this.bbiLoadFile_ItemClick);
            // 
            // bbiSavePacket
            // 
            this.bbiSavePacket.Caption = "Сформировать пакет для отправки";
            this.bbiSavePacket.Glyph = Resources.save_packet;
            this.bbiSavePacket.Id = 6;
            this.bbiSavePacket.Name = "bbiSavePacket";
            this.bbiSavePacket.RibbonStyle = RibbonItemStyles.Large;
            this.bbiSavePacket.ItemClick += new ItemClickEventHandler(this.bbiSavePacket_ItemClick);
            // 
            // bbiSendPacket
            // 
            this.bbiSendPacket.Caption = "Отправка пакета";
            this.bbiSendPacket.Glyph = Resources.email_send;
            this.bbiSendPacket.Id = 7;
            this.bbiSendPacket.Name = "bbiSendPacket";
            this.bbiSendPacket.RibbonStyle = RibbonItemStyles.Large;
            this.bbiSendPacket.ItemClick += new ItemClickEventHandler(this.bbiSendPacket_ItemClick);
            this.bbiSendPacket.Enabled = false;
            // 
            // bbiPrintPacket
            // 
            this.bbiPrintPacket.Caption = "Печать";
            this.bbiPrintPacket.Glyph = Resources.printer_3;
            this.bbiPrintPacket.Id = 10;
            this.bbiPrintPacket.Name = "bbiPrintPacket";
            this.bbiPrintPacket.RibbonStyle = RibbonItemStyles.Large;
            this.bbiPrintPacket.ItemClick += new ItemClickEventHandler(this.bbiPrintPacket_ItemClick);
            // 
            // bbiDocumentsSubmitterOpen
            // 
            this.bbiDocumentsSubmitterOpen.Caption = "Окно отправки пакетов";
            this.bbiDocumentsSubmitterOpen.Glyph = Resources.gnome_mail_send_receive;
            this.bbiDocumentsSubmitterOpen.Id = 8;
            this.bbiDocumentsSubmitterOpen.Name = "bbiDocumentsSubmitterOpen";
            this.bbiDocumentsSubmitterOpen.RibbonStyle = RibbonItemStyles.Large;
            this.bbiDocumentsSubmitterOpen.ItemClick += new ItemClickEventHandler(this.bbiDocumentsSubmitterOpen_ItemClick);
            this.bbiDocumentsSubmitterOpen.Enabled = false;
            // 
            // bbiCreateNew
            // 
            this.bbiCreateNew.Caption = "Создать";
            this.bbiCreateNew.Glyph = Resources._32_создать;
            this.bbiCreateNew.Id = 9;
            this.bbiCreateNew.Name = "bbiCreateNew";
            this.bbiCreateNew.RibbonStyle = RibbonItemStyles.Large;
            this.bbiCreateNew.ItemClick += new ItemClickEventHandler(this.bbiCreateNew_ItemClick);
            // 
            // bbiValidate
            // 
            this.bbiValidate.Caption = "Проверить ошибки";
            this.bbiValidate.Glyph = Resources.warning;
            this.bbiValidate.Id = 12;
            this.bbiValidate.Name = "bbiValidate";
            this.bbiValidate.RibbonStyle = RibbonItemStyles.Large;
            this.bbiValidate.ItemClick += new ItemClickEventHandler(this.bbiValidate_ItemClick);
            // 
            // bbiOpenFile
            // 
            this.bbiOpenFile.Caption = "Открыть";
            this.bbiOpenFile.Id = 13;
            this.bbiOpenFile.LargeGlyph = Resources._32_открыть;
            this.bbiOpenFile.Name = "bbiOpenFile";
            this.bbiOpenFile.RibbonStyle = RibbonItemStyles.Large;
            this.bbiOpenFile.ItemClick += new ItemClickEventHandler(this.bbiLoadFile_ItemClick);
            // 
            // bbiAddSign
            // 
            this.bbiAddSign.Caption = "Добавить подпись";
            this.bbiAddSign.Glyph = Resources.add_sign;
            this.bbiAddSign.Id = 14;
            this.bbiAddSign.Name = "bbiAddSign";
            this.bbiAddSign.RibbonStyle = RibbonItemStyles.Large;
            this.bbiAddSign.ItemClick += new ItemClickEventHandler(this.bbiAddSign_ItemClick);
            // 
            // bbiImportModels
            // 
            this.bbiImportModels.Caption = "Обновить список моделей";
            this.bbiImportModels.Id = 15;
            this.bbiImportModels.LargeGlyph = Resources.refresh_model;
            this.bbiImportModels.Name = "bbiImportModels";
            this.bbiImportModels.RibbonStyle = RibbonItemStyles.Large;
            this.bbiImportModels.ItemClick += new ItemClickEventHandler(this.bbiImportModels_ItemClick);
            // 
            // rpAction
            // 
            this.rpAction.Groups.AddRange(new RibbonPageGroup[] {
            this.rpgAction,
            this.rpgError,
            this.rpgOrganization,
            this.rpgSendPacket,
            this.rpgPrint});
            this.rpAction.Name = "rpAction";
            this.rpAction.Text = "Главная";
            // 
            // rpgAction
            // 
            this.rpgAction.ItemLinks.Add(this.bbiCreateNew);
            this.rpgAction.ItemLinks.Add(this.bbiSaveAs);
            this.rpgAction.ItemLinks.Add(this.bbiSave);
            this.rpgAction.ItemLinks.Add(this.bbiOpenFile);
            this.rpgAction.ItemLinks.Add(this.bbiImportModels);
            this.rpgAction.ItemLinks.Add(this.bbiAttachFile);
            this.rpgAction.Name = "rpgAction";
            this.rpgAction.Text = "Файл";
            // 
            // rpgError
            // 
            this.rpgError.ItemLinks.Add(this.bbiValidate);
            this.rpgError.Name = "rpgError";
            this.rpgError.Text = "";
            // 
            // rpgOrganization
            // 
            this.rpgOrganization.ItemLinks.Add(this.bbiOrganizationData);
            this.rpgOrganization.Name = "rpgOrganization";
            this.rpgOrganization.Text = "Реквизиты";
            // 
            // rpgSendPacket
            // 
            this.rpgSendPacket.ItemLinks.Add(this.bbiSavePacket);
            this.rpgSendPacket.ItemLinks.Add(this.bbiAddSign);
            this.rpgSendPacket.ItemLinks.Add(this.bbiSendPacket);
            this.rpgSendPacket.ItemLinks.Add(this.bbiDocumentsSubmitterOpen);
            this.rpgSendPacket.Name = "rpgSendPacket";
            this.rpgSendPacket.Text = "Отправка пакета";
            // 
            // rpgPrint
            // 
            this.rpgPrint.ItemLinks.Add(this.bbiPrintPacket);
            this.rpgPrint.Name = "rpgPrint";
            this.rpgPrint.Text = "";
            // 
            // EditorView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1136, 701);
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.ribbon);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EditorView";
            this.Ribbon = this.ribbon;
            this.Text = "Анкета. Редактор";
            this.WindowState = FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.tlMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemHyperLinkEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).EndInit();
            this.ResumeLayout(false);
        }
        
        /// <summary>
        /// Gives BaseView the tree; the setter only swaps the field and leaves the control already
        /// placed in Panel1.
        /// </summary>
        public override TreeList tlControls
        {
            get
            {
                return tlMain;
            }
            set
            {
                tlMain = value;
            }
        }

        public string PageCaption
        {
            get
            {
                return lblPageCaption.Text;
            }

            set
            {
                lblPageCaption.Text = value;
            }

        }

        /// <summary>
        /// Thin wrapper over the form's Text, used by the constructor to set the versioned caption.
        /// </summary>
        public string Title
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }

        public bool IsLoadPage(Page page)
        {
            return model.IsLoadPage(page);
        }

        public void LoadAllPages()
        {
            model.LoadAllPages();
        }

        /// <summary>
        /// Runs on a click in the caption column. Only a Page node navigates; any other focused
        /// control type is ignored.
        /// </summary>
        private void repositoryItemHyperLinkEdit1_Click(object sender, EventArgs e)
        {
            BaseControl c = GetFocusedControl();
            if (c is Page) model.ShowPage(c as Page);
        }

        private void bbiSaveAs_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaiseSaveAs();
        }        

        private void bbiSave_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaiseSave();
        }

        private void bbiOrganizationData_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaiseOrganizationData();
        }

        private void bbiLoadFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaiseLoadFile();
        }
     
        private void bbiSavePacket_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaiseSavePacketAs();
        }

        private void bbiSendPacket_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaiseSendPacket();
        }

        private void bbiPrintPacket_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaisePrintPacket();
        }

        private void bbiDocumentsSubmitterOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaiseDocumentsSubmitterOpen();
        }

        private void bbiAttachFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaiseAttachFile();
        }

        public void ReInit()
        {
            model.ReInit();
        }

        private void bbiCreateNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaiseCreateNew();
        }

        /// <summary>
        /// Create and Clear toggle each other. Create is disabled before the page is loaded and
        /// shown, then Clear is enabled, so after each click only one of the two is active.
        /// </summary>
        private void btnCreatePage_Click_1(object sender, EventArgs e)
        {
            btnCreatePage.Enabled = false;
            // The page is loaded into the model before ShowPage displays it, so ShowPage works on
            // the freshly loaded content.
            model.LoadPage(model.CurrentPage);
            model.ShowPage(model.CurrentPage);           
            btnClearPage.Enabled = true;
        }

        public void ShowFirstPage()
        {
            model.ShowFirstPage();
        }

        public ScrollableControl GetPage(Page page)
        {
            return model.GetPage(page);
        }

        public Page CurrentPage
        {
            get { return model.CurrentPage; }
        }

        public System.Windows.Forms.Control GetControl(string pageName, string controlName,Page page = null)
        {
            return model.GetControl(pageName, controlName,page);
        }

        public void LoadPage(Page page)
        {
            model.LoadPage(page);
        }

        /// <summary>
        /// Mirror of the create handler: the model clears the current page, then Create becomes
        /// available again.
        /// </summary>
        private void btnClearPage_Click_1(object sender, EventArgs e)
        {
            btnClearPage.Enabled = false;
            model.ClearCurrentPage();
            btnCreatePage.Enabled = true;
        }

        public SimpleButton CreatePageButton
        {
            get { return btnCreatePage; }
        }

        public SimpleButton ClearPageButton
        {
            get { return btnClearPage; }
        }

        /// <summary>
        /// Ribbon check: no page plus the recursive flag, meaning the handler decides the
        /// whole-report scope.
        /// </summary>
        private void bbiValidate_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaiseValidating(null,true);
        }

        /// <summary>
        /// Header-bar check limited to the page currently shown, without recursion.
        /// </summary>
        private void btnValidatePage_Click(object sender, EventArgs e)
        {
            RaiseValidating(model.CurrentPage, false);
        }

        public XtraScrollableControl ContentPanel
        {
            get
            {
                return contentPanel;
            }
        }

        private void bbiAddSign_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaiseAddSign();
        }

        private void bbiImportModels_ItemClick(object sender, ItemClickEventArgs e)
        {
            RaiseOpenModels();
        }

        /// <summary>
        /// The ribbon item is hidden by default (Visibility Never), and outside code reaches it
        /// through this property.
        /// </summary>
        public BarButtonItem AttachFileButton
        {
            get
            {
                return bbiAttachFile;
            }
            set
            {
                bbiAttachFile = value;
            }
        }

        private void EditorView_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The report lives on the model rather than the view, which is why CloseWindow and the
        /// page operations all see the same instance.
        /// </summary>
        public override ControlModel.Report Report
        {
            get
            {
                return model.Report;
            }
            set
            {
                model.Report = value;
            }
        }

        /// <summary>
        /// Wrapping left-to-right strip inside panel_file, with horizontal scrolling hidden; it is
        /// only seen once panel_file is made visible.
        /// </summary>
        public FlowLayoutPanel FlowPanel
        {
            get
            {
                return flow_panel;
            }
            set
            {
                flow_panel = value;
            }
        }

        /// <summary>
        /// Hidden by default; making it visible pushes contentPanel down by 40 px because of the
        /// top docking.
        /// </summary>
        public PanelControl PanelFile
        {
            get
            {
                return panel_file;
            }
            set
            {
                panel_file = value;
            }
        }

        public PageViewInfoCollection PagePanels
        {
            get { return model.PagePanels; }
        }

        /// <summary>
        /// Starts disabled, so outside code must enable it through this property before a plain
        /// Save is possible.
        /// </summary>
        public BarButtonItem SaveButton
        {
            get
            {
                return bbiSave;
            }
            set
            {
                bbiSave = value;
            }
        }

        private void EditorView_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Deletes this program's own work folder under "temp", recursively, on every close;
            // other editors' folders stay. A file still locked keeps the folder for a later close.
            string tempDir = Config.GetTempPath();
            // The existence check avoids an exception when no work folder was ever created.
            if (Directory.Exists(tempDir))
            {
                // Only IOException is caught, so other exceptions from the delete leave this
                // handler.
                try { Directory.Delete(tempDir, true); }
                catch (IOException) { }
            }
        }       
    }
}
