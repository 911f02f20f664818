/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_EmpCalendar, an employee calendar
 * with working hours, working-hours exceptions and holidays. Most handlers make the same round
 * trip: they create an empty IEmployeeCalendar document through UdoFactoryClass, fill it from the
 * form with LoadFromForm, change it, and write it back with LoadToForm. The YouCanBtn button combo
 * starts three actions: picking holiday codes through a data selector, deleting past working-hours
 * exceptions, and replicating exceptions up to a till date. A holiday pick finishes later in
 * OnDataSelectionAfter, which expands the chosen code into dates through CopyHolidays.
 * DataSelectorForm and DataSelectorHolder carry the selector state between these calls and are
 * disposed once the selection is handled.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Automation.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Runtime;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Translations;
using System.Runtime.CompilerServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    /// <summary>
    /// Event handler bound to the employee calendar form type; HandleEvent repeats the same type
    /// check for each item event.
    /// </summary>
    [EnableEvent("DORBEFEN_EmpCalendar")]
    class EmployeeCalendarEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Item UIDs whose changed values make OnValidateAfter reload the document into the form:
        /// the employee id box and the three matrices.
        /// </summary>
        private List<string> validatingControls;

        public EmployeeCalendarEventHandler()
        {
            validatingControls = new List<string>();
            validatingControls.Add("EmpIdTbx");
            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Re-enables menu "1283" on the form whose close event is being handled.
                itemEvent.CurrentForm.EnableMenu("1283", true);
            }
            catch (Exception x)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var cfl = itemEvent.CFL_Event;
                // Acts only on the employee choose-from-list and only when at least one row was
                // picked, so an empty or cancelled pick leaves the form untouched.
                if (cfl != null &&
                    cfl.SelectedObjects != null &&
                    cfl.SelectedObjects.Rows.Count > 0 &&
                    cfl.ChooseFromListUID == "CFL_EmployeeId")
                {
                    // Reads the current form contents first, so only the employee id changes and
                    // the other fields and matrix rows are written back as they were.
                    IEmployeeCalendar udo = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eEmployeeCalendar);
                    udo.LoadFromForm(form, true);

                    // Takes empID from the first selected row only; any further selected rows are
                    // ignored.
                    udo.U_EmployeeId = cfl.SelectedObjects.GetValue("empID", 0);

                    udo.LoadToForm(form);

                    // Moves an existing record into update mode so the changed employee can be
                    // saved; a form in add mode stays in add mode.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception x)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchFolder(itemEvent);
            }
            catch (Exception x)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the user actually picked a different combo entry on YouCanBtn.
                if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
                {
                    Form form = itemEvent.CurrentForm;

                    ButtonCombo cbtn = form.Items.Item("YouCanBtn").Specific as ButtonCombo;

                    try
                    {
                        if (cbtn.Selected.Value.Trim() == "CH")
                        {
                            try
                            {
                                IEmployeeCalendar udo = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eEmployeeCalendar);

                                // Fills the shared selector settings before LoadForm, because the
                                // DataSelector form is given no arguments here and the result
                                // comes back through OnDataSelectionAfter for this FormUID.
                                DataSelectorForm.FormUid = FormUID;
                                // Uses the same query in two spellings: SQL Server gets bare
                                // identifiers, any other database type gets double-quoted ones.
                                // The leading empty column is given a grid width of 0, so only
                                // HldCode shows.
                                DataSelectorForm.DataTable = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.SqlServer ? "SELECT '' AS Empty, HldCode FROM OHLD" : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_SelectHolidays");
                                DataSelectorForm.GridCaptions = new string[] { "", Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_HolidayCode") };
                                DataSelectorForm.GridWidths = new int[] { 0, 375 };

                                FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                            }
                            catch (Exception x)
                            {
                                ExceptionHandler.RegisterError(x.Message, true, x);
                            }
                        }
                        else if (cbtn.Selected.Value.Trim() == "RE")
                        {
                            IEmployeeCalendar udo = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eEmployeeCalendar);

                            udo.LoadFromForm(form, true);

                            // Walks the exceptions from the last row to the first, so deleting row
                            // i never shifts a row not yet visited; with rows 0..3, deleting 3 and
                            // then 2 leaves 0 and 1 at their indexes.
                            for (int i = udo.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                            {
                                udo.WorkingHoursExceptions.SetCurrentLine(i);
                                // Compares only the date part with the company date, so exceptions
                                // dated on the company date or later stay.
                                if (udo.WorkingHoursExceptions.U_Date.Date < ConnectionHolder.GetCompanyDate(""))
                                {
                                    udo.WorkingHoursExceptions.DelRowAtPos(i);
                                }
                            }
                            
                            udo.LoadToForm(form);
                        }
                        else if (cbtn.Selected.Value.Trim() == "CW")
                        {
                            DateTime to;
                            try
                            {
                                //e.g. 20161205 
                                to = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                                // A parsed extreme value is rejected with the same message as a
                                // parse failure.
                                if (to == DateTime.MinValue || to == DateTime.MaxValue)
                                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendar_ReplicationInvalidDateError");
                                    return;
                                }
                            }
                            catch
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendar_ReplicationInvalidDateError");
                                return;
                            }

                            try
                            {
                                // Replication runs on a document freshly loaded from the form, and
                                // its result is written back only if Replicate finishes without
                                // throwing.
                                IEmployeeCalendar udo = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eEmployeeCalendar);
                                udo.LoadFromForm(form, true);

                                var replicator = new WorkingDaysExceptionsReplicator(udo, to);
                                replicator.Replicate(udo);

                                udo.LoadToForm(form);
                            }
                            catch (Exception x)
                            {
                                ExceptionHandler.RegisterError(x.Message, true, x);
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendar_WorkingDaysExceptionsReplicationError", x.Message);
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        ExceptionHandler.RegisterError(x.Message, true, x);
                    }
                    finally
                    {
                        // Runs after every branch, including errors and the early returns on an
                        // invalid till date, so the combo's caption is reset each time.
                        cbtn.Caption = Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_YouCanAlsoButton");
                    }
                }
            }
            catch (Exception x)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                // "Load" counts matrix loads still to be suppressed: with a value of 2, the next
                // two loads are cancelled and the value drops to 1 and then 0. A value Convert
                // cannot read is swallowed, and the load goes ahead.
                int wait = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (wait > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (wait - 1).ToString();
                }
            }
            catch (Exception x)
            {

            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // Refreshes only when a listed control actually changed, so plain focus changes do
                // not reload the form.
                if (itemEvent.ItemChanged && (validatingControls.Contains(itemEvent.ItemUID)))
                {
                    IEmployeeCalendar udo = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eEmployeeCalendar);

                    try
                    {
                        // Freezing hides the repaint while the whole document is written back, and
                        // the finally block always unfreezes, even when loading fails.
                        form.Freeze(true);

                        // Reading the form into the document and writing it straight back lets the
                        // document apply its own rules to the edited values.
                        udo.LoadFromForm(form, true);
                        udo.LoadToForm(form);
                    }
                    catch (Exception x)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", x.Message);
                        ExceptionHandler.RegisterError(x.Message, true, x);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception x)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception x)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception x)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Acts only when a selector form UID is still held and the form named by the
                // FormUid parameter is an employee calendar.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_EmpCalendar")
                {
                    Form form = ConnectionHolder.Application.Forms.Item(FormUid);

                    try
                    {
                        form.Freeze(true);

                        // Uses only the first entry in the sorted selection and reads its HldCode;
                        // an empty selection changes nothing but still leads to the cleanup below.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            IEmployeeCalendar udo = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eEmployeeCalendar);
                            udo.LoadFromForm(form, true);

                            CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);

                            udo.LoadToForm(form);
                        }
                    }
                    catch (Exception x)
                    {
                        ExceptionHandler.RegisterError(x.Message, true, x);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // Selector state is disposed in finally, so it is cleared whether the copy
                        // succeeded, failed or had nothing to do.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception x)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from employee calendar forms are passed to this handler's overrides.
                return itemEvent.FormTypeEx == "DORBEFEN_EmpCalendar";
            }
            catch (Exception x)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Adds one Holidays line per calendar day of each HLD1 row for the given holiday code,
        /// copying that row's remarks; a null or empty code, a null document or a code with no rows
        /// adds nothing. Any failure, including a rejected Add, is rethrown wrapped with the
        /// original as inner exception. Lines added before a failure stay in the document.
        /// </summary>
        private void CopyHolidays(string holidayCode, IEmployeeCalendar udo)
        {
            if (string.IsNullOrEmpty(holidayCode))
                return;

            if (udo == null)
                return;

            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "HLD1";
                qm.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                qm.SetSimpleWhereFields("HldCode");

                // Looks up HLD1 by HldCode, passing the chosen code as the value for that one
                // where field.
                using (var recordSet = qm.ExecuteSimpleParameters("", holidayCode))
                {
                    int count = recordSet.RecordCount;

                    if (count == 0)
                        return;

                    // Points the Holidays lines at the last existing line before any new lines are
                    // added.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);

                    for (int i = 0; i < count; i++)
                    {
                        DateTime from = recordSet.Fields.Item("StrDate").Value;
                        DateTime to = recordSet.Fields.Item("EndDate").Value;
                        string reamrk = recordSet.Fields.Item("Rmrks").Value;

                        // A row that starts and ends on the same day becomes a single line; other
                        // rows are expanded day by day.
                        if (from == to)
                        {
                            udo.Holidays.U_Date = from;
                            udo.Holidays.U_Remarks = reamrk;
                            // Add must return 1; any other result aborts the copy with the failing
                            // date in the message.
                            if (udo.Holidays.Add() != 1)
                                throw new Exception(string.Format("{0} holiday could not be added.", from));
                        }
                        else
                        {
                            List<DateTime> dates = new List<DateTime>();
                            // The range includes both ends: StrDate 24 and EndDate 26 give the
                            // 24th, 25th and 26th. An end date before the start date gives no
                            // dates, so that row adds nothing.
                            for (DateTime d = from; d <= to; d = d.AddDays(1))
                            {
                                dates.Add(d);
                            }

                            foreach (DateTime date in dates)
                            {
                                udo.Holidays.U_Date = date;
                                udo.Holidays.U_Remarks = reamrk;
                                if (udo.Holidays.Add() != 1)
                                    throw new Exception(string.Format("{0} holiday could not be added.", date));
                            }
                        }

                        // Advances to the next HLD1 row only after every date of the current row
                        // has been added.
                        recordSet.MoveNext();
                    }
                }
            }
            catch (Exception x)
            {
                throw new Exception($"An unexpected error occurred while the list of holidays was copying: {x.Message}", x);
            }
        }

        /// <summary>
        /// Called on every item press. It maps each tab to its pane level, 1 to 3, and points the
        /// form settings at that tab's matrix. Other items are ignored, and errors are registered
        /// instead of being rethrown.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "WrkHrsTab")
                {
                    // Freezing around the settings and pane switch applies the matrix choice and
                    // the pane change in one repaint.
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "WrkHrsMtx";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "WrkHExTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "WrkHExMtx";
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "HolidsTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "HolidsMtx";
                    form.PaneLevel = 3;
                    form.Freeze(false);
                }
            }
            catch (Exception x)
            {
                ExceptionHandler.RegisterError(x.Message, true, x);
            }
        }
    }
}
