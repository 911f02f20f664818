/*
 * Sets up the right-click menu for the NCMR transaction form. The constructor builds one menu
 * manager through NcmrTransactionHelper. The before and after right-click events both pass the
 * current form and event info to that manager.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.ProcessForce.UI.UITools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuInitializer : ApplicationRightClickEvent
    {
        public NcmrTransactionContextMenuInitializer()
        {
            // Built in the constructor, so the manager already exists when the first right-click
            // event arrives.
            _contextMenuManager = NcmrTransactionHelper.InitializeContextMenu();
        }

        [Log(AttributeExclude = true)]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The third argument is passed as null here and in the after-click call.
            _contextMenuManager.BeforeRightClick(eventInfo.CurrentForm, eventInfo, null);
        }

        [Log(AttributeExclude = true)]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
             _contextMenuManager.AfterRightClick(eventInfo.CurrentForm, eventInfo, null);
        }

    }
}
