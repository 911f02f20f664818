/*
 * Extends the SAP Business One form whose type is "62": both the attribute and HandleEvent key on
 * it. Before the form loads, an XML layout is merged in and four lead-time items are stacked under
 * existing items. On validate, the two lead-time edit fields are checked, and the event is blocked
 * with a status-bar error when a value fails. After item "1" is pressed, the menus are rebuilt if
 * the static RebuildMenu flag on WarehousesDataEventHandler is set, and that flag is then cleared.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    using System;
    using CylaLia.Core.Connection;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Menu;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Translations;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
    using CylaLia.ProcessForce.API.Tools.AppEngine;
    using SAPbouiCOM;

    [EnableEvent("62")]
    internal class WarehousesEventHandler : ApplicationItemEvent
    {
        public WarehousesEventHandler() : base()
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The rebuild needs both conditions: item "1" was pressed and the shared RebuildMenu
            // flag, set elsewhere, is true.
            if (itemEvent.ItemUID == "1" && WarehousesDataEventHandler.RebuildMenu)
            {
                try
                {
                    // The menu file is loaded through a MenuManager first; the production,
                    // resources, MRP and AE menus are then set in that order.
                    MenuManager menuMgr = new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    AppEngineManagerUI.SetAEMenu();
                }
                catch { }
                finally
                {
                    // Clearing the flag in finally means the rebuild runs once per time the flag
                    // is set, even when it throws, since the empty catch swallows the error.
                    WarehousesDataEventHandler.RebuildMenu = false;
                }
            }

            return;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Positioning must follow this update. The second pair of calls places rLeadTimL and
            // rLeadTimE under iLeadTimL and iLeadTimE, so those two are placed first, under items
            // "42" and "41".
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Warehouses\\DORBEFEN_WarehousesForm.xml", "Warehouses");
            Form form = itemEvent.CurrentForm;
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "42", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "41", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type "62" reach the overrides above.
            return itemEvent.FormTypeEx == "62";
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                Item item = form.Items.Item("iLeadTimE");
                EditText editText = item.Specific as EditText;
                try
                {
                    // A false result or an exception both leave the edit unaccepted only in the
                    // false case; an exception is reported without cancelling the event.
                    if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(editText.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // Cancelling the validate event keeps the user on the field until the
                        // value passes.
                        SetBubbleEvent(false);
                    }

                }
                catch (Exception exception)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    // Both COM wrappers are released on every path, including after an exception.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, editText);
                }
                return;
            }

            // Same pattern as above, using the receive lead-time validator and its own message.
            if (itemEvent.ItemUID == "rLeadTimE")
            {
                Item item = form.Items.Item("rLeadTimE");
                EditText editText = item.Specific as EditText;
                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(editText.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }

                }
                catch (Exception exception)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, editText);
                }
                return;
            }
            // Validation of any other item passes without checks.
            return;
        }
    }
}
