/*
 * Handles item events for forms of type "720": HandleEvent accepts only that form type, and after
 * a form loads, its layout is updated from an XML form file; the validate and choose-from-list
 * hooks are empty.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using CylaLia.ProcessForce.SAPData;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler()
        {

        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs after load so the form it updates already exists.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Exact, case-sensitive match; any other form type is not handled here.
            return itemEvent.FormTypeEx == "720";
        }
    }
}
