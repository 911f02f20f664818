/*
 * Handles SAP Business One events for forms of type "62". On load it merges an XML layout into the
 * form and stacks the lead-time items beneath existing items. Before validation it checks the two
 * lead-time edit fields and stops the event with a translated status-bar error when a value is
 * rejected. After item "1" is pressed it rebuilds the add-on and SAP menus, but only while
 * WarehousesDataEventHandler.RebuildMenu is true, and it clears that flag afterwards.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Messages;
using CylaLia.Core.Translations;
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
    /// The attribute and HandleEvent both use the form type string "62", so a change to one needs
    /// the same change to the other.
    /// </summary>
    [EnableEvent("62")]
    internal class WarehousesEventHandler : ApplicationItemEvent
    {
        public WarehousesEventHandler() : base()
        { }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Item "1" is the only pressed item that can start a menu rebuild. Presses on
                // other items do nothing here.
                if (itemEvent.ItemUID == "1")
                {
                    if (WarehousesDataEventHandler.RebuildMenu)
                    {
                        try
                        {
                            // Constructing the manager reloads the add-on menu from menu.xml under
                            // "DORBEFEN_MENU" before the SAP menus are adjusted; keep this order so
                            // the setters find the rebuilt entries.
                            MenuManager menuManager = new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
                            SapMenuInitializer.SetProductionMenu();
                            SapMenuInitializer.SetResourcesMenu();
                            SapMenuInitializer.SetMrpMenu();
                            AppEngineManager.SetAEMenu();
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // The flag is cleared in finally, so it is reset even when the rebuild
                            // throws. A new rebuild happens only after the flag is set to true
                            // again.
                            WarehousesDataEventHandler.RebuildMenu = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {

                // A bare throw passes the original exception on with its stack trace unchanged.
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form layout is updated first, and the positioning calls below then work on the
            // updated form.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Warehouses\DORBEFEN_WarehousesForm.xml", "Warehouses");
            var Form = itemEvent.CurrentForm;
            // Each call places the first item under the second. The lines run in order so that
            // iLeadTimL and iLeadTimE are placed under items 42 and 41 before rLeadTimL and
            // rLeadTimE are placed under them.
            ItemPositioning.PositionFirstItemUnderTheSecond(Form, "iLeadTimL", "42", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(Form, "iLeadTimE", "41", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(Form, "rLeadTimL", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(Form, "rLeadTimE", "iLeadTimE", true, true);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The form type is matched by exact string comparison on FormTypeEx.
            return itemEvent.FormTypeEx == "62";
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var Form = itemEvent.CurrentForm;
                // Only iLeadTimE and rLeadTimE are checked. Validation of any other item goes on
                // without changes.
                if (itemEvent.ItemUID == "iLeadTimE")
                {
                    var Item = Form.Items.Item("iLeadTimE");
                    var EditText = Item.Specific as EditText;
                    try
                    {
                        if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(EditText.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            // Turning off bubbling here rejects the entered value after the error
                            // text has been shown.
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception from the check is logged and shown, not rethrown. In that
                        // case bubbling is not turned off, so the value is not rejected.
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                    finally
                    {
                        // Both COM objects are released on every path, including after an
                        // exception.
                        Memory.ReleaseComObject(Item, EditText);
                    }
                }
                else if (itemEvent.ItemUID == "rLeadTimE")
                {
                    var Item = Form.Items.Item("rLeadTimE");
                    var EditText = Item.Specific as EditText;
                    try
                    {
                        // The receive lead time uses its own validator and its own message key,
                        // separate from the internal lead time.
                        if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(EditText.String))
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
                        Memory.ReleaseComObject(Item, EditText);

                    }
                }
            }
            catch (Exception e)
            {
                // Errors outside the per-item blocks, such as a failed Form.Items lookup, go to
                // the caller unchanged.
                throw;
            }
        }
    }
}
