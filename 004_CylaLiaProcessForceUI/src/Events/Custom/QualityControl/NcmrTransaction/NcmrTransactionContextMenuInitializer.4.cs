/*
 * Passes each right-click on forms registered under DORBEFEN_NcmrTrans to one context menu
 * manager, calling its BeforeRightClick and AfterRightClick with the current form, the event info
 * and null.
 */
using SAPbouiCOM;
using CylaLia.ProcessForce.Models.QualityControl;
using CylaLia.ProcessForce.UI.Common;
using CylaLia.ProcessForce.Models.BaseObjects;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Resources;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    internal class NcmrTransactionContextMenuInitializer : ApplicationRightClickEvent
    {
        public NcmrTransactionContextMenuInitializer()
        {
            // Built once in the constructor so the before and after hooks share the same manager
            // and any state it keeps between them.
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
