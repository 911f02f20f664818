/*
 * Reacts to item events of forms of type "720": once such a form has loaded, it passes the form to
 * FormUpdater.UpdateFormEx with an XML file path and the name GoodsIssue. The validate and
 * choose-from-list handlers do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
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
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts only events whose FormTypeEx equals "720"; any other form type gives false.
            return (itemEvent.FormTypeEx == "720");

        }
    }
}
