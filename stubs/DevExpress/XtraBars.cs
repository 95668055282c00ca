// Stands in for DevExpress (no registry serves it): XtraBars items and the ribbon, on Windows Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility
    {
        Always,
        Never,
        OnlyInCustomizing,
        OnlyInRuntime
    }

    /// <summary>
    /// Empty in this stub, unlike DevExpress, where the bar manager owns and manages the bars and
    /// their items.
    /// </summary>
    public class BarManager : Component
    {
    }

    public class ItemClickEventArgs : EventArgs
    {
        /// <summary>
        /// The link itself is not kept, unlike the DevExpress arguments, which also expose it as
        /// Link; here a link serves only to find the item when no item is given.
        /// </summary>
        public ItemClickEventArgs(BarItem item, BarItemLink link) => Item = item ?? link?.Item;

        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItem : Component
    {
        private string caption;
        private Image glyph;
        private Image largeGlyph;
        private bool enabled = true;
        private BarItemVisibility visibility;

        public event ItemClickEventHandler ItemClick;

        // Raised when something the shown buttons follow changes.
        internal event EventHandler Changed;

        public int Id { get; set; }
        public string Name { get; set; }

        public string Caption
        {
            get { return caption; }
            set { Set(ref caption, value); }
        }

        public Image Glyph
        {
            get { return glyph; }
            set { Set(ref glyph, value); }
        }

        public Image LargeGlyph
        {
            get { return largeGlyph; }
            set { Set(ref largeGlyph, value); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { Set(ref enabled, value); }
        }

        public BarItemVisibility Visibility
        {
            get { return visibility; }
            set { Set(ref visibility, value); }
        }

        internal bool Shown => visibility == BarItemVisibility.Always || visibility == BarItemVisibility.OnlyInRuntime;

        public void PerformClick()
        {
            if (enabled && visibility != BarItemVisibility.Never)
                ItemClick?.Invoke(this, new ItemClickEventArgs(this, null));
        }

        private void Set<T>(ref T field, T value)
        {
            field = value;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class BarButtonItem : BarItem
    {
        public RibbonItemStyles RibbonStyle { get; set; }
    }

    public class BarItemLink
    {
        internal BarItemLink(BarItem item) => Item = item;

        public BarItem Item { get; }
    }

    public class BarItemLinkCollection : IEnumerable<BarItemLink>
    {
        private readonly List<BarItemLink> links = new List<BarItemLink>();

        internal event EventHandler Changed;
        public int Count => links.Count;
        public BarItemLink this[int index] => links[index];

        public BarItemLink Add(BarItem item)
        {
            BarItemLink link = new BarItemLink(item);
            links.Add(link);
            Changed?.Invoke(this, EventArgs.Empty);
            return link;
        }

        public IEnumerator<BarItemLink> GetEnumerator() => links.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => links.GetEnumerator();
    }

    public class PopupControlContainer : Panel
    {
        public bool CloseOnOuterMouseClick { get; set; }
        public bool CloseOnLostFocus { get; set; }
    }

    public class BarItems : Collection<BarItem>
    {
        public void AddRange(BarItem[] items)
        {
            foreach (BarItem item in items)
                Add(item);
        }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    [Flags]
    public enum RibbonItemStyles
    {
        Default = 0,
        Large = 1,
        SmallWithText = 2,
        SmallWithoutText = 4,
        All = 7
    }

    public class RibbonForm : Form
    {
        private RibbonControl ribbon;

        public RibbonControl Ribbon
        {
            get { return ribbon; }
            set
            {
                ribbon = value;
                if (value != null && value.Parent != this)
                    Controls.Add(value);
            }
        }
    }

    public class RibbonPage
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public RibbonPageGroupCollection Groups { get; } = new RibbonPageGroupCollection();
    }

    public class RibbonPageGroup
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class RibbonQuickAccessToolbar
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class RibbonPageGroupCollection : ObservableCollection<RibbonPageGroup>
    {
        public void AddRange(RibbonPageGroup[] groups)
        {
            foreach (RibbonPageGroup group in groups)
                Add(group);
        }
    }

    public class RibbonPageCollection : ObservableCollection<RibbonPage>
    {
        public void AddRange(RibbonPage[] pages)
        {
            foreach (RibbonPage page in pages)
                Add(page);
        }
    }

    // A panel docked on top: a strip with the application button, the quick access toolbar and the
    // expand/collapse button, over a tab per page holding a group box per group with a button per item link.
    public class RibbonControl : Control, ISupportInitialize
    {
        private const int StripHeight = 28;
        private const int GroupHeight = 94;
        private const int LargeHeight = 66;
        private const int SmallHeight = 22;

        private readonly BarButtonItem expandCollapseItem = new BarButtonItem();
        private readonly Panel strip = new Panel { Dock = DockStyle.Top, Height = StripHeight };
        private readonly Button applicationButton = new Button { Location = new Point(2, 2), Height = SmallHeight };
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly List<RibbonButton> buttons = new List<RibbonButton>();
        private int initCount;
        private bool collapsed;

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            strip.Controls.Add(applicationButton);
            Controls.Add(tabs);
            Controls.Add(strip);
            expandCollapseItem.ItemClick += (s, e) => SetCollapsed(!collapsed);
            Pages.CollectionChanged += OnStructureChanged;
            Toolbar.ItemLinks.Changed += OnStructureChanged;
            SetCollapsed(false);
        }

        public string ApplicationButtonText
        {
            get { return applicationButton.Text; }
            set
            {
                applicationButton.Text = value;
                LayoutButtons();
            }
        }

        public Image ApplicationIcon
        {
            get { return applicationButton.Image; }
            set
            {
                applicationButton.Image = value;
                LayoutButtons();
            }
        }

        public BarItem ExpandCollapseItem => expandCollapseItem;
        public BarItems Items { get; } = new BarItems();
        public int MaxItemId { get; set; }
        public RibbonPageCollection Pages { get; } = new RibbonPageCollection();
        public RibbonQuickAccessToolbar Toolbar { get; } = new RibbonQuickAccessToolbar();
        public BarManager Manager { get; } = new BarManager();

        public void BeginInit() => initCount++;

        public void EndInit()
        {
            initCount = Math.Max(0, initCount - 1);
            if (initCount == 0)
                Build();
        }

        private void SetCollapsed(bool value)
        {
            collapsed = value;
            expandCollapseItem.Caption = value ? "Expand" : "Collapse";
            Height = OwnHeight;
        }

        // The ribbon's height is its own, whatever height it is given; a page's groups scroll sideways below them.
        private int OwnHeight => StripHeight + (collapsed ? 24 : GroupHeight + 30 + SystemInformation.HorizontalScrollBarHeight);

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            => base.SetBoundsCore(x, y, width, OwnHeight, specified);

        private void OnStructureChanged(object sender, EventArgs e)
        {
            if (initCount == 0)
                Build();
        }

        private void Build()
        {
            int selected = tabs.SelectedIndex;
            foreach (RibbonButton button in buttons)
            {
                button.Item.Changed -= OnItemChanged;
                button.Dispose();
            }
            buttons.Clear();
            while (tabs.TabPages.Count > 0)
            {
                TabPage old = tabs.TabPages[0];
                tabs.TabPages.RemoveAt(0);
                old.Dispose();
            }
            foreach (BarItemLink link in Toolbar.ItemLinks)
                strip.Controls.Add(MakeButton(link.Item, false));
            strip.Controls.Add(MakeButton(expandCollapseItem, false));
            foreach (RibbonPage page in Pages)
            {
                page.Groups.CollectionChanged -= OnStructureChanged;
                page.Groups.CollectionChanged += OnStructureChanged;
                TabPage tab = new TabPage(page.Text ?? page.Name ?? string.Empty) { AutoScroll = true };
                foreach (RibbonPageGroup group in page.Groups)
                {
                    group.ItemLinks.Changed -= OnStructureChanged;
                    group.ItemLinks.Changed += OnStructureChanged;
                    GroupBox box = new GroupBox { Text = group.Text ?? group.Name ?? string.Empty };
                    foreach (BarItemLink link in group.ItemLinks)
                        box.Controls.Add(MakeButton(link.Item, true));
                    tab.Controls.Add(box);
                }
                tabs.TabPages.Add(tab);
            }
            if (selected >= 0 && selected < tabs.TabPages.Count)
                tabs.SelectedIndex = selected;
            LayoutButtons();
        }

        private RibbonButton MakeButton(BarItem item, bool inGroup)
        {
            RibbonButton button = new RibbonButton { Item = item, InGroup = inGroup };
            button.Click += (s, e) => item.PerformClick();
            item.Changed += OnItemChanged;
            buttons.Add(button);
            UpdateButton(button);
            return button;
        }

        // Shows the item as it is now: caption, glyph, enabled, visible, large or small.
        private void UpdateButton(RibbonButton button)
        {
            BarItem item = button.Item;
            RibbonItemStyles style = item is BarButtonItem ? ((BarButtonItem)item).RibbonStyle : RibbonItemStyles.Default;
            bool large = button.InGroup && ((style & RibbonItemStyles.Large) != 0
                || (style == RibbonItemStyles.Default || style == RibbonItemStyles.All) && item.LargeGlyph != null);
            button.Image = large ? item.LargeGlyph ?? item.Glyph : item.Glyph ?? item.LargeGlyph;
            button.Text = button.Image != null && style == RibbonItemStyles.SmallWithoutText ? string.Empty : item.Caption ?? string.Empty;
            button.TextImageRelation = large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            button.Enabled = item.Enabled;
            button.Visible = item.Shown;
            button.Large = large;
            FitButton(button, large);
        }

        private void FitButton(Button button, bool large)
        {
            int textWidth = button.Text.Length == 0 ? 0 : TextRenderer.MeasureText(button.Text, Font).Width;
            int imageWidth = button.Image == null || large ? 0 : button.Image.Width + 4;
            button.Size = new Size(Math.Max(large ? 48 : SmallHeight, textWidth + imageWidth + 12), large ? LargeHeight : SmallHeight);
        }

        private void OnItemChanged(object sender, EventArgs e)
        {
            foreach (RibbonButton button in buttons)
            {
                if (button.Item == sender)
                    UpdateButton(button);
            }
            LayoutButtons();
        }

        // Places the shown buttons: in a row on the strip; in a group large ones full height, small ones three to a column.
        private void LayoutButtons()
        {
            FitButton(applicationButton, false);
            int x = applicationButton.Right + 6;
            foreach (Control control in strip.Controls)
            {
                RibbonButton button = control as RibbonButton;
                if (button != null && button.Item.Shown)
                {
                    button.Location = new Point(x, 2);
                    x += button.Width + 2;
                }
            }
            foreach (TabPage tab in tabs.TabPages)
            {
                int groupX = 2 + tab.AutoScrollPosition.X;
                foreach (Control box in tab.Controls)
                {
                    int left = 6, row = 0, columnWidth = 0;
                    foreach (RibbonButton button in box.Controls)
                    {
                        if (!button.Item.Shown)
                            continue;
                        bool large = button.Large;
                        FitButton(button, large);
                        if (large && row > 0)
                        {
                            left += columnWidth + 2;
                            row = columnWidth = 0;
                        }
                        button.Location = new Point(left, 18 + row * (SmallHeight + 1));
                        columnWidth = Math.Max(columnWidth, button.Width);
                        if (large || ++row == 3)
                        {
                            left += columnWidth + 2;
                            row = columnWidth = 0;
                        }
                    }
                    left += row > 0 ? columnWidth + 2 : 0;
                    int captionWidth = TextRenderer.MeasureText(box.Text, Font).Width + 16;
                    box.Bounds = new Rectangle(groupX, 2, Math.Max(left + 4, captionWidth), GroupHeight);
                    groupX = box.Right + 4;
                }
            }
        }

        private class RibbonButton : Button
        {
            public BarItem Item { get; set; }
            public bool InGroup { get; set; }
            public bool Large { get; set; }
        }
    }
}
