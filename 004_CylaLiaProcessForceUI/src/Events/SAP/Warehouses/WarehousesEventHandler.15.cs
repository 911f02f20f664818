/*
 * Adds lead-time fields to forms of type "62", checks what users type into them, and rebuilds the
 * add-on menus once after item "1" is pressed if the static RebuildMenu flag on
 * WarehousesDataEventHandler is set. At load, the form is updated from an XML definition and four
 * lead-time items are stacked under existing items. Before validation, the two "E" fields are
 * checked by DateAndTimeConversionsToolClass. HandleEvent limits all of this to form type "62".
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Menu;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Tools.AppEngine;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    [Log(AttributePriority = 2), global::CylaLia.Core.UI.Attributes.EnableEvent("62")]
    class WarehousesEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public WarehousesEventHandler() : base()
        { }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The finally block clears RebuildMenu whether the rebuild succeeds, throws or
            // returns. Later presses of item "1" do nothing until the flag is set again.
            if (itemEvent.ItemUID == "1" && WarehousesDataEventHandler.RebuildMenu)
            {
                try
                {
                    // The MenuManager instance is not kept. The production, resources, MRP and
                    // AppEngine menus are then set in that order.
                    new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU");
                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    AppEngineManagerUI.SetAEMenu();
                    return;
                }
                catch { }
                finally { WarehousesDataEventHandler.RebuildMenu = false; }
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is updated from the XML before positioning because the calls below refer to
            // items such as iLeadTimL and rLeadTimE.
            CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm,
                                                          itemEvent.FormTypeEx,
                                                          "UI\\Forms\\SAP\\Warehouses\\DORBEFEN_WarehousesForm.xml",
                                                          "Warehouses");
            var f = itemEvent.CurrentForm;
            // These calls form two chains: 42, then iLeadTimL, then rLeadTimL, and 41, then
            // iLeadTimE, then rLeadTimE. Each "r" item is anchored to an "i" item moved just
            // before it, so the order of these calls matters.
            ItemPositioning.PositionFirstItemUnderTheSecond(f, "iLeadTimL", "42");
            ItemPositioning.PositionFirstItemUnderTheSecond(f, "iLeadTimE", "41");
            ItemPositioning.PositionFirstItemUnderTheSecond(f, "rLeadTimL", "iLeadTimL");
            ItemPositioning.PositionFirstItemUnderTheSecond(f, "rLeadTimE", "iLeadTimE");
        }

        /// <summary>
        /// Returns true only for form type "62", so the handlers above run for no other form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = (itemEvent.FormTypeEx == "62");
            return result;
        }
        /// <summary>
        /// If the field's text fails its validator, an error shows in the status bar and
        /// SetBubbleEvent(false) stops the event. If the check throws, the error is reported but
        /// the event is not stopped. In every case, the item and edit box COM objects are released
        /// in finally.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form sapForm = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "iLeadTimE")
            {
                var item = sapForm.Items.Item("iLeadTimE");
                var itemEditBox = item.Specific as EditText;
                try
                {
                    if(!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(itemEditBox.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, itemEditBox);
                }
            }
            else if (itemEvent.ItemUID == "rLeadTimE")
            {
                var item = sapForm.Items.Item("rLeadTimE");
                var itemEditBox = item.Specific as EditText;
                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(itemEditBox.String))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item, itemEditBox);
                }
            }
        }
    }
}
