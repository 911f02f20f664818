/*
 * Handles item events for forms of type "720": it claims only those events, and after such a form
 * loads it applies the GoodsIssue layout from an XML file, while its validate and choose-from-list
 * hooks do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    internal class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler()
        {
        }
        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) { }
        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Uses the same "720" form type that HandleEvent checks.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) { }
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // String equality here is ordinal and case-sensitive, so any other FormTypeEx value is
            // declined.
            return itemEvent.FormTypeEx == "720";
        }

    }
}
