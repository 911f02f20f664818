/*
 * Hides item 1470000007 on a loading form of type 1470000164, but only when the selection
 * handler's static DisableBack flag is set.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentList
{
    [EnableEvent("1470000164")]
    class BinLocationContentListEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (BinLocationContentListSelectionEventhandler.DisableBack)
            {
                // Clearing the flag makes the hide one-shot, so later loads leave the item alone
                // unless the flag is set again.
                BinLocationContentListSelectionEventhandler.DisableBack = false;
                itemEvent.CurrentForm.Items.Item("1470000007").Visible=false;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return 1470000164 == itemEvent.FormType;
        }
    }
    
}
