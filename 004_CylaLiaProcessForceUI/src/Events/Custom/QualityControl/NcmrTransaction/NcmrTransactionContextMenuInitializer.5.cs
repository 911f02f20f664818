/*
 * Connects right-clicks on the NCMR transaction form to a context menu manager that
 * NcmrTransactionHelper builds in the constructor. The before and after right-click callbacks each
 * pass the current form and the event info to that manager.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.DataAccessLayer.Models.QualityControl.NcmrTransaction;
using CylaLia.ProcessForce.DataAccessLayer.Repository.QualityControl;
using CylaLia.Core;
using CylaLia.Core.ContextMenu;
using CylaLia.Core.Helpers;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Forms;
using SAPbouiCOM.Framework;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuInitializer : ApplicationRightClickEvent
    {

        public NcmrTransactionContextMenuInitializer()
        {
            // The manager must exist before any right-click arrives, since both handlers call it
            // with no null check.
            _contextMenuManager = NcmrTransactionHelper.InitializeContextMenu();
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.BeforeRightClick(eventInfo.CurrentForm, eventInfo);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // This runs after the menu appears and passes the same form and info as the
            // BeforeRightClick call.
            _contextMenuManager.AfterRightClick(eventInfo.CurrentForm, eventInfo);
        }
    }
}
