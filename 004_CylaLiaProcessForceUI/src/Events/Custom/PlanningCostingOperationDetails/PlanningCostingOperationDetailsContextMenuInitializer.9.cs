/*
 * Drives the right-click menu for forms of type DORBEFEN_PLCOPERDTLS through one
 * ContextMenuManager built in the constructor. Before the menu opens, the manager sets up and then
 * finalizes entries for the current form. After it opens, the manager runs its follow-up step on
 * that form. Each phase checks the form's TypeEx itself, so other forms that reach this handler
 * are ignored.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Events.Custom.PlanningCosting.Actions;
using CylaLia.ProcessForce.UI.AddOn.Main.Tulips.Actions;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.ProcessForce.UI.Actions.Menu;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Models.Database.ProductionOrders;
using CylaLia.ProcessForce.Queries.Classes;
using CylaLia.ProcessForce.Queries;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using CylaLia.ProcessForce.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        public PlanningCostingOperationDetailsContextMenuInitializer() : base()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            SAPbouiCOM.Form form = eventInfo.CurrentForm;
            // This string must match the EnableEvent value, or matching forms would skip setup.
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                // No third argument is given, so null is passed, and finalization follows this
                // setup.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            SAPbouiCOM.Form form = eventInfo.CurrentForm;
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
