/*
 * Handles item events for forms of type "720": once such a form has loaded, it passes the form to
 * FormUpdater to apply the layout described in a GoodsIssue XML file.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;


namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    internal class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler()
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {}

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }
    
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {}

        /// <summary>
        /// Accepts only events whose FormTypeEx is "720", the same form type named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "720";
    }
}
