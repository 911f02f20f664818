/*
 * Customises forms whose type is "62". HandleEvent reports whether an event belongs to such a
 * form. Before the form loads, extra items are merged from an XML definition and positioned under
 * existing items. On validate, two lead-time edit fields are checked, and the event is cancelled
 * when their text fails. After item "1" is pressed, menus are rebuilt while a static flag on
 * WarehousesDataEventHandler requests it, and that shared flag is cleared here after each attempt.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    using System;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Menu;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Events.SAP.Warehouses;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("62")]
    internal class WarehousesEventHandler : ApplicationItemEvent
    {
        [Log]
        public WarehousesEventHandler()
        {
        }

        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a press of item "1" reacts, and only while the RebuildMenu flag is set;
                // other presses pass through untouched.
                if (itemEvent.ItemUID == "1" && WarehousesDataEventHandler.RebuildMenu)
                {
                    try
                    {
                        // A MenuManager is built from menu.xml for the connected application, and
                        // the instance is not stored.
                        var menuManager = new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);

                        // After that, the production, resources and MRP menus are set in this
                        // order, followed by the AppEngine menu.
                        SapMenuInitializer.SetProductionMenu();
                        SapMenuInitializer.SetResourcesMenu();
                        SapMenuInitializer.SetMrpMenu();

                        API.Tools.AppEngine.AppEngineManagerUI.SetAEMenu();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Clearing the flag in finally resets it even when a rebuild step throws,
                        // so a failed rebuild is not repeated on the next press of item "1".
                        WarehousesDataEventHandler.RebuildMenu = false;
                    }
                }
            }
            catch (Exception ex)
            {
                
                throw;
            }
        }

        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
            }
            catch (Exception ex)
            {
                
                throw;
            }
        }

        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // The positioning calls below name items that must exist on the form at that
                // point, so they come after this update from the warehouses XML definition.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Warehouses\\DORBEFEN_WarehousesForm.xml", "Warehouses");

                var form = itemEvent.CurrentForm;
                // Each call places the first item under the second. The two "r" items are anchored
                // to the "i" items, so the "i" items are positioned first and the "r" items stack
                // beneath their new places.
                form.PositionFirstItemUnderTheSecond("iLeadTimL", "42", true, true);
                form.PositionFirstItemUnderTheSecond("iLeadTimE", "41", true, true);
                form.PositionFirstItemUnderTheSecond("rLeadTimL","iLeadTimL", true, true);
                form.PositionFirstItemUnderTheSecond("rLeadTimE", "iLeadTimE", true, true);
            }
            catch (Exception ex)
            {
                
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events whose FormTypeEx is "62" are handled, which is the same value given
                // to the EnableEvent attribute.
                return itemEvent.FormTypeEx == "62";
            }
            catch (Exception ex)
            {
                
                throw;
            }
        }

        [Log]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // The internal lead time is checked only when the validated item is iLeadTimE
                // itself.
                if (itemEvent.ItemUID == "iLeadTimE")
                {
                    var item = form.Items.Item("iLeadTimE");
                    var editItem = item.Specific as EditText;
                    try
                    {
                        if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(editItem.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            // Setting the bubble flag to false cancels the validate event after
                            // the error text is shown on the status bar.
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception thrown during the check is registered and displayed, not
                        // rethrown, and the bubble flag is then left unchanged.
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                    finally
                    {
                        // The item and edit-text COM objects are released whether the check
                        // passed, failed or threw.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, editItem);
                    }
                }
                
                // The receive lead time follows the same steps for rLeadTimE, with its own
                // validator and message key.
                if (itemEvent.ItemUID == "rLeadTimE")
                {
                    var item = form.Items.Item("rLeadTimE");
                    var editItem = item.Specific as EditText;
                    try
                    {
                        if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(editItem.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, editItem);
                    }
                }
                
            }
            catch (Exception ex)
            {
                
                throw;
            }
        }
    }
}
