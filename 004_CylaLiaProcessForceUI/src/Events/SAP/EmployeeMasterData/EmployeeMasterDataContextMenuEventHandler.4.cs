/*
 * Handles clicks on the "EmpCal" and "EmpCalVw" context-menu entries on forms of type "60100",
 * after the click has been processed. Both branches read the employee id from the first row of the
 * form's OHEM data source. "EmpCal" looks up the employee calendar document for that id and opens
 * its master-data form. "EmpCalVw" loads a calendar view form, then fills and colors it. Errors
 * are registered and shown on the status bar instead of being thrown, and each branch finally
 * removes the "DORBEFEN_RCVW" entry, while EmployeeMasterDataContextMenuInitializer adds the
 * entries.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.Extensions;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    class EmployeeMasterDataContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Left empty, so nothing is checked or cancelled before the click is processed.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The two menu checks are separate ifs, but MenuUID holds one value, so at most one
            // branch runs per click.
            if (menuEvent.MenuUID == "EmpCal")
            {
                try
                {
                    // GetValue returns a string, so a blank or non-numeric empID makes
                    // Convert.ToInt32 throw, which the catch below reports as an error.
                    var uid = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));

                    // The explicit cast throws InvalidCastException if the factory returns an
                    // object that does not implement IEmployeeCalendar; that is also caught below.
                    var employeeCalendar = (API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar)API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.EmployeeCalendar);
                    // When the lookup returns false, no form opens and no message is shown.
                    if (employeeCalendar.GetByEmployeeId(uid))
                    {
                        // The calendar's Code, filled by the lookup, is the key of the master-data
                        // form that opens.
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_EMCAL", employeeCalendar.Code, API.Core.ObjectTypes.EmployeeCalendar, false);
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged first and then shown, so the user sees the same message
                    // that is recorded.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // Removes the "DORBEFEN_RCVW" menu entry from the form, if present, whether the
                    // open succeeded or failed.
                    if (menuEvent.CurrentForm.Menu.Exists("DORBEFEN_RCVW"))
                    {
                        menuEvent.CurrentForm.Menu.RemoveEx("DORBEFEN_RCVW");
                    }
                }
            }
            if (menuEvent.MenuUID == "EmpCalVw")
            {
                try
                {
                    // Same empID read as in the "EmpCal" branch; a value of 0 or less leaves the
                    // view unfilled.
                    int uid = Convert.ToInt32(menuEvent.CurrentForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                   // Opens the weekly calendar view. It is filled only if the loaded form has type
                   // "DORBEFEN_EmpCalView" and the employee id is positive. Otherwise the empty form
                   // stays open.
                   var eCalendarView = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_ECVW");
                    var form = eCalendarView.LoadForm();
                    if (form.TypeEx == "DORBEFEN_EmpCalView" && uid > 0)
                    {
                        // User data sources hold strings, so the id is stored as text and both
                        // dates use the yyyyMMdd format.
                        form.DataSources.UserDataSources.Item("EmpId").ValueEx = uid.ToString();
                        form.DataSources.UserDataSources.Item("Date").ValueEx = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd");
                        // StartDate is the Monday that GetMonday returns for the company date,
                        // while Date holds the company date itself.
                        form.DataSources.UserDataSources.Item("StartDate").ValueEx = CylaLia.ProcessForce.Tools.Calendars.EmployeeCalendarLayoutManager.GetMonday(CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate("")).ToString("yyyyMMdd");
                        var layoutManager = new CylaLia.ProcessForce.Tools.Calendars.EmployeeCalendarLayoutManager(form, uid);
                        // The layout manager is built only after EmpId, Date and StartDate are set
                        // on the form it receives.
                        layoutManager.ColorCalendar(CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate(""));
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    // Same cleanup as in the "EmpCal" branch, run whether the view loaded or
                    // failed.
                    if (menuEvent.CurrentForm.Menu.Exists("DORBEFEN_RCVW"))
                    {
                        menuEvent.CurrentForm.Menu.RemoveEx("DORBEFEN_RCVW");
                    }
                }
            }
        }
    }
}
