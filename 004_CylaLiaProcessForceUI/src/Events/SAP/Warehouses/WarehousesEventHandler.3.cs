/*
 * Adds lead-time fields to the SAP Business One form of type "62" and handles that form's events.
 * Before the form loads, it is patched from an XML layout and four added items are stacked under
 * existing ones. During validation, the two editable "E" lead-time fields are checked, and a bad
 * value stops the event. After item "1" is pressed, the add-on menus are rebuilt when a static
 * flag on WarehousesDataEventHandler asks for it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Tools.AppEngine;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    [EnableEvent("62")]
    internal class WarehousesEventHandler : ApplicationItemEvent
    {
        public WarehousesEventHandler() { }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a press of item "1" while RebuildMenu is set triggers the rebuild; any
                // other press does nothing here.
                if (itemEvent.ItemUID == "1" && WarehousesDataEventHandler.RebuildMenu)
                {
                    try
                    {
                        // Any failure during the rebuild is swallowed so the press still
                        // completes. The finally clears the flag either way, so a failed rebuild
                        // is not retried on the next press.
                        new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);

                        SapMenuInitializer.SetProductionMenu();
                        SapMenuInitializer.SetResourcesMenu();
                        SapMenuInitializer.SetMrpMenu();
                        AppEngineManagerUI.SetAEMenu();
                    }
                    catch { }
                    finally
                    {
                        WarehousesDataEventHandler.RebuildMenu = false;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form must be patched first, because the items positioned below come from
                // this XML and do not exist before it.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Warehouses\\DORBEFEN_WarehousesForm.xml", "Warehouses");
                Form form = itemEvent.CurrentForm;
                // Order matters: the two "i" items are placed under items "42" and "41" first. The
                // "r" items are then placed under the already moved "i" items, so reordering these
                // calls would stack them against stale positions.
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "42", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "41", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts handling to forms whose FormTypeEx is "62", the same type named in the
            // EnableEvent attribute.
            return itemEvent.FormTypeEx == "62";
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Only iLeadTimE and rLeadTimE are validated; iLeadTimL and rLeadTimL are not
                // checked here.
                if (itemEvent.ItemUID == "iLeadTimE")
                {
                    Item iLeadTimEItem = form.Items.Item("iLeadTimE");
                    EditText iLeadTimEetitem = iLeadTimEItem.Specific as EditText;
                    // Exceptions from the check are registered and shown rather than rethrown, so
                    // validation is not blocked by them. The finally releases both COM objects
                    // whether or not the check succeeded.
                    try
                    {
                        if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(iLeadTimEetitem.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            // Cancelling the bubble makes SAP reject the validation, so the
                            // invalid value is not accepted.
                            base.SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
                    finally { Memory.ReleaseComObject(iLeadTimEItem, iLeadTimEetitem); }
                }
                else if (itemEvent.ItemUID == "rLeadTimE")
                {
                    Item rLeadTimEItem = form.Items.Item("rLeadTimE");
                    EditText rLeadTimEetitem = rLeadTimEItem.Specific as EditText;
                    try
                    {
                        // Same pattern as the internal lead time, but uses the receive-lead-time
                        // rule and its own error message.
                        if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(rLeadTimEetitem.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            base.SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
                    finally { Memory.ReleaseComObject(rLeadTimEItem, rLeadTimEetitem); }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }
    }
}
