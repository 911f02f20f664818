/*
 * Customizes SAP Business One forms of type "62". Before load, it merges a form definition from
 * XML and moves the lead-time fields. Before validation, it checks the two lead-time edit texts.
 * After item "1" is pressed, it rebuilds the add-on menus, but only while the static RebuildMenu
 * flag on WarehousesDataEventHandler is true, and it clears that flag whether the rebuild succeeds
 * or throws. HandleEvent restricts all these callbacks to that form type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    [EnableEvent("62")]
    internal class WarehousesEventHandler : ApplicationItemEvent
    {
        public WarehousesEventHandler()
        {
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Both conditions must hold, and the flag is set outside this class, so pressing "1"
            // with no pending rebuild does nothing.
            if (itemEvent.ItemUID == "1" && WarehousesDataEventHandler.RebuildMenu == true)
            {
                // The finally block resets the flag on success and on failure, so a failed rebuild
                // is not retried on the next press.
                try
                {
                    // The menu XML is loaded first, then the production, resources, MRP and App
                    // Engine menus are applied in that order; any exception is swallowed silently.
                    new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    AppEngineManager.SetAEMenu();
                    return;
                }
                catch { return; }
                finally { WarehousesDataEventHandler.RebuildMenu = false; }
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The positioning calls below look items up by ID, so this update runs first in case
            // those items come from the XML.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Warehouses\\DORBEFEN_WarehousesForm.xml", "Warehouses");
            Form oForm = itemEvent.CurrentForm;

            //Moving Lead times under Production Technology section
            ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "iLeadTimL", "42", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "iLeadTimE", "41", true, true);
            // The "r" items are anchored to the "i" items just moved, so these two calls depend on
            // the two above having run.
            ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "rLeadTimL", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "rLeadTimE", "iLeadTimE", true, true);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returning false for any other form type keeps these callbacks off other forms.
            return itemEvent.FormTypeEx == "62";
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                Item itm = oForm.Items.Item("iLeadTimE");
                EditText ileadTime = itm.Specific as EditText;

                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(ileadTime.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // Stops the event from bubbling, so SAP does not complete validation of
                        // the invalid value.
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    // An exception from the check is reported but does not cancel the event.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Both COM objects are released whether the check passes, fails or throws.
                    Memory.ReleaseComObject(new object[] { itm, ileadTime });
                }
            }
            // Mirrors the internal lead-time branch, using the receive lead-time rule and message.
            if (itemEvent.ItemUID == "rLeadTimE")
            {
                Item itm = oForm.Items.Item("rLeadTimE");
                EditText rleadTime = itm.Specific as EditText;

                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(rleadTime.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(new object[] { itm, rleadTime });
                }
            }

        }
    }
}
