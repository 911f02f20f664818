/*
 * Handles UI events for forms of type "62". Before such a form loads, it merges extra items from
 * an XML form definition and stacks four lead-time items under existing ones. On validation it
 * checks the text of two of those items and cancels the event when the text fails. After item "1"
 * is pressed, it rebuilds the menus if the static RebuildMenu flag on WarehousesDataEventHandler
 * is set, and then clears that flag.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    /// <summary>
    /// Keep this value equal to the FormTypeEx that HandleEvent compares against.
    /// </summary>
    [EnableEvent("62")]
    class WarehousesEventHandler : ApplicationItemEvent
    {
        public WarehousesEventHandler() : base()
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only presses of item "1" lead to a menu rebuild; presses of other items do
                // nothing here.
                if(itemEvent.ItemUID == "1")
                {
                    // The static flag works as a one-shot request: each time it is set, at most
                    // one rebuild follows.
                    if (WarehousesDataEventHandler.RebuildMenu)
                    {
                        try
                        {                            
                            // The menu is loaded from menu.xml first, and the production,
                            // resources, MRP and app-engine menu calls run after it in this order.
                            new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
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
                            // The flag is cleared in finally so it is reset even when a menu step
                            // throws, and later presses do not retry the rebuild.
                            WarehousesDataEventHandler.RebuildMenu = false;
                        }
                    }
                }                   
            }
            catch(Exception e)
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

                // This runs before the positioning calls so that items from the XML definition can
                // be positioned by their IDs.
                CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Warehouses\\DORBEFEN_WarehousesForm.xml", "Warehouses");

                Form form = itemEvent.CurrentForm;

                // Order matters: the two "i" items go under "42" and "41" first, and then each "r"
                // item is placed under its "i" item's new position.
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "42", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "41", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);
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
                // Returning false lets events from any other form type pass by this handler.
                return itemEvent.FormTypeEx == "62";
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
                // Only "iLeadTimE" and "rLeadTimE" are checked; validation of every other item
                // goes ahead untouched.
                if (itemEvent.ItemUID == "iLeadTimE")
                {
                    Item item = form.Items.Item("iLeadTimE");
                    
                    EditText ed = item.Specific as EditText;
                    try
                    {                  
                        // If the text fails the check, a translated error is shown and
                        // SetBubbleEvent(false) cancels the validate event.
                        if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(ed.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                    }
                    catch(Exception e)
                    {
                        // An exception from the check is reported and not rethrown, so the event
                        // is cancelled only if SetBubbleEvent(false) had already run.
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                    finally
                    {
                        // Both COM objects are released in finally, whether the check passed,
                        // failed or threw.
                        Memory.ReleaseComObject(item, ed);
                    }
                }
                else if(itemEvent.ItemUID == "rLeadTimE")
                {
                    Item item = form.Items.Item("rLeadTimE");
                    EditText ed = item.Specific as EditText;
                    try
                    {
                        // This follows the same pattern as the branch above, but uses the
                        // receive-lead-time rule and its own message.
                        if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(ed.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                    }
                    catch(Exception e)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item, ed);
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
