/*
 * Handles item events for forms of type "720": HandleEvent admits only that type, and after a form
 * loads, its current form is passed to FormUpdater.UpdateFormEx with the GoodsIssue XML file path;
 * the validate and choose-from-list overrides only defer to the base class.
 */
using System.Windows.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Attributes;


namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler() { }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateAfter(FormUID, ref itemEvent);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Ordinal comparison, so the form type must equal "720" exactly, matching the
            // EnableEvent value.
            return itemEvent.FormTypeEx == "720";
        }
    }
}
