/*
 * Hides item "1470000007" when a form of type 1470000164 loads, but only if the static DisableBack
 * flag on BinLocationContentListSelectionEventhandler is set. HandleEvent limits handling to that
 * form type.
 */
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentList
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection;

    [EnableEvent("1470000164")]
    class BinLocationContentListEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (BinLocationContentListSelectionEventhandler.DisableBack)
            {
                // The flag is cleared before the item is hidden, so only the next load hides it
                // and later loads show the item again.
                BinLocationContentListSelectionEventhandler.DisableBack = false;
                itemEvent.CurrentForm.Items.Item("1470000007").Visible = false;
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return 1470000164 == itemEvent.FormType;
        }
    }
}
