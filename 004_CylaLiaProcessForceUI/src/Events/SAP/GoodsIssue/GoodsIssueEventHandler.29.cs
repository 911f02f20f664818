/*
 * Item-event handler for Goods Issue form "720" whose only active step merges the layout in
 * DORBEFEN_GoodsIssueForm.xml into the form after it loads; the validate and choose-from-list
 * overrides are empty.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    // ReSharper disable once ClassNeverInstantiated.Global
    [EnableEvent("720")]
    internal class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public GoodsIssueEventHandler() { }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs on the after-load event, when the form has been created, so the XML changes
            // apply to an existing form.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "720";
        }
    }
}
