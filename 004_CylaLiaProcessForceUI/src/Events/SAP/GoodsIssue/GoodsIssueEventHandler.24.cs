/*
 * Handles item events for form type "720": HandleEvent accepts only that type, and after load the
 * form is updated from an XML definition, while the validate and choose-from-list hooks do
 * nothing.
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
        [Log(AttributeExclude = true)]
        public GoodsIssueEventHandler() { }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form type passed here matches the one checked in HandleEvent and the EnableEvent
            // attribute.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720",
                @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Compares FormTypeEx exactly, so events from any other form type return false.
            return itemEvent.FormTypeEx == "720";
        }
    }
}
