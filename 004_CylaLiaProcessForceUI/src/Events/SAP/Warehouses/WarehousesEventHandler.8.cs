/*
 * Handles UI events for the form of type "62" and its items. Before the form loads, it merges a
 * form definition from an XML file into the form and then stacks four lead-time items under
 * existing items. Before validation, it checks the text of the internal and receive lead-time edit
 * fields and blocks the event when the text is rejected. After item "1" is pressed, it rebuilds
 * several menus, but only when the static WarehousesDataEventHandler.RebuildMenu flag is set. That
 * flag is shared state, and this class clears it after each rebuild attempt.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.PF;
using System;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools.AppEngine;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    /// <summary>
    /// The form type given here matches the one that HandleEvent tests.
    /// </summary>
    [EnableEvent("62")]
    class WarehousesEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public WarehousesEventHandler() : base()
        {
        }
        
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // The rebuild runs only while the flag is set.
                if (WarehousesDataEventHandler.RebuildMenu)
                {
                    // Any error from the rebuild is discarded. The finally block still clears the
                    // flag, so a failed rebuild is not retried until the flag is set again.
                    try
                    {
                        CylaLia.Core.UI.Menu.MenuManager mm = new Core.UI.Menu.MenuManager(@"UI/Menu/menu.xml", CylaLia.Core.Connection.ConnectionHolder.Application, "DORBEFEN_MENU", false);
                        SapMenuInitializer.SetProductionMenu();
                        SapMenuInitializer.SetResourcesMenu();
                        SapMenuInitializer.SetMrpMenu();
                        AppEngineManagerUI.SetAEMenu();
                    }
                    catch { }
                    finally { WarehousesDataEventHandler.RebuildMenu = false; }
                }
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {            
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is updated before the positioning calls below run.
            CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Warehouses\DORBEFEN_WarehousesForm.xml", "Warehouses");

            Form form = itemEvent.CurrentForm;

            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "42");
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "41");
            // This call depends on the earlier placement of iLeadTimL, so it must stay after that
            // call. The same holds for rLeadTimE and iLeadTimE.
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL");
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE");

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for form type "62".
            return itemEvent.FormTypeEx == "62";
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // A false result from the validator shows a translated error and calls
            // SetBubbleEvent(false), which stops the validation event. An exception is registered
            // and displayed instead. The item and edit COM objects are released in every case.
            if (itemEvent.ItemUID == "iLeadTimE")//internal
            {
                Item leadTimeItem = form.Items.Item("iLeadTimE");
                EditText leadTimeEdit = leadTimeItem.Specific as EditText;
                try
                {
                    if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateInternalLeadTime(leadTimeEdit.String))
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(leadTimeItem, leadTimeEdit);
                }
            }
            
            // Follows the same flow for the receive lead time, using its own validator and message
            // key.
            if (itemEvent.ItemUID == "rLeadTimE")//receive
            {
                Item leadTimeItem = form.Items.Item("rLeadTimE");
                EditText leadTimeEdit = leadTimeItem.Specific as EditText;
                try
                {
                    if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(leadTimeEdit.String))
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(leadTimeItem, leadTimeEdit);
                }
            }
        }
    }    
}
