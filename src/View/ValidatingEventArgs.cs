/*
 * Carries the page to validate and the IsRecurently flag.
 */
using torbetra.Common.ControlModel;

namespace torbetra.Common.View
{
    public class ValidatingEventArgs
    {
        public Page Page { get; set; }
        public bool IsRecurently { get; set; }
    }
}
