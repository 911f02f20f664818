/*
 * Handles item events for forms of type "720": once such a form has loaded, it applies changes
 * described in an XML file to it through FormUpdater. The validate and choose-from-list hooks are
 * left empty.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [CylaLia.Core.UI.Attributes.EnableEvent("720")]
    internal class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler() : base()
        {
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The path is relative, so the file must sit under the UI\Forms\SAP\GoodsIssue folder.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720",
                "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool bubbleEvent = true;

            // Overwrites the initial true, so the result is true only when the form type is
            // exactly "720".
            bubbleEvent = itemEvent.FormTypeEx == "720";
            return bubbleEvent;
        }
    }
}
