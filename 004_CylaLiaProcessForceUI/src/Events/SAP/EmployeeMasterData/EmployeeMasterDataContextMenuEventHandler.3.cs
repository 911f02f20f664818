/*
 * Responds to context-menu choices on forms handled through event "60100", using the employee ID
 * in row 0 of the form's "OHEM" data source. "EmpCal" looks up that employee's calendar record and
 * opens it as a master-data form. "EmpCalVw" loads a calendar view form, fills its user data
 * sources and colours it. Both choices report any failure through the exception handler and status
 * bar, and both finish by removing the "DORBEFEN_RCVW" context-menu entry.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Controls;
using CylaLia.ProcessForce.API.Controls.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.Calendars;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Forms;

using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    class EmployeeMasterDataContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The two UID checks are separate ifs, but one click matches at most one of them
            // because the strings differ.
            if (menuEvent.MenuUID == "EmpCal")
            {
                try
                {
                    // Convert.ToInt32 throws if the stored text is not a number; the catch below
                    // reports it like any other failure.
                    var empId = System.Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                    IEmployeeCalendar empCalendar = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_EMCAL);
                    // When no calendar exists for the employee, nothing opens and no message is
                    // shown.
                    if (empCalendar.GetByEmployeeId(empId))
                        FormOpener.OpenMasterDataForm(@"DORBEFEN_EMCAL", empCalendar.Code, ObjectTypes.DORBEFEN_EMCAL);
                }
                catch (System.Exception ex)
                {
                    // The error is logged and also shown on the status bar, so the user sees it
                    // even though the exception is swallowed here.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // Runs whether or not the calendar opened, so the context-menu entry
                    // "DORBEFEN_RCVW" is always taken off the form after this choice; the Exists
                    // check avoids removing an entry that is not there.
                    if (menuEvent.CurrentForm.Menu.Exists("DORBEFEN_RCVW"))
                        menuEvent.CurrentForm.Menu.RemoveEx("DORBEFEN_RCVW");
                }
            }

            if (menuEvent.MenuUID == "EmpCalVw")
            {
                try
                {
                    var empId = System.Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                    // The view form is loaded before the checks below, so if they fail it stays
                    // open but unfilled.
                    var form = FormDispatcher.Dispatch(@"DORBEFEN_ECVW").LoadForm();
                    // Filling goes ahead only if the loaded form has the expected type and the
                    // employee ID is positive.
                    if (form.TypeEx == @"DORBEFEN_EmpCalView" && empId > 0)
                    {
                        form.DataSources.UserDataSources.Item("EmpId").ValueEx = empId.ToString();
                        // Dates are written as yyyyMMdd text, the format these user data sources
                        // are given here.
                        form.DataSources.UserDataSources.Item("Date").ValueEx =
                            ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
                        // StartDate takes whatever GetMonday returns for the company date, not the
                        // company date itself.
                        form.DataSources.UserDataSources.Item("StartDate").ValueEx =
                            EmployeeCalendarLayoutManager.GetMonday(ConnectionHolder.GetCompanyDate())
                                .ToString("yyyyMMdd");
                        // The layout manager is created only after EmpId, Date and StartDate are
                        // set on the form.
                        var calendarManager = new EmployeeCalendarLayoutManager(form, empId);
                        calendarManager.ColorCalendar(ConnectionHolder.GetCompanyDate());
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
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
