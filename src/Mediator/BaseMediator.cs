using torbetra.Common.ControlModel;
using torbetra.Common.View;

namespace torbetra.Common.Mediator
{
    /// <summary>
    /// Controller of a window that shows a report in its tree list.
    /// </summary>
    public abstract class BaseMediator
    {
        public ITreeListWindow View { get; protected set; }

        public virtual Report Report { get; set; }

        /// <summary>
        /// Called for each control whose tree node has just been made.
        /// </summary>
        public abstract void PostProcessingControlAdd(BaseControl control);
    }
}
