/*
 * Handles item events for forms of type "720": after a form loads it applies an XML form update to
 * the current form, and its validate and choose-from-list hooks do nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    class GoodsIssueEventHandler : ApplicationItemEvent
    {
        [Log(AttributeExclude = true)]
        public GoodsIssueEventHandler()
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose form type is "720" are claimed, so other forms' events never reach
            // these handlers.
            return itemEvent.FormTypeEx == "720";
        }
    }
}
