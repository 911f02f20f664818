/*
 * Right-click events on the DORBEFEN_NcmrTrans form are routed to a context menu manager built by
 * NcmrTransactionHelper.InitializeContextMenu. Both right-click hooks pass the current form and
 * event info to that one manager.
 */
using CylaLia.Core.Logging.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Menu.Items;
using CylaLia.Core.UI.Menu.Manage;
using CylaLia.ProcessForce.Core;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuInitializer : ApplicationRightClickEvent
    {
        public NcmrTransactionContextMenuInitializer()
        {
            // The manager is built once per handler in the constructor, so the before and after
            // hooks work on the same instance.
            _contextMenuManager = NcmrTransactionHelper.InitializeContextMenu();
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The before step runs before the after step of the same right-click.
            _contextMenuManager.BeforeRightClick(eventInfo.CurrentForm, eventInfo);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.AfterRightClick(eventInfo.CurrentForm, eventInfo);
        }
    }
}
