/*
 * Handles item events for forms of type "62". On load it lays out the lead-time fields, on
 * validate it checks them, and after item "1" is pressed it rebuilds the add-on menus when the
 * RebuildMenu flag asks for it. HandleEvent filters each event by form type, so the overrides
 * below run only for that form. RebuildMenu is static state held by WarehousesDataEventHandler;
 * this class only reads it and clears it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Menu;
using SAPbouiCOM;
using System;
using SAPbobsCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    /// <summary>
    /// The attribute registers the handler for form type "62", and HandleEvent repeats the same
    /// check for each event.
    /// </summary>
    [EnableEvent("62")]
        internal class WarehousesEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
        {
            public WarehousesEventHandler() : base()
            {
            }

            /// <summary>
            /// Runs after an item press. Only item "1" with RebuildMenu set triggers the rebuild,
            /// so every other press does nothing.
            /// </summary>
            public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
            {
                try
                {
                    if (itemEvent.ItemUID == "1" && WarehousesDataEventHandler.RebuildMenu)
                    {
                        try
                        {
                            // Reloads the menu from the XML file, then sets the production,
                            // resources, MRP and app-engine menus in that order.
                            new MenuManager(@"UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
                            SapMenuInitializer.SetProductionMenu();
                            SapMenuInitializer.SetResourcesMenu();
                            SapMenuInitializer.SetMrpMenu();
                            API.Tools.AppEngine.AppEngineManagerUI.SetAEMenu();
                        }
                        catch { }
                        finally
                        {
                            // The flag is cleared in finally whether or not the rebuild threw, so
                            // the menus are rebuilt again only after RebuildMenu is set anew.
                            WarehousesDataEventHandler.RebuildMenu = false;
                        }
                    }
                }
                catch (Exception exc)
                {
                    throw;
                }
            }
            /// <summary>
            /// Nothing is done on close, and the catch only rethrows.
            /// </summary>
            public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
            {
                try
                {
                }
                catch (Exception exc)
                {
                    throw;
                }
            }

            public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
            {
                try
                {
                    // Updates the form from the XML layout before the form loads, so the
                    // positioning calls below can refer to items "iLeadTimL", "iLeadTimE",
                    // "rLeadTimL" and "rLeadTimE".
                    CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Warehouses\DORBEFEN_WarehousesForm.xml", "Warehouses");
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    // Positions are chained: the two internal lead-time fields go under "42" and
                    // "41", then each receive field goes under its internal field. The last two
                    // calls must therefore follow the first two to pick up the new positions.
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "42", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "41", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);
                }
                catch (Exception exc)
                {
                    throw;
                }
            }

            /// <summary>
            /// Returning false for any other form type keeps this handler out of that event.
            /// </summary>
            public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
            {
                try
                {
                    if (itemEvent.FormTypeEx == "62")
                        return true;
                    else
                        return false;
                }
                catch (Exception exc)
                {
                    throw;
                }
            }

            /// <summary>
            /// Checks the two lead-time fields before the value is accepted. An invalid string
            /// shows a translated error on the status bar and sets the bubble event to false, which
            /// cancels the validation.
            /// </summary>
            public override void OnValidateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
            {
                try
                {

                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    if (itemEvent.ItemUID == "iLeadTimE")
                    {
                        SAPbouiCOM.Item item = form.Items.Item("iLeadTimE");
                        SAPbouiCOM.EditText editText = item.Specific as SAPbouiCOM.EditText;
                        try
                        {
                            // The check uses the field's String text as entered.
                            if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(editText.String))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                this.SetBubbleEvent(false);
                            }
                        }
                        catch (Exception exc)
                        {
                            // An error during the check is registered and displayed but not
                            // rethrown, so the bubble event stays as it was.
                            ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                        }
                        finally
                        {
                            // Releases the COM objects for the item and the edit text whether or
                            // not the check succeeded.
                            Memory.ReleaseComObject(item, editText);
                        }
                    }
                    // The receive lead time follows the same pattern, with its own validator and
                    // message key.
                    if (itemEvent.ItemUID == "rLeadTimE")
                    {
                        SAPbouiCOM.Item item = form.Items.Item("rLeadTimE");
                        SAPbouiCOM.EditText editText = item.Specific as SAPbouiCOM.EditText;
                        try
                        {
                            if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(editText.String))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                this.SetBubbleEvent(false);
                            }
                        }
                        catch (Exception exc)
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(item, editText);
                        }
                    }

                }
                catch (Exception exc)
                {
                    throw;
                }
            }
        }
}
