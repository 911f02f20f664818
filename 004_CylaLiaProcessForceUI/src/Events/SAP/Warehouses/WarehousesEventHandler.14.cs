/*
 * Extends the SAP form of type "62" and reacts to its events: before the form loads it merges in
 * extra items from an XML layout and places them under existing items, and before validation it
 * checks the two lead-time edit fields and blocks the change when one is invalid. After item "1"
 * is pressed, it rebuilds the add-on menus, but only when WarehousesDataEventHandler.RebuildMenu
 * has been set elsewhere. That flag is the only state shared with other code.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    /// <summary>
    /// The attribute and HandleEvent use the same form type string, so both need to change
    /// together.
    /// </summary>
    [EnableEvent("62")]
    internal class WarehousesEventHandler : ApplicationItemEvent
    {
        public WarehousesEventHandler() : base()
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // Item "1" presses do nothing unless another handler has raised this flag first.
                if (WarehousesDataEventHandler.RebuildMenu)
                {
                    try
                    {
                        // The menu XML is loaded first, and then each module adds its own entries
                        // onto that structure.
                        MenuManager menuManager = new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
                        SapMenuInitializer.SetProductionMenu();
                        SapMenuInitializer.SetResourcesMenu();
                        SapMenuInitializer.SetMrpMenu();
                        AppEngineManagerUI.SetAEMenu();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The flag is cleared in finally, so a failed rebuild is not retried on
                        // the next press until the flag is set again.
                        WarehousesDataEventHandler.RebuildMenu = false;
                    }
                }
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The XML items must be merged before positioning, because the four items moved below
            // come from this layout.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx,
                @"UI\Forms\SAP\Warehouses\DORBEFEN_WarehousesForm.xml", "Warehouses");

            Form form = itemEvent.CurrentForm;
            // The order matters: the "i" items are anchored under "42" and "41" first, and then
            // each "r" item is placed under its "i" item's new position.
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "42", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "41", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "62";
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Only these two items are checked; validation of any other item passes through
            // untouched.
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                SAPbouiCOM.Item iLeadTime = form.Items.Item("iLeadTimE");
                EditText iLeadTimeE = iLeadTime.Specific as EditText;
                try
                {
                    // If Specific is not an EditText, the cast gives null, and reading String then
                    // throws into the catch below.
                    if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(iLeadTimeE.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // Setting the bubble flag to false keeps the SAP validation from
                        // completing, so the user stays on the invalid field.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Release happens in finally, so both COM wrappers are freed even when
                    // validation throws.
                    Memory.ReleaseComObject(iLeadTime,iLeadTimeE);
                }
            }
            else if (itemEvent.ItemUID == "rLeadTimE")
            {
                // This mirrors the internal lead-time branch, but uses the receive lead-time rule
                // and its own message key.
                SAPbouiCOM.Item rLeadTime = form.Items.Item("rLeadTimE");
                EditText rLeadTimeE = rLeadTime.Specific as EditText;
                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(rLeadTimeE.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(rLeadTime, rLeadTimeE);
                }
            }
        }
    }
}
