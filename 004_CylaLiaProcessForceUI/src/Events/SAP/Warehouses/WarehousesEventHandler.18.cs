/*
 * Handles item events on the warehouse form "62". It merges extra lead-time fields into the form
 * before load, validates their values, and rebuilds add-on menus after a save that changed bin
 * activation. The rebuild depends on WarehousesDataEventHandler.RebuildMenu, which the data
 * handler sets during the update events, so those events must run before the press of button "1"
 * is handled here.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    [EnableEvent("62")]
    internal class WarehousesEventHandler : ApplicationItemEvent
    {
        public WarehousesEventHandler() { }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only button "1" with the flag raised triggers a rebuild, so saves that leave bin
            // activation unchanged skip it.
            if (itemEvent.ItemUID == "1" && WarehousesDataEventHandler.RebuildMenu)
            {
                try
                {
                    // Menus are rebuilt from UI/Menu/menu.xml under DORBEFEN_MENU, then the
                    // production, resources, MRP and SetAEMenu steps run in that order; any error
                    // is swallowed.
                    MenuManager manager = new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU");
                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    AppEngineManager.SetAEMenu();
                }
                catch
                {
                }
                finally
                {
                    // The flag is always cleared, so a failed rebuild is not retried on the next
                    // press.
                    WarehousesDataEventHandler.RebuildMenu = false;
                }
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Merges the XML layout first so the lead-time items exist before they are positioned.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Warehouses\DORBEFEN_WarehousesForm.xml", "Warehouses");
            var form = itemEvent.CurrentForm;
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "42", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "41", true, true);
            // The r items are anchored to the i items, so the i items must be placed first;
            // reordering these calls would position the r items against positions not yet set.
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "62";
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Only the two lead-time edit fields are checked; other items validate normally.
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                var item = form.Items.Item("iLeadTimE");
                SAPbouiCOM.EditText t = item.Specific as SAPbouiCOM.EditText;
                try
                {
                    // An invalid internal lead time shows a translated error and cancels the
                    // validate event.
                    bool isValid = DateAndTimeConversionsToolClass.ValidateInternalLeadTime(t.String);
                    if (!isValid)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception during validation is registered and displayed but does not
                    // cancel the event.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The item and its EditText are released whether validation passed, failed or
                    // threw.
                    Memory.ReleaseComObject(item, t);
                }
            }
            else if (itemEvent.ItemUID == "rLeadTimE")
            {
                var item = form.Items.Item("rLeadTimE");
                SAPbouiCOM.EditText t = item.Specific as SAPbouiCOM.EditText;
                try
                {
                    // Same check for the receive lead time, using its own validator and message.
                    bool isValid = DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(t.String);
                    if (!isValid)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(item, t);
                }
            }
        }
    }
}
