/*
 * Reacts to menu clicks on the resource form. Before two specific menu IDs run, it clears two user
 * data sources. Afterwards it either passes matrix add and delete row actions to
 * MatrixContextMenuManager, copies the current resource into a new document, opens a calendar view
 * for the resource, or opens a choose-from-list filtered to the resource. Each branch except the
 * matrix actions starts from a fresh resource bean made by UdoFactoryClass and filled from the
 * current form, so whatever the form shows at click time is the input. The custom menu IDs it
 * checks are the entries that ResourceContextMenuInitializer registers.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.Tools.Calendars;
using SAPbouiCOM;
using System;



namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    class ResourceContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empties the GrpNameDS and ORCL_DbCod user data sources before menu 1282 or 1281 acts, so
        /// the form starts that action with both values blank.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1282" || menuEvent.MenuUID == "1281")
            {
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GrpNameDS").ValueEx = String.Empty;
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ORCL_DbCod").ValueEx = String.Empty;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The switch does not end the method: the MenuUID checks below still run, but each
            // matches only its own custom entry. For the two matrix cases, an empty resource bean
            // is handed over and the context menu is disposed afterwards.
            switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                case MatrixContextMenuManager.ContextMenuEventType.AddRow:
                    {
                        MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource);
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                    }
                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                    {
                        MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource);
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                    }
            }
            if (menuEvent.MenuUID == "_duplicate")
            {
                try
                {
                    // Freezing stops redraws while the form switches mode, and the finally block
                    // always unfreezes it, even if loading or the menu activation throws.
                    menuEvent.CurrentForm.Freeze(true);
                    menuEvent.CurrentForm.ActiveItem = "rscNamBox";
                    // The form's values are read into this bean before menu 1282 is activated, and
                    // written back with LoadToFormWithDuplicate afterwards. That way the copy
                    // survives whatever the menu activation does to the form's contents.
                    IResource rsc2Copy = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource);
                    (rsc2Copy as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);
                    menuEvent.CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                    ConnectionHolder.Application.Menus.Item("1282").Activate();
                    (rsc2Copy as API.Core.UIUDOBean).LoadToFormWithDuplicate(menuEvent.CurrentForm);
                }
                finally
                {
                    menuEvent.CurrentForm.Freeze(false);
                }
            }

            if (menuEvent.MenuUID == "RscCalView") {

                try {

                    IResource rscForm = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource);
                    (rscForm as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    // The view is filled only if the dispatched form has the expected type and the
                    // resource has a code. Otherwise it stays open but empty.
                    Form RscCalView = FormDispatcher.Dispatch("DORBEFEN_RCVW").LoadForm();
                    if (RscCalView.TypeEx == "DORBEFEN_RscCalView" && !string.IsNullOrEmpty(rscForm.U_RscCode))
                    {
 
                        RscCalView.DataSources.UserDataSources.Item("Resource").ValueEx = rscForm.U_RscCode;
                        // Date holds the company date and StartDate holds the Monday that
                        // GetMonday derives from it, both as yyyyMMdd strings. The calendar is
                        // then coloured for that same company date.
                        RscCalView.DataSources.UserDataSources.Item("Date").ValueEx = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
                        RscCalView.DataSources.UserDataSources.Item("StartDate").ValueEx = ResourceCalendarLayoutManager.GetMonday(CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate()).ToString("yyyyMMdd");
                        ResourceCalendarLayoutManager resourceCalendarLayoutManager = new ResourceCalendarLayoutManager(RscCalView,rscForm.U_RscCode);
                        resourceCalendarLayoutManager.ColorCalendar(CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate());

                    }
                }
                catch (Exception ex) {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // The DORBEFEN_RCVW menu entry is removed from the resource form whether or not
                    // the view opened.
                    if (menuEvent.CurrentForm.Menu.Exists("DORBEFEN_RCVW"))
                    {
                        menuEvent.CurrentForm.Menu.RemoveEx("DORBEFEN_RCVW");
                    }
                }
            }

            if (menuEvent.MenuUID == "HdnRscCst")
            {
                try {
                    IResource rsc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource);
                    (rsc as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                    // If the form has no resource code, the method returns without opening
                    // anything.
                    if (string.IsNullOrEmpty(rsc.U_RscCode))
                        return;

                    // A single condition inside one bracket pair restricts the
                    // DORBEFEN_HiddenResourceCosting choose-from-list to rows whose U_RscCode
                    // equals this resource's code.
                    SAPbouiCOM.Conditions c = new SAPbouiCOM.Conditions();
                    SAPbouiCOM.Condition c1 = c.Add();
                    c1.BracketOpenNum = 1;
                    c1.Alias = "U_RscCode";
                    c1.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    c1.CondVal = rsc.U_RscCode;
                    c1.BracketCloseNum = 1;
                    menuEvent.CurrentForm.ChooseFromLists.Item("DORBEFEN_HiddenResourceCosting").SetConditions(c);
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("HdnRscCst").ValueEx = rsc.U_RscCode;

                    // The picker opens only while menu 15883 is checked. Otherwise a translated
                    // warning appears and the event is stopped from bubbling.
                    if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                    {
                        ((SAPbouiCOM.EditText)menuEvent.CurrentForm.Items.Item("HdnRctTbx").Specific).ClickPicker();
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        SetBubbleEvent(false);
                    }


                }
                catch(Exception ex) 
                { 
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }


            }
        }

        
    }
}
