/*
 * Customises the SAP Goods Issue form. HandleEvent accepts only item events whose extended form
 * type is Goods Issue. When the form finishes loading, FormUpdater applies a layout from an XML
 * file to it. The validate and choose-from-list callbacks are overridden with empty bodies.
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent(SAPb1FormTypes.GoodsIssue)]
    internal class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler() : base() { }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, SAPb1FormTypes.GoodsIssue, "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Compares against the same form type constant that the EnableEvent attribute on the
            // class uses.
            return itemEvent.FormTypeEx == SAPb1FormTypes.GoodsIssue;
        }
    }
}
