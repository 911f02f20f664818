/*
 * Hooks into SAP Business One forms of type "62". Before load, it merges an XML layout into the
 * form and stacks four lead-time items under existing items. Before validation, it checks the
 * internal and receive lead-time fields and cancels the event when a value is rejected. After item
 * "1" is pressed, it rebuilds the menus, but only if the static flag
 * WarehousesDataEventHandler.RebuildMenu is set.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    using Core.DI.Tools;
    using Core.Translations;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("62")]
    internal class WarehousesEventHandler : ApplicationItemEvent
    {
        public WarehousesEventHandler() : base()
        {
        }

        #region M:OnItemPressed()

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is shared static state set outside this class, so the menus are rebuilt
            // only after something requests it.
            if (itemEvent.ItemUID == "1" && WarehousesDataEventHandler.RebuildMenu)
            {
                try
                {
                    // The MenuManager instance is not kept; it is created only for what its
                    // constructor does. Any exception from this call or the four calls after it is
                    // discarded.
                    new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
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
                    // Clearing the flag in finally means a failed rebuild is not retried on the
                    // next press of item "1".
                    WarehousesDataEventHandler.RebuildMenu = false;
                }
            }
        }

        #endregion M:OnItemPressed()

        #region M:OnFormClose()

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion M:OnFormClose()

        #region M:OnFormLoad()

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The layout update runs before the positioning calls, which look up items by ID.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Warehouses\DORBEFEN_WarehousesForm.xml", @"Warehouses");
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

            ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "iLeadTimL", "42", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "iLeadTimE", "41", true, true);
            // This order matters: rLeadTimL is placed under iLeadTimL, and rLeadTimE under
            // iLeadTimE, so those two items must already be in their final places.
            ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "rLeadTimL", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "rLeadTimE", "iLeadTimE", true, true);
        }

        #endregion M:OnFormLoad()

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are not handled here.
            return itemEvent.FormTypeEx == "62";
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            // Each branch returns from inside its try, so only one field is checked per event. The
            // finally block still releases the COM item and edit objects on every path.
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                SAPbouiCOM.Item oItem = oForm.Items.Item("iLeadTimE");
                SAPbouiCOM.EditText oEdit = oItem.Specific as EditText;
                try
                {
                    var result = DateAndTimeConversionsToolClass.ValidateInternalLeadTime(oEdit.String);
                    if (!result)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // In SAP Business One, setting BubbleEvent to false on a before-event
                        // cancels the validation, so the invalid value is not accepted.
                        SetBubbleEvent(false);
                    }
                    return;
                }
                catch (System.Exception e)
                {
                    // If the check throws, the error is registered and displayed, but BubbleEvent
                    // is left unchanged and validation goes on.
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    return;
                }
                finally
                {
                    Memory.ReleaseComObject(oItem, oEdit);
                }
            }
            // This branch repeats the same pattern for the receive lead time, with its own
            // validator and message key.
            if (itemEvent.ItemUID == "rLeadTimE")
            {
                SAPbouiCOM.Item oItem = oForm.Items.Item("rLeadTimE");
                SAPbouiCOM.EditText oEdit = oItem.Specific as SAPbouiCOM.EditText;
                try
                {
                    var result = DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(oEdit.String);
                    if (!result)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                    return;
                }
                catch (System.Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    return;
                }
                finally
                {
                    Memory.ReleaseComObject(oItem, oEdit);
                }
            }
        }
    }
}
