/*
 * Forwards every right-click on the DORBEFEN_NcmrTrans form to one context-menu manager built by
 * NcmrTransactionHelper.InitializeContextMenu. Each click reaches the manager both before and
 * after it is processed, always with the current form, the event info and null.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Common;
using CylaLia.Core.DI.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuInitializer : ApplicationRightClickEvent
    {
        public NcmrTransactionContextMenuInitializer()
        {
            // Built once per handler instance, so the before and after hooks share the same
            // manager and any state it keeps between them.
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
