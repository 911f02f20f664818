/*
 * Connects right-click events on DORBEFEN_NcmrTrans forms to a context menu manager that
 * NcmrTransactionHelper.InitializeContextMenu builds once per handler instance. The before and
 * after right-click hooks both pass the current form and event info to that manager, with null as
 * the third argument.
 */
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Diagnostics;
using CylaLia.ProcessForce.Events;
using CylaLia.ProcessForce.JobStatus;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    /// <summary>
    /// Right-click handling is attached only to DORBEFEN_NcmrTrans forms.
    /// </summary>
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuInitializer : ApplicationRightClickEvent
    {
        public NcmrTransactionContextMenuInitializer()
        {
            // Both hooks dereference _contextMenuManager, so it is created in the constructor
            // before any right-click event can reach them.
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
