/*
 * Forwards right-clicks on the "DORBEFEN_NcmrTrans" form to one context-menu manager, which
 * NcmrTransactionHelper builds when the initializer is constructed. Each before or after event
 * passes the current form and the event info on to it.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    internal class NcmrTransactionContextMenuInitializer : ApplicationRightClickEvent
    {
        public NcmrTransactionContextMenuInitializer()
        {
            // The constructor runs before any event method, so the manager already exists when the
            // first right-click arrives.
            _contextMenuManager = NcmrTransactionHelper.InitializeContextMenu();
        }

        [Log(AttributeExclude = true)]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.BeforeRightClick(eventInfo.CurrentForm, eventInfo, null);
        }

        [Log(AttributeExclude = true)]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.AfterRightClick(eventInfo.CurrentForm, eventInfo, null);
        }
    }
}
