/*
 * Prepares the right-click menu for the "Reasons" matrix on DORBEFEN_DownTime forms. Before the
 * menu opens, it makes sure MatrixContextMenuManager's shared matrix collection has been
 * initialized, then passes the form type, the event info and an application menu to that manager.
 * Nothing is done after the click.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DownTime;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ProductionOrder;
using System.Windows.Forms;
namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent("DORBEFEN_DownTime")]
    internal class DownTimeContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Only right-clicks on the item "Reasons" of this form type are handled; any other
            // form or item passes through unchanged.
            if (formTypeEx == "DORBEFEN_DownTime" && eventInfo.ItemUID=="Reasons")
            {
                // The flag check means the collection is built on the first qualifying right-click
                // and reused after that, before InitializeContextMenu runs.
                if(!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();
                // The menu with UID "1280" is read from the application menus and passed by
                // reference to the manager.
                var deleteMenu = ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref deleteMenu);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }        
    }
}
