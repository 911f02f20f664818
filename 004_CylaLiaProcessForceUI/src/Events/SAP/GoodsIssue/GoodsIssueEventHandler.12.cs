/*
 * Handles item events for forms of type "720": once such a form has loaded, it passes the form to
 * FormUpdater with an XML form definition, and its validate and choose-from-list hooks do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [Log]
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
            // Uses the same "720" type as EnableEvent and HandleEvent.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The string == comparison is exact and case-sensitive, so any other FormTypeEx
            // returns false.
            return itemEvent.FormTypeEx == "720";
        }
    }
}
