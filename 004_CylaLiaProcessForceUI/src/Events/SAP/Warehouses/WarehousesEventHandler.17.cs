/*
 * Customises SAP form type "62": before it loads, it merges an XML layout and places four lead
 * time items; before validation, it checks two of those fields; after item "1" is pressed, it
 * rebuilds the add-on menus. The rebuild is driven by the static RebuildMenu flag on
 * WarehousesDataEventHandler, which this handler reads and clears. A menu rebuild therefore
 * happens once per raising of that flag.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses

{
    /// <summary>
    /// The form type string here matches the one HandleEvent tests.
    /// </summary>
    [EnableEvent("62")]
    internal class WarehousesEventHandler : ApplicationItemEvent
    {
        public WarehousesEventHandler()
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both conditions are needed: pressing item "1" while the flag is down does
                // nothing.
                if (itemEvent.ItemUID == "1" && WarehousesDataEventHandler.RebuildMenu)
                {
                    try
                    {
                        // The MenuManager is built only for what its constructor does; the
                        // instance is not kept. The menu setup calls then run in this order.
                        new MenuManager("UI/Menu/menu.xml", CylaLia.Core.Connection.ConnectionHolder.Application, "DORBEFEN_MENU", false);
                        SapMenuInitializer.SetProductionMenu();
                        SapMenuInitializer.SetResourcesMenu();
                        SapMenuInitializer.SetMrpMenu();
                        // Errors in any step are swallowed, so the steps after a failing one are
                        // skipped without disturbing the form.
                        AppEngineManager.SetAEMenu();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Runs on success or failure, so a failed rebuild is not retried on the
                        // next press.
                        WarehousesDataEventHandler.RebuildMenu = false;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The XML layout is merged first, and then the four items are positioned.
                CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Warehouses\\DORBEFEN_WarehousesForm.xml", "Warehouses");
                Form form = itemEvent.CurrentForm;
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "42", true, true);
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "41", true, true);
                // Each "r" item is placed after its "i" item, so it goes under that item's new
                // position rather than its old one.
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                bool returnValue;

                // Only events whose FormTypeEx is exactly "62" are handled. Other forms get false.
                returnValue = itemEvent.FormTypeEx == "62";

                return returnValue;
            }
            catch
            {
                throw;
            }
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Only the item being validated is checked, so each field is tested just when it
                // is left or changed.
                if (itemEvent.ItemUID == "iLeadTimE")
                {
                    Item item = form.Items.Item("iLeadTimE");
                    EditText edit = item.Specific as EditText;

                    try
                    {
                        // An invalid value shows a translated error and turns off event bubbling,
                        // so validation does not go on.
                        if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(edit.String))
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception is shown and logged but not rethrown. Bubbling stays on, so
                        // the value is not blocked.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The item and its EditText COM objects are released whether the check
                        // passes, fails or throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, edit);
                    }
                }
                // This is a separate check rather than an else, and it uses the receive lead time
                // rule with its own message.
                if (itemEvent.ItemUID == "rLeadTimE")
                {
                    Item item = form.Items.Item("rLeadTimE");
                    EditText edit = item.Specific as EditText;
                    try
                    {
                        if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(edit.String))
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, edit);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
