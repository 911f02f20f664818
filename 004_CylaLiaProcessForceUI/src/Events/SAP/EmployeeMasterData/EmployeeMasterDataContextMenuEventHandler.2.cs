/*
 * Handles clicks on the two employee calendar context-menu entries, EmpCal and EmpCalVw, which the
 * initializer in this folder adds to form type 60100. Both branches read the employee id from row
 * 0 of the form's OHEM data source. EmpCal looks up that employee's calendar document and opens
 * its master data form. EmpCalVw loads the calendar view form, fills its user data sources and
 * colours it. In either branch, errors are logged and shown on the status bar.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.API.UI;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    /// <summary>
    /// Bound to the same form type as the initializer, so it only sees clicks on the entries that
    /// the initializer shows.
    /// </summary>
    [EnableEvent("60100")]
    class EmployeeMasterDataContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// No extra work before the click; it only passes through to the base handler.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "EmpCal")
            {
                try
                {
                    // GetValue returns text. Convert.ToInt32 throws on non-numeric text, and the
                    // catch below handles that.
                    var empID = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                    IEmployeeCalendar emplCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                    // The master data form opens only when a calendar exists for this employee.
                    // Otherwise the click does nothing and shows no message.
                    if (emplCalendar.GetByEmployeeId(empID))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_EMCAL", emplCalendar.Code, ObjectTypes.EmployeeCalendar, false);
                    }
                }
                catch (Exception exc)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(exc.Message);
                }
                finally
                {
                    // The DORBEFEN_RCVW entry is removed from the form's menu after every click,
                    // whether or not opening succeeded.
                    if(menuEvent.CurrentForm.Menu.Exists("DORBEFEN_RCVW"))
                        menuEvent.CurrentForm.Menu.RemoveEx("DORBEFEN_RCVW");
                }
            }
            else if (menuEvent.MenuUID == "EmpCalVw")
            {
                try
                {
                    var empID = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                    // The view form is loaded before the checks below, so it stays loaded even
                    // when they fail.
                    SAPbouiCOM.Form emplCalendarViewForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_ECVW").LoadForm();
                    // The data sources are filled only when the loaded form has the expected type
                    // and the employee id is positive. Otherwise the form is left unfilled.
                    if (emplCalendarViewForm.TypeEx == "DORBEFEN_EmpCalView"  && empID>0)
                    {
                        emplCalendarViewForm.DataSources.UserDataSources.Item("EmpId").ValueEx = empID.ToString();
                        // Dates are stored as eight-digit yyyyMMdd strings in the user data
                        // sources.
                        emplCalendarViewForm.DataSources.UserDataSources.Item("Date").ValueEx = Core.Connection.ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
                        // StartDate comes from GetMonday applied to a separate read of the company
                        // date. Date holds the company date itself.
                        emplCalendarViewForm.DataSources.UserDataSources.Item("StartDate").ValueEx = Tools.Calendars.EmployeeCalendarLayoutManager.GetMonday(Core.Connection.ConnectionHolder.GetCompanyDate()).ToString("yyyyMMdd");
                        Tools.Calendars.EmployeeCalendarLayoutManager calendarManager = new Tools.Calendars.EmployeeCalendarLayoutManager(emplCalendarViewForm, empID);
                        // Colouring runs after EmpId, Date and StartDate are set. The layout
                        // manager is built from the same form and employee id.
                        calendarManager.ColorCalendar(Core.Connection.ConnectionHolder.GetCompanyDate());
                    }

                }
                catch (Exception exc)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(exc.Message);
                }
                finally
                {
                    if (menuEvent.CurrentForm.Menu.Exists("DORBEFEN_RCVW"))
                        menuEvent.CurrentForm.Menu.RemoveEx("DORBEFEN_RCVW");
                }

            }
        }
    }
}
