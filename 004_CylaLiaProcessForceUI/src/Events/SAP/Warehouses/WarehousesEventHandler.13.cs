/*
 * Extends SAP Business One form type "62" with lead-time fields and rebuilds the add-on menus.
 * Before the form loads, an XML layout is merged in and the new lead-time items are stacked under
 * existing items. During validation, the two editable lead-time fields are checked and the event
 * is cancelled on bad input. After item "1" is pressed, the menus are rebuilt if a static flag on
 * WarehousesDataEventHandler is set.
 */
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using ICylaLia.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.MasterData.UDTs;
using System.Windows.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database.Tables;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    [EnableEvent("62")]
    class WarehousesEventHandler : ApplicationItemEvent
    {
        public WarehousesEventHandler() : base() { }
        #region Item Pressed After
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            //RebuildMenu after Data Load/Context Change
            if (itemEvent.ItemUID == "1")
            {
                // RebuildMenu is static state shared with WarehousesDataEventHandler. The finally
                // block clears it whether the rebuild succeeds or throws, so one request triggers
                // one rebuild. Exceptions from the rebuild are caught and discarded.
                if (WarehousesDataEventHandler.RebuildMenu)
                {
                    try
                    {
                        //No access to appiction-in local defined objects due to them being destroyed by now
                        MenuManager menuManager = new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
                        // The MenuManager is built from menu.xml first; the production, resources,
                        // MRP and AE menus are then set in this order.
                        SapMenuInitializer.SetProductionMenu();
                        SapMenuInitializer.SetResourcesMenu();
                        SapMenuInitializer.SetMrpMenu();
                        #region AE

                        AppEngineManager.SetAEMenu();

                        #endregion
                    }
                    catch
                    {

                    }
                    finally { WarehousesDataEventHandler.RebuildMenu = false; }
                }
            }
        }
        #endregion

        #region Form Close After
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        #region Form Load Before
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The layout merge runs before the positioning calls, which look the lead-time items
            // up by their UIDs on the same form.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Warehouses\\DORBEFEN_WarehousesForm.xml", "Warehouses");
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            // The order matters: each "r" item is placed under its "i" item, so the "i" items must
            // already sit under "42" and "41" before their "r" items are placed.
            ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "iLeadTimL", "42");
            ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "iLeadTimE", "41");
            ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "rLeadTimL", "iLeadTimL");
            ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "rLeadTimE", "iLeadTimE");
        }
        #endregion

        #region Handle Event
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The base class routes events here only when this returns true, which is only for
            // form type "62".
            return itemEvent.FormTypeEx == "62";
        }
        #endregion
        #region Validate Before
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

            // Only the "E" lead-time fields are checked here, using the raw text of the edit
            // field.
            if ((itemEvent.ItemUID == "iLeadTimE"))
            {
                SAPbouiCOM.Item oItem = oForm.Items.Item("iLeadTimE");
                SAPbouiCOM.EditText oText = oItem.Specific as SAPbouiCOM.EditText;
                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(oText.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // Setting bubble to false cancels the validation, so the invalid value is
                        // not accepted.
                        SetBubbleEvent(false);
                    }

                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    // The finally block still runs after this return, so the COM objects are
                    // released on the error path as well.
                    return;
                }
                finally { Memory.ReleaseComObject(oItem, oText); }
            }
            // This branch mirrors the internal lead-time check, using the receive lead-time rule
            // and its own message key.
            if ((itemEvent.ItemUID == "rLeadTimE"))
            {
                SAPbouiCOM.Item oItem = oForm.Items.Item("rLeadTimE");
                SAPbouiCOM.EditText oText = oItem.Specific as SAPbouiCOM.EditText;
                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(oText.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }

                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    return;
                }
                finally { Memory.ReleaseComObject(oItem, oText); }
            }
        }
        #endregion
    }
}
