/*
 * Pairs a model Page with the scrollable panel that displays it.
 */
using System.Windows.Forms;
using torbetra.Common.ControlModel;

namespace torbetra.Common.View
{
    public class PageViewInfo
    {
        public ScrollableControl panel { get; set; }
        public Page page { get; set; }
    }
}
