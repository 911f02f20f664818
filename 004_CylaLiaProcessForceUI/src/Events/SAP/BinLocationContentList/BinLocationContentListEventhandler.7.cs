/*
 * Handles events only for form type 1470000164: before that form loads, it consumes a one-shot
 * flag set on the selection event handler and, when the flag was set, hides item 1470000007 on the
 * new form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentList
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection;

    [EnableEvent("1470000164")]
    class BinLocationContentListEventhandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool res = itemEvent.FormType == 1470000164;
            return res;
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (BinLocationContentListSelectionEventhandler.DisableBack)
            {
                // The flag is cleared before hiding so it affects only this one form load, and
                // later loads of the form show the item again.
                BinLocationContentListSelectionEventhandler.DisableBack = false;
                itemEvent.CurrentForm.Items.Item("1470000007").Visible = false;
            }
        }
    }
}
