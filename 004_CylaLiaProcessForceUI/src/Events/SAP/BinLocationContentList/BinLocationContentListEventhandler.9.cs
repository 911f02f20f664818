/*
 * Hides item 1470000007 on the bin location content list form (type 1470000164) when the selection
 * handler has raised its static DisableBack flag.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentList
{
    [EnableEvent("1470000164")]
    class BinLocationContentListEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (ProcessForce.UI.Events.SAP.BinLocationContentListSelection.BinLocationContentListSelectionEventhandler.DisableBack)
            {
                ProcessForce.UI.Events.SAP.BinLocationContentListSelection.BinLocationContentListSelectionEventhandler.DisableBack = false;
                itemEvent.CurrentForm.Items.Item("1470000007").Visible = false; // remove back button
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return 1470000164 == itemEvent.FormType;
        }
    }
}
