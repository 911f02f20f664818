/*
 * Customizes SAP form type "62" through item events. Before the form loads, it merges an XML
 * layout into the form and stacks four lead-time items under existing ones. Before validation, it
 * checks two lead-time edit fields and stops the event with a status-bar error when a value fails.
 * After item "1" is pressed, it rebuilds the add-on menus if the static
 * WarehousesDataEventHandler.RebuildMenu flag is set, then clears that flag. HandleEvent limits
 * all of this to form type "62".
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.Logging;
using CylaLia.Core.UI.Attributes;
namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    [EnableEvent("62")]
    class WarehousesEventHandler : ApplicationItemEvent
    {
        [Log]
        public WarehousesEventHandler()
        {
        }

        [Log(Level = LogLevel.Trace)]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A press acts only when both hold: the item is "1" and the shared flag is true.
            if (itemEvent.ItemUID == "1" && WarehousesDataEventHandler.RebuildMenu)
            {
                try
                {
                    // The MenuManager instance is not kept, so only its constructor's effect
                    // matters.
                    new CylaLia.Core.UI.Menu.MenuManager("UI/Menu/menu.xml", CylaLia.Core.Connection.ConnectionHolder.Application, "DORBEFEN_MENU", false);
                    CylaLia.ProcessForce.UI.Events.Helpers.SapMenuInitializer.SetProductionMenu();
                    CylaLia.ProcessForce.UI.Events.Helpers.SapMenuInitializer.SetResourcesMenu();
                    CylaLia.ProcessForce.UI.Events.Helpers.SapMenuInitializer.SetMrpMenu();
                    CylaLia.ProcessForce.API.Tools.AppEngine.AppEngineManagerUI.SetAEMenu();
                }
                catch
                {
                    // If any menu step throws, the sequence ends silently and the later setup
                    // calls in the try are not run.
                    ;
                }
                finally
                {
                    // The flag is cleared in finally, so one setting of the flag leads to one
                    // rebuild attempt, whether it succeeded or not.
                    WarehousesDataEventHandler.RebuildMenu = false;
                }

            }
        }

        [Log(Level = LogLevel.Trace)]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log(Level = LogLevel.Trace)]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The layout is applied first because the positioning calls below find items by UID on
            // the same form.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Warehouses\DORBEFEN_WarehousesForm.xml", "Warehouses");
            Form form = itemEvent.CurrentForm;
            // Order matters: the r items are placed under the i items, so the i items must be
            // moved first.
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "42", true, true);
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "41", true, true);
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);
        }
        [Log(Level = LogLevel.None)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Every other form type returns false here.
            return itemEvent.FormTypeEx == "62";
        }

        [Log(Level = LogLevel.Trace)]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
            // Only these two UIDs are checked; iLeadTimL and rLeadTimL are not validated in this
            // handler.
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                SAPbouiCOM.Item item = sapForm.Items.Item("iLeadTimE");
                SAPbouiCOM.EditText editText = item.Specific as SAPbouiCOM.EditText;
                try
                {
                    if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateInternalLeadTime(editText.String))
                    {

                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        // Setting bubble to false in a Before handler stops the event, so the form
                        // does not accept the entered value.
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    // When validation throws, the error is shown but the event is not stopped, so
                    // the value goes through.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // Both COM references are released in every case: valid, invalid or thrown.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, editText);
                }
            }
            else if (itemEvent.ItemUID == "rLeadTimE")
            {
                SAPbouiCOM.Item item = sapForm.Items.Item("rLeadTimE");
                SAPbouiCOM.EditText editText = item.Specific as SAPbouiCOM.EditText;
                try
                {
                    // Same pattern as the branch above, using the receive lead-time check and its
                    // own message key.
                    if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(editText.String))
                    {

                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, editText);
                }
            }
        }
    }
}
