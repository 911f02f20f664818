/*
 * Handles item events for goods issue forms: once such a form has loaded, it applies changes from
 * an XML form definition, while validate and choose-from-list events only pass through to the base
 * class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent(BOFormTypeStr.btGoodsIssue)]
    class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler() : base()
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateAfter(FormUID, ref itemEvent);
        }
        
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);
            // The base handler runs first, so the form is updated only after the standard load
            // handling has finished.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, BOFormTypeStr.btGoodsIssue, "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Returns true only when the event's extended form type is the goods issue type, so events
        /// from any other form are declined.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == BOFormTypeStr.btGoodsIssue;
        }
    }
}
