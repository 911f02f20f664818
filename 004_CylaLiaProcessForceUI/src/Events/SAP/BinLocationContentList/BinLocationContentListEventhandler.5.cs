/*
 * Hides item 1470000007 when form type 1470000164 loads, but only while the selection handler's
 * static DisableBack flag is set. The flag is cleared at that moment, so only that one load is
 * affected.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentList
{
    [EnableEvent("1470000164")]
    class BinLocationContentListEventhandler:ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (BinLocationContentListSelectionEventhandler.DisableBack)
            {
                // The flag is cleared before the item is hidden, so later loads show the item
                // again.
                BinLocationContentListSelectionEventhandler.DisableBack = false;
                itemEvent.CurrentForm.Items.Item("1470000007").Visible = false;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the form type named in the EnableEvent attribute.
            return (1470000164 == itemEvent.FormType);
        }
    }
}
