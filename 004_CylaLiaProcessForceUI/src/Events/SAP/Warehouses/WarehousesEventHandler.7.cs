/*
 * Handles UI events for SAP form type "62". Before the form loads, it merges a custom XML layout
 * and moves four lead-time items into place. When the internal or receive lead-time field is
 * validated, bad text shows a status-bar error and the event is cancelled. After item "1" is
 * pressed, a static flag on WarehousesDataEventHandler decides whether the add-on menus are
 * rebuilt; the flag is cleared afterwards.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Tools.UserTypes;
using CylaLia.ProcessForce.Tools.QueryTools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Compatibility;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.UI.Menu;
using CylaLia.ProcessForce.UI.SystemInitialization.ApplicationMenu;


namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    [EnableEvent("62")]
    class WarehousesEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public WarehousesEventHandler()
        {

        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Both conditions must hold: item "1" was pressed and the shared static flag was set
            // elsewhere, in WarehousesDataEventHandler.
            if (itemEvent.ItemUID == "1"
                && WarehousesDataEventHandler.RebuildMenu == true)
            {
                try
                {
                    // A menu manager is built from the menu XML before the production, resources,
                    // MRP and AE menus are set in that order.
                    var _MenuManager = new CylaLia.Core.UI.Menu.MenuManager("UI/Menu/menu.xml", CylaLia.Core.Connection.ConnectionHolder.Application, "DORBEFEN_MENU", false);

                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    CylaLia.ProcessForce.API.Tools.AppEngine.AppEngineManagerUI.SetAEMenu();
                }
                catch { }
                finally
                {
                    // Clearing the flag in finally means one raised flag triggers at most one
                    // rebuild attempt, even if a step above throws.
                    WarehousesDataEventHandler.RebuildMenu = false;
                }
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The form is updated from the custom XML first, so the items the positioning calls
            // below refer to are in place.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Warehouses\DORBEFEN_WarehousesForm.xml", "Warehouses");
            var form = itemEvent.CurrentForm;
            // Order matters: the edit fields are placed under items "42" and "41" first, and then
            // the "rLeadTim" items are placed under those edit fields.
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "42", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "41", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);

        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only events from form type "62" reach the overrides in this class.
            return (itemEvent.FormTypeEx == "62");
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                var ILeadTimEItem = form.Items.Item("iLeadTimE");
                var ILeadTimE = ILeadTimEItem.Specific as EditText;
                try
                {

                    // The field's raw text is passed to the validator; a false result shows the
                    // translated message and cancels the validate event.
                    if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(ILeadTimE.String))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are reported and swallowed, so the bubble-event state stays as it
                    // was when the exception occurred.
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Both COM objects are released whether validation passed, failed or threw.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ILeadTimEItem, ILeadTimE);
                }
            }

            // Same pattern as the internal lead time, for the receive lead-time field and its own
            // validator.
            if (itemEvent.ItemUID == "rLeadTimE")
            {
                var RLeadTimEItem = form.Items.Item("rLeadTimE");
                var RLeadTimE = RLeadTimEItem.Specific as EditText;
                try
                {

                    if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(RLeadTimE.String))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(RLeadTimEItem, RLeadTimE);
                }
            }
        }
    }
}
