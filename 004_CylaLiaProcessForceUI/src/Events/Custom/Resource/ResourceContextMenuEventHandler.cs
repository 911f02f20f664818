/*
 * Handles context-menu clicks on a resource form, working on the form's data sources and on a
 * fresh IResource document built by UdoFactoryClass in each branch that needs one. Before menu
 * 1282 or 1281 runs, two user data sources are blanked. After a click, MatrixContextMenuManager
 * first classifies the event for matrix row add and delete. Three custom menu UIDs are then
 * checked: a duplicate action, a calendar view, and a hidden costing picker. The handler keeps no
 * state of its own between calls.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.Calendars;
using CylaLia.ProcessForce.UI.Events.Helpers;
using FormTools = CylaLia.ProcessForce.Tools.FormTools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    class ResourceContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Both data sources are emptied before the menu action runs, so that action starts
            // with them blank rather than holding the current record's values.
            if (menuEvent.MenuUID == "1282" || menuEvent.MenuUID == "1281")
            {
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GrpNameDS").ValueEx = string.Empty;
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCL_DbCod").ValueEx = string.Empty;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The switch does not return, so the custom UID checks below still run after an Add or
            // Delete. Each of those two branches passes a new, empty resource document and then
            // disposes the context menu.
            switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                case MatrixContextMenuManager.ContextMenuEventType.None:
                    break;
                case MatrixContextMenuManager.ContextMenuEventType.Add:
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Resource) as IResource);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    break;
                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Resource) as IResource);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    break;
                default:
                    break;
            }


            // The resource is read from the form before menu 1282 is activated, and written back
            // only afterwards. Reading later would see whatever that menu leaves on the form.
            if (menuEvent.MenuUID == "_duplicate")
            {
                try
                {
                    menuEvent.CurrentForm.Freeze(true) ;
                    menuEvent.CurrentForm.ActiveItem = "rscNamBox";

                    IResource rsc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Resource);
                    // The second argument true is used only in this duplicate path. The calendar
                    // and costing paths call the one-argument overload.
                    rsc.LoadFromForm(menuEvent.CurrentForm, true);
                    menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    ConnectionHolder.Application.Menus.Item("1282").Activate();
                    rsc.LoadToFormWithDuplicate(menuEvent.CurrentForm);
                }
                finally
                {
                    // This block only unfreezes the form and has no catch. An exception still
                    // leaves the form usable, but it propagates to the caller.
                    menuEvent.CurrentForm.Freeze(false);
                }
            }

            // Fills the dispatched form only if its type is DORBEFEN_RscCalView and the resource
            // code is non-empty. Otherwise the new form stays as loaded.
            if (menuEvent.MenuUID == "RscCalView")
            {
                try
                {
                    IResource rsc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Resource);
                    rsc.LoadFromForm(menuEvent.CurrentForm);
                    var form = FormDispatcher.Dispatch("DORBEFEN_RCVW").LoadForm();
                    if (form.TypeEx == "DORBEFEN_RscCalView" && !string.IsNullOrEmpty(rsc.U_RscCode))
                    {
                        form.DataSources.UserDataSources.Item("Resource").ValueEx = rsc.U_RscCode;
                        // Date holds the company date. StartDate holds the Monday that GetMonday
                        // returns for it. Both use the yyyyMMdd format, which the calendar form's
                        // data sources expect as text.
                        form.DataSources.UserDataSources.Item("Date").ValueEx = ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
                        form.DataSources.UserDataSources.Item("StartDate").ValueEx = ResourceCalendarLayoutManager.GetMonday(ConnectionHolder.GetCompanyDate()).ToString("yyyyMMdd");
                        var manager = new ResourceCalendarLayoutManager(form, rsc.U_RscCode);
                        manager.ColorCalendar(ConnectionHolder.GetCompanyDate());
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged and shown on the status bar, not rethrown, so the menu
                    // click completes either way.
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    StatusBarTools.DisplayErrorMessage(e.Message);
                }
                finally
                {
                    // The DORBEFEN_RCVW entry is removed from the current form's menu on every
                    // path, including failure, but only when it exists.
                    if (menuEvent.CurrentForm.Menu.Exists("DORBEFEN_RCVW"))
                    {
                        menuEvent.CurrentForm.Menu.RemoveEx("DORBEFEN_RCVW");
                    }
                }
            }

            // When the resource code is empty, nothing happens. When it is set, the
            // choose-from-list is narrowed to a single bracketed condition, U_RscCode equal to
            // that code.
            if (menuEvent.MenuUID == "HdnRscCst")
            {
                try
                {
                    IResource rsc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Resource);
                    rsc.LoadFromForm(menuEvent.CurrentForm);
                    if (!string.IsNullOrEmpty(rsc.U_RscCode))
                    {
                        var cflConditions = (SAPbouiCOM.Conditions)ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_Conditions);
                        var condition = cflConditions.Add();
                        condition.BracketOpenNum = 1;
                        condition.Alias = "U_RscCode";
                        condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        condition.CondVal = rsc.U_RscCode;
                        condition.BracketCloseNum = 1;
                        menuEvent.CurrentForm.ChooseFromLists.Item("DORBEFEN_HiddenResourceCosting").SetConditions(cflConditions);
                        menuEvent.CurrentForm.DataSources.UserDataSources.Item("HdnRscCst").ValueEx = rsc.U_RscCode;
                        // The picker opens only while menu 15883 is checked. Otherwise a
                        // translated warning is shown and SetBubbleEvent(false) is called.
                        if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                        {
                            FormTools.ClickPicker(menuEvent.CurrentForm, "HdnRctTbx");
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                            this.SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    StatusBarTools.DisplayErrorMessage(e.Message);
                }
            }
        }
    }
}
