/*
 * Hides item "1470000007" on form type 1470000164 when the selection handler has set its shared
 * DisableBack flag before this form loads. The flag is cleared here, so the item is hidden on one
 * load only.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentList
{
    [EnableEvent("1470000164")]
    internal class BinLocationContentListEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            if (BinLocationContentListSelectionEventhandler.DisableBack)
            {
                // The flag is reset first, so later loads of this form show the item again.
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
