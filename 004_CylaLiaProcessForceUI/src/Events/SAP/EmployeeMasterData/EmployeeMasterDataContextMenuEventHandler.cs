/*
 * Handles the menu commands "EmpCal" and "EmpCalVw" for the form type given in the attribute,
 * reading the employee's empID from the current form's OHEM data source. "EmpCal" looks up that
 * employee's calendar document and opens it in a master data form. "EmpCalVw" loads a calendar
 * view form, fills its date and employee fields, and colours it through
 * EmployeeCalendarLayoutManager. Both report failures through ExceptionHandler and the status bar,
 * then remove the "DORBEFEN_RCVW" menu entry from the current form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.Calendars;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    internal class EmployeeMasterDataContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is done before the click, and BubbleEvent is passed by value, so this hook
        /// cannot cancel the menu action.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The two checks are separate ifs, but one MenuUID can match only one of them, so at
            // most one branch runs per click.
            if (menuEvent.MenuUID == "EmpCal")
            {
                try
                {
                    // GetValue returns a string, so a value such as "12" becomes 12, while an
                    // empty or non-numeric value makes Convert.ToInt32 throw, which lands in the
                    // catch below.
                    var id = System.Convert.ToInt32(
                        menuEvent.CurrentForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                    API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar employeeCalendar = Factory.UdoFactoryClass.CreateDocument(
                        string.Empty,
                        ObjectTypes.DORBEFEN_OEMCAL);
                    // If no calendar exists for the employee, nothing opens and no message is
                    // shown.
                    if (employeeCalendar.GetByEmployeeId(id))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_EMCAL", employeeCalendar.Code, ObjectTypes.DORBEFEN_OEMCAL);
                    }
                }
                catch (System.Exception e)
                {
                    // The error is registered first and then shown to the user, so it is logged
                    // even if displaying it fails.
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    StatusBarTools.DisplayErrorMessage(e.Message);
                }
                finally
                {
                    // This runs whether the action succeeded or failed, and removes the
                    // "DORBEFEN_RCVW" entry from the form's menu if it is present.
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
                    var id = System.Convert.ToInt32(
                        menuEvent.CurrentForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                    var form = FormDispatcher.Dispatch("DORBEFEN_ECVW").LoadForm();
                    // The fields are filled only when the loaded form has the expected type;
                    // otherwise the form stays open with nothing set.
                    if (form.TypeEx == "DORBEFEN_EmpCalView")
                    {
                        // An id of zero or less leaves the view's fields and colouring untouched.
                        if (id > 0)
                        {
                            form.DataSources.UserDataSources.Item("EmpId").ValueEx = id.ToString();
                            // Dates are written as a four-digit year, month and day with no
                            // separators.
                            form.DataSources.UserDataSources.Item("Date").ValueEx =
                                ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
                            // StartDate takes whatever GetMonday returns for the company date,
                            // while Date holds the company date itself.
                            form.DataSources.UserDataSources.Item("StartDate").ValueEx =
                                EmployeeCalendarLayoutManager.GetMonday(ConnectionHolder.GetCompanyDate()).ToString(
                                    "yyyyMMdd");
                            var manager = new EmployeeCalendarLayoutManager(form, id);
                            manager.ColorCalendar(ConnectionHolder.GetCompanyDate());
                        }
                    }
                }
                catch (System.Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    StatusBarTools.DisplayErrorMessage(e.Message);
                }
                finally
                {
                    // Runs on success or failure, like the cleanup in the "EmpCal" branch.
                    if (menuEvent.CurrentForm.Menu.Exists("DORBEFEN_RCVW"))
                    {
                        menuEvent.CurrentForm.Menu.RemoveEx("DORBEFEN_RCVW");
                    }
                }
            }
        }
    }
}
