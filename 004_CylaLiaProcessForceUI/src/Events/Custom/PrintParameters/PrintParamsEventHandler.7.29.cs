/*
 * Overrides five after-event callbacks of ApplicationItemEvent (gained focus, lost focus, combo
 * select, click, double click), each with an empty body, so these events run no code of this
 * class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Any callback not overridden here keeps the behaviour of the ApplicationItemEvent base class.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }

}
