/*
 * Reacts to item events on forms of type "720": HandleEvent selects only those forms, and after
 * one loads, FormUpdater.UpdateFormEx applies an XML form layout to it; the validate and
 * choose-from-list hooks are empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler() : base()
        {
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720",
                    @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Exact, case-sensitive string comparison, so any other form type is passed over.
            return itemEvent.FormTypeEx == "720";
        }
    }
}
