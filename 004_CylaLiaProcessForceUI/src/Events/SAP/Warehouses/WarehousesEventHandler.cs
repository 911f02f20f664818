/*
 * Handles events of the SAP Business One Warehouses form. Before the form loads, extra items are
 * merged in from an XML layout and the lead-time fields are placed under existing items. Before
 * validation, two lead-time edit fields are checked and the event is cancelled when the text is
 * invalid. After the item with UID "1" is pressed, the menus are rebuilt, but only if
 * WarehousesDataEventHandler.RebuildMenu has been set elsewhere. The flag is then cleared.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    /// <summary>
    /// The attribute ties this handler to the Warehouses form type, and HandleEvent checks the same
    /// type again for each event.
    /// </summary>
    [EnableEvent(SAPbouiCOM.SBOForms.Warehouses)]
    class WarehousesEventHandler : ApplicationItemEvent
    {
        public WarehousesEventHandler()
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both conditions must hold, so pressing "1" while the flag is false does nothing.
                if (itemEvent.ItemUID == "1" && WarehousesDataEventHandler.RebuildMenu)
                {
                    try
                    {
                        // The menu is rebuilt from UI/Menu/menu.xml first, and then the
                        // production, resources, MRP and AppEngine menus are set in that order.
                        CylaLia.Core.UI.Menu.MenuManager menu = new CylaLia.Core.UI.Menu.MenuManager(@"UI/Menu/menu.xml",
                                    (SAPbouiCOM.Application)ConnectionHolder.Application);
                        CylaLia.ProcessForce.UI.Events.Helpers.SapMenuInitializer.SetProductionMenu();
                        CylaLia.ProcessForce.UI.Events.Helpers.SapMenuInitializer.SetResourcesMenu();
                        CylaLia.ProcessForce.UI.Events.Helpers.SapMenuInitializer.SetMrpMenu();
                        CylaLia.ProcessForce.API.Tools.AppEngine.AppEngineManagerUI.SetAEMenu();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The flag is reset in finally, even when the rebuild throws, so a failed
                        // rebuild is not retried on the next press until the flag is set again.
                        WarehousesDataEventHandler.RebuildMenu = false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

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

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The items from the XML layout are added before any lookups, so the positioning
                // calls below can find iLeadTimL, iLeadTimE, rLeadTimL and rLeadTimE.
                CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Warehouses\DORBEFEN_WarehousesForm.xml");
                SAPbouiCOM.Form recForm = itemEvent.CurrentForm;
                // Order matters: each i field is placed under an existing item first, and then
                // each r field is placed under its i field, so the r fields follow wherever the i
                // fields land.
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(recForm, "iLeadTimL", "42",true, true);
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(recForm, "iLeadTimE", "41", true, true);
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(recForm, "rLeadTimL", "iLeadTimL", true, true);
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(recForm, "rLeadTimE", "iLeadTimE", true, true);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for the Warehouses form type, so events from any other form
                // are not processed.
                bool result = itemEvent.FormTypeEx == SAPbouiCOM.SBOForms.Warehouses;
                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // Only iLeadTimE and rLeadTimE are checked here, and iLeadTimL and rLeadTimL have
                // no validation in this handler.
                if (itemEvent.ItemUID == "iLeadTimE")
                {
                    SAPbouiCOM.Item wh = form.Items.Item("iLeadTimE");
                    SAPbouiCOM.EditText whText = wh.Specific as SAPbouiCOM.EditText;
                    try
                    {
                        if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateInternalLeadTime(whText.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            // Cancelling the bubble stops SAP from accepting the validate, and the
                            // user sees the translated error on the status bar.
                            this.SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from the check is logged and displayed rather than
                        // rethrown, and the bubble is left unchanged, so the value is not blocked.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Both COM wrappers are released whether or not the check succeeded.
                        Memory.ReleaseComObject(wh, whText);
                    }
                }
                if (itemEvent.ItemUID == "rLeadTimE")
                {
                    SAPbouiCOM.Item wh = form.Items.Item("rLeadTimE");
                    SAPbouiCOM.EditText whText = wh.Specific as SAPbouiCOM.EditText;
                    try
                    {
                        // Same pattern as iLeadTimE, but it uses the receive lead-time rule and
                        // its own message key.
                        if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(whText.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            this.SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(wh, whText);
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
