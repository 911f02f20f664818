/*
 * Handles item events for forms of type "720": once such a form has loaded, it updates the form
 * from an XML file through FormUpdater, while the validate and choose-from-list hooks do nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    internal class GoodsIssueEventHandler : ApplicationItemEvent
    {

        public GoodsIssueEventHandler()
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only when the event's form type equals "720", the same value given to
            // EnableEvent above, so the two must be changed together.
            return (itemEvent.FormTypeEx == "720");
        }
    }
}
