/*
 * Adds lead time fields and a menu refresh to the SAP form whose type is "62". The handler claims
 * only events from that form type. Before the form loads, it merges an XML layout into the form
 * and stacks the lead time items under existing items. Before validation, it checks the two lead
 * time edit fields and cancels the event on bad input. After item "1" is pressed, it rebuilds the
 * add-on menus, but only when WarehousesDataEventHandler.RebuildMenu has been set.
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Engine;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("62")]
    internal class WarehousesEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region Form handlers

        public WarehousesEventHandler()
        {
        }
        /// <summary>
        /// Handle events after its leaved the default form handler.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only item "1" leads to a menu rebuild; presses on any other item do nothing here.
            if (itemEvent.ItemUID == "1")
            {
                // The flag is cleared in the finally block whether or not the rebuild succeeds, so
                // a failed rebuild is not retried on the next press.
                if (WarehousesDataEventHandler.RebuildMenu)
                {
                    // Any exception from these steps is swallowed, and every step after the one
                    // that threw is skipped without notice.
                    try
                    {
                        // The instance is not stored, so only what its constructor does has any
                        // effect here.
                        new MenuManager("UI/Menu/menu.xml", CylaLia.Core.Connection.ConnectionHolder.Application, "DORBEFEN_MENU", false);
                        // These helper calls run after the XML menu load, in this fixed order.
                        Helpers.SapMenuInitializer.SetProductionMenu();
                        Helpers.SapMenuInitializer.SetResourcesMenu();
                        Helpers.SapMenuInitializer.SetMrpMenu();
                        API.Tools.AppEngine.AppEngineManagerUI.SetAEMenu();
                    }
                    catch { }
                    finally { WarehousesDataEventHandler.RebuildMenu = false; }
                }
            }
        }

        /// <summary>
        /// Handle events after its leaved the default form handler.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Handle events before its reached the default form handler.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Runs before the positioning calls below, which look up items such as iLeadTimL by
            // id.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Warehouses\\DORBEFEN_WarehousesForm.xml", "Warehouses");

            Form form = itemEvent.CurrentForm;

            //lead times solution below (1)
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "42", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "41", true, true);
            // rLeadTimL is placed relative to iLeadTimL, so this call must follow the one that
            // moves iLeadTimL under item "42"; the same holds for rLeadTimE and iLeadTimE.
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);

        }
        #endregion

        #region Events
        /// <summary>
        /// Handles event in default handler form actions.
        /// </summary>
        /// <param name="itemEvent"></param>
        /// <returns>
        /// true - event is handled by default handler 
        /// false - event is skipped by default handler 
        /// </returns>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // For example, an event from a form with FormTypeEx "139" returns false and is
            // skipped.
            return itemEvent.FormTypeEx == "62";
        }

        /// <summary>
        /// Validate lead time fields
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnValidateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // Each branch returns once it has handled its field, so at most one field is checked
            // per event, and other items leave the bubble state unchanged.
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                Item item = form.Items.Item("iLeadTimE");
                EditText sf = item.Specific as EditText;
                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(sf.String))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // Stops the validate event from continuing, so the invalid value is not
                        // accepted.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception is only logged and shown; the bubble state is not changed, so
                    // validation goes on.
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, log: true, exception: ex);
                }
                finally
                {
                    // Both COM wrappers are released on every path, including when validation
                    // throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, sf);
                }
                return;
            }
            // Follows the same pattern for the receive lead time field, using
            // ValidateReceiveLeadTime and its own message key.
            if (itemEvent.ItemUID == "rLeadTimE")
            {
                Item item = form.Items.Item("rLeadTimE");
                EditText sf = item.Specific as EditText;
                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(sf.String))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, log: true, exception: ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, sf);
                }
                return;
            }
        }


        #endregion
    }
}
