/*
 * Builds the form's context menu manager once through NcmrTransactionHelper, then forwards the
 * before and after right-click events on DORBEFEN_NcmrTrans forms to it.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    internal class NcmrTransactionContextMenuInitializer : ApplicationRightClickEvent
    {
        public NcmrTransactionContextMenuInitializer()
        {
            // This one instance serves both callbacks, so both right-click phases act on the same
            // menu state.
            _contextMenuManager = NcmrTransactionHelper.InitializeContextMenu();
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.BeforeRightClick(eventInfo.CurrentForm, eventInfo, null);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.AfterRightClick(eventInfo.CurrentForm, eventInfo, null);
        }
    }
}
