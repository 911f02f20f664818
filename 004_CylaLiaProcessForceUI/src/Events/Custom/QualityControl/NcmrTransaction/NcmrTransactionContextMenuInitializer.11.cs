/*
 * Gives the same form its context menu by forwarding right-click events to a shared manager. The
 * manager is built once, in the constructor, by NcmrTransactionHelper.InitializeContextMenu and
 * kept in the inherited _contextMenuManager field. Both the before and after events pass the
 * clicked form and event info to it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu.Initializer;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.CustomFields.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// The manager is built here, so it already exists when either right-click override first
        /// runs.
        /// </summary>
        public NcmrTransactionContextMenuInitializer() : base()
        {
            _contextMenuManager = NcmrTransactionHelper.InitializeContextMenu();
        }

        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // BubbleEvent is not passed on, so the manager gets only the form and the event info.
            _contextMenuManager.BeforeRightClick(eventInfo.CurrentForm, eventInfo);
        }
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.AfterRightClick(eventInfo.CurrentForm, eventInfo);
        }
    }
}
