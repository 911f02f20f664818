/*
 * When form type 1470000164 loads and the static DisableBack flag on the selection handler is set,
 * item "1470000007" is hidden and the flag is cleared, so each setting of the flag affects only
 * one load.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentList
{
    [EnableEvent("1470000164")]
    class BinLocationContentListEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Disable back button
            if (BinLocationContentListSelectionEventhandler.DisableBack == true)
            {
                // The flag is reset here, so later loads of this form leave the item visible
                // unless the flag is set again.
                BinLocationContentListSelectionEventhandler.DisableBack = false;
                itemEvent.CurrentForm.Items.Item("1470000007").Visible = false;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 1470000164;
        }
    }
}
