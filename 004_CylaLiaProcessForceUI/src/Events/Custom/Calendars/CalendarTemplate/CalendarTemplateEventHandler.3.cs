/*
 * Handles user-interface events for the calendar template form, whose form type is
 * "DORBEFEN_CalTemplate". Most handlers follow the same round trip: they build an empty
 * ICalendarTemplate document through UdoFactoryClass, read the form into it with LoadFromForm,
 * change it, and write it back with LoadToForm. The "YouCanBtn" combo button starts one of three
 * actions. "CH" opens the shared DataSelector form over the OHLD holiday codes, and
 * OnDataSelectionAfter later receives the chosen code and copies its HLD1 date ranges into the
 * Holidays lines. "RE" removes past working-hours exceptions, and "CW" replicates working-day
 * exceptions up to the "TillDate" value.
 */
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events;
    using PostSharp.Patterns.Diagnostics;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
    using CylaLia.ProcessForce.UI.Forms;
    using SAPbouiCOM;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;



    /// <summary>
    /// The EnableEvent attribute ties this handler to the form type, and HandleEvent repeats the
    /// same check for each incoming event.
    /// </summary>
    [EnableEvent("DORBEFEN_CalTemplate")]
    internal class CalendarTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Lists the controls whose change in OnValidateAfter triggers a full read and rewrite of
        /// the form. These are the code text box and the three line matrices.
        /// </summary>
        public CalendarTemplateEventHandler() : base()
        {
            validatingControls = new List<String>();
            validatingControls.Add("CodeTbx");
            validatingControls.Add("WrkHrsMtx"); 
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");
        }

        /// <summary>
        /// Tab clicks are passed to SwitchFolder, which ignores any other item.
        /// </summary>
        [return: LogIgnore]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchFolder(itemEvent);

            }

            catch (Exception e)
            {
                throw;
            }
        }


        [return: LogIgnore]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a real selection change on the combo button is acted on. The selected value
                // picks one of the branches below.
                if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
                {
                    Form form = itemEvent.CurrentForm;
                    var btn =(form.Items.Item("YouCanBtn").Specific as ButtonCombo);
                    try
                    {
                        
                        // Prepares the static DataSelectorForm settings before dispatching the
                        // form. OnDataSelectionAfter relies on this form UID and on the "HldCode"
                        // column name.
                        if (btn.Selected.Value.Trim() == "CH")
                        {
                            try
                            {
                                // The document created here is not used in this branch. The
                                // holidays are applied later in OnDataSelectionAfter, after the
                                // user chooses a code.
                                ICalendarTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate);
                                DataSelectorForm.FormUid = FormUID;
                                // The MSSQL2005 connection gets unquoted identifiers, and any
                                // other database type gets double-quoted ones. The blank first
                                // column is hidden by its zero grid width.
                                DataSelectorForm.DataTable = ConnectionHolder.DbType ==
                                                             CylaLia.Core.Connection.DatabaseType.MSSQL2005
                                    ? "SELECT '' AS Empty, HldCode FROM OHLD"
                                    : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                                DataSelectorForm.Title =
                                    Core.Translations.Translation.GetTranslatedMessage(
                                        "DORBEFEN_CalendarTemplate_SelectHolidays");
                                DataSelectorForm.GridCaptions = new string[]
                                {
                                    "",
                                    Core.Translations.Translation.GetTranslatedMessage(
                                        "DORBEFEN_CalendarTemplate_HolidayCode")
                                };
                                DataSelectorForm.GridWidths = new int[]
                                {
                                    0,
                                    375
                                };
                                // Opening the selector returns right away. The chosen row arrives
                                // through OnDataSelectionAfter.
                                Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm(null);


                            }
                            catch (Exception e)
                            {
                                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                                
                            }

                        }
                        if (btn.Selected.Value.Trim() == "RE")
                        {

                            ICalendarTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate);
                            udo.LoadFromForm(form, true);
                            for (int i = udo.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                            {
                                udo.WorkingHoursExceptions.SetCurrentLine(i);
                                DateTime d = udo.WorkingHoursExceptions.U_Date;
                                // Only the date part is compared. An exception dated on the
                                // company date itself is kept.
                                if (d.Date < Core.Connection.ConnectionHolder.GetCompanyDate(""))
                                {
                                    udo.WorkingHoursExceptions.DelRowAtPos(i);
                                }
                            }
                            udo.LoadToForm(form);
                        }
                        else if (btn.Selected.Value.Trim() == "CW")
                        {
                            DateTime toDate;
                            try
                            {
                                // Turns an eight-digit yyyyMMdd value into yyyy-MM-dd by inserting
                                // a dash at position 6 first, then at position 4. Inserting at 4
                                // first would shift the second position. An empty or malformed
                                // value makes Parse throw, and that is reported in the catch
                                // below.
                                toDate = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                                if (toDate == DateTime.MinValue || toDate == DateTime.MaxValue)
                                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CalendarTemplate_ReplicationInvalidDateError");
                                    return;
                                }
                            }
                            catch
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CalendarTemplate_ReplicationInvalidDateError");
                                return;
                            }


                            try
                            {
                                ICalendarTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate);
                                udo.LoadFromForm(form, true);
                                

                                // The replicator gets the loaded document and the end date. Its
                                // result is written back to the form only if Replicate completes
                                // without throwing.
                                var replicator = new WorkingDaysExceptionsReplicator(udo, toDate);
                                replicator.Replicate(udo);

                                udo.LoadToForm(form);

                            }
                            catch (Exception e)
                            {
                                ExceptionHandler.RegisterError(e.Message, true, e);
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CalendarTemplate_WorkingDaysExceptionsReplicationError", e.Message);
                            }
                            
                        }

                    }
                    catch (Exception e)
                    {
                        Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                       
                    }
                    finally
                    {
                        // The finally block resets the combo button's caption after every action,
                        // including failed ones, so the button does not keep showing the last
                        // chosen entry.
                        btn.Caption = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_YouCanAlsoButton");
                    }
                }
            }

            catch (Exception e)
            {
                throw;
            }
        }

        [return: LogIgnore]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    // The "Load" user data source acts as a countdown of matrix loads to suppress.
                    // For example, a value of "2" blocks this load and stores "1", then blocks the
                    // next load and stores "0", and loads after that pass through. A non-numeric
                    // value makes Convert throw, which is swallowed, so the load proceeds.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        // SetBubbleEvent(false) cancels this before-event for the current matrix
                        // load.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [return: LogIgnore]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)

        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Reacts only to changed values in the controls listed in the constructor.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    ICalendarTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as ICalendarTemplate;

                    try
                    {
                        // Freezing hides the redraw while the form is read into the document and
                        // written back, which recomputes its displayed contents. The finally block
                        // always unfreezes the form.
                        form.Freeze(true);
                        udo.LoadFromForm(form, true);
                        udo.LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }
            }

            catch (Exception e)
            {
                throw;
            }
        }

        [return: LogIgnore]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }

            catch (Exception e)
            {
                throw;
            }
        }

        [return: LogIgnore]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }

            catch (Exception e)
            {
                throw;
            }
        }

        [return: LogIgnore]
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Acts only while a selector session is recorded in DataSelectorHolder and the
                // target form is the calendar template. Other forms receiving data selections are
                // left alone.
                if (!String.IsNullOrEmpty(CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid) &&
                    ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_CalTemplate")
                {
                    Form form = ConnectionHolder.Application.Forms.Item(FormUid); 
                    
                    try
                    {
                        form.Freeze(true);

                        // Only the first selected row is used, and only when it carries values.
                        // Its "HldCode" matches the column named in the selector query.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        { 
                            ICalendarTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate);
                            udo.LoadFromForm(form, true);
                            CopyHolidays((String)data[data.Keys[0]]["HldCode"], udo);
                            udo.LoadToForm(form);
                        }
                        

                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                         // The selector's static state is disposed even when copying fails, so the
                         // next "CH" action starts clean.
                         form.Freeze(false);
                        DataSelectorForm.Dispose();
                        CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.Dispose();
                    }
                }
                         
            }

            catch (Exception e)
            {
                throw;
            }
        }



        [return: LogIgnore]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Events are processed only for forms of the calendar template type.
                return (itemEvent.FormTypeEx == "DORBEFEN_CalTemplate");
            }

            catch (Exception e)
            {
                throw;
            }
        }

        #region Holidays
            /// <summary>
            /// Adds one Holidays line per calendar day for every HLD1 range under the given holiday
            /// code. Empty codes, a null document or a code with no ranges leave the document
            /// unchanged. Any failure is rethrown wrapped in a general message, and the caller
            /// registers it.
            /// </summary>
            private void CopyHolidays(string holidayCode, ICalendarTemplate udo)
        {
            if (string.IsNullOrEmpty(holidayCode))
            {
                return;
            }
            if(udo == null)
            {
                return;
            }

            try
            {
                // Builds a simple query on HLD1, returning the start date, end date and remarks
                // where HldCode equals the passed code. The recordset is disposed by the using
                // block.
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "HLD1";
                qm.SetSimpleResultFields(new[] {"StrDate", "EndDate", "Rmrks"});
                qm.SetSimpleWhereFields(new[] { "HldCode" });
                using (CTRecordset rs = qm.ExecuteSimpleParameters("", holidayCode))
                {
                    int count = rs.RecordCount;
                    if (count == 0)
                    {
                        return;
                    }

                    // Positions the lines collection on its last existing line before any new
                    // lines are added.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (int i = 0; i < count; i++)
                    {
                        DateTime dBegin = rs.Fields.Item("StrDate").Value;
                        DateTime dEnd = rs.Fields.Item("EndDate").Value;
                        string remarks = rs.Fields.Item("Rmrks").Value;
                        // A one-day range adds a single line. Otherwise every day from start to
                        // end is added, both ends included. For example, a range whose end date is
                        // two days after its start adds three lines with the same remarks. A range
                        // whose end precedes its start adds nothing.
                        if (dBegin == dEnd)
                        {
                            udo.Holidays.U_Date = dBegin;
                            udo.Holidays.U_Remarks = remarks;
                            // Add must return 1. Any other result stops the copy with an
                            // exception, and lines already added stay in the document.
                            if (udo.Holidays.Add() != 1)
                            {
                                throw new Exception(String.Format("{0} holiday could not be added.", dBegin));
                            }
                        }
                        else
                        {
                            List<DateTime> lst = new List<DateTime>();
                            for (DateTime d = dBegin; d <= dEnd; d = d.AddDays(1))
                            {
                                lst.Add(d);
                            }

                            foreach (DateTime d in lst)
                            {
                                udo.Holidays.U_Date = d;
                                udo.Holidays.U_Remarks = remarks;
                                if (udo.Holidays.Add() != 1)
                                {
                                    throw new Exception(String.Format("{0} holiday could not be added.", d));
                                }
                            }
                        }

                        // Advances to the next range. Without this, the same record would be
                        // copied count times.
                        rs.MoveNext();
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("An unexpected error occurred while the list of holidays was copying: {0}", e.Message), e);
            }
        }
        #endregion
        /// <summary>
        /// Maps each tab to its pane level and matrix: "WrkHrsTab" to pane 1 with "WrkHrsMtx",
        /// "WrkHExTab" to pane 2 with "WrkHExMtx", and "HolidsTab" to pane 3 with "HolidsMtx".
        /// Pointing Settings.MatrixUID at the visible matrix makes the form settings apply to it.
        /// Other item UIDs change nothing, and errors are registered rather than rethrown.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "WrkHrsTab")
                {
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
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

    }
}
