/*
 * Tracks the panel created for each page by name and raises Changed on additions and removals.
 * RemovePanel only unregisters a panel. DisposePanel disposes and unregisters the named page's
 * panel and the panels of its nested pages. ReInit disposes and clears everything without raising
 * Changed.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using torbetra.Common.ControlModel;

namespace torbetra.Common.View
{
    public class PageViewInfoCollectionChangeEventArgs
    {
        public PageViewInfo page;
        public ChangeType type;
    }

    public class PageViewInfoCollection
    {
        /// <summary>
        /// Dictionary.Add throws on a duplicate name, and the indexer throws on a missing one.
        /// </summary>
        private Dictionary<string, PageViewInfo> _PagePanels = new Dictionary<string, PageViewInfo>();

        public Dictionary<string, PageViewInfo> PagePanels
        {
            get { return _PagePanels; }
        }

        public event PageViewInfoCollectionChangeEventHandler Changed;

        protected void RaiseChanged(PageViewInfoCollectionChangeEventArgs e)
        {
            // Copying the delegate first means that unsubscribing between the null check and the
            // call cannot make the call fail.
            PageViewInfoCollectionChangeEventHandler handler = Changed;
            if (handler != null)
                handler(this, e);
        }

        public ScrollableControl GetPanel(string name)
        {
            return _PagePanels[name].panel;
        }

        public void AddPanel(string name, Page page, ScrollableControl panel)
        {
            PageViewInfo info = new PageViewInfo() { page = page, panel = panel };
            _PagePanels.Add(name, info);
            RaiseChanged(new PageViewInfoCollectionChangeEventArgs() { page = info, type = ChangeType.Add });
        }

        public void RemovePanel(string name)
        {
            PageViewInfo info = _PagePanels[name];
            _PagePanels.Remove(name);
            RaiseChanged(new PageViewInfoCollectionChangeEventArgs() { page = info, type = ChangeType.Remove });
        }

        public void DisposePanel(string name)
        {
            // The info is read before DisposingPanels removes entries, so the event can still
            // carry it. Entries are removed by page Name.
            PageViewInfo info = _PagePanels[name];
            DisposingPanels(info.page);
            RaiseChanged(new PageViewInfoCollectionChangeEventArgs() { page = info, type = ChangeType.Remove });
        }

        private void DisposingPanels(Page p)
        {
            if (_PagePanels.ContainsKey(p.Name))
            {
                _PagePanels[p.Name].panel.Dispose();
                _PagePanels.Remove(p.Name);
            }
            // Recursion follows only direct Page children, so pages nested under non-Page controls
            // are not reached.
            foreach (BaseControl child in p.Children)
            {
                if (child is Page)
                    DisposingPanels(child as Page);
            }
        }

        public bool PanelExists(string name)
        {
            return _PagePanels.ContainsKey(name);
        }

        public Dictionary<string, PageViewInfo>.ValueCollection GetValues()
        {
            return _PagePanels.Values;
        }

        public void ReInit()
        {
            // The dictionary is cleared only after the loop, because changing it during
            // enumeration would throw.
            foreach (PageViewInfo info in _PagePanels.Values)
                info.panel.Dispose();
            _PagePanels.Clear();
        }
    }
}
