/*
 * Keeps the delivery and receive dates and times on form 139 in step after the user validates a
 * changed field. When a line's date in column 25 or its U_DelTime changes, that line's receive
 * date and time are set to that value plus a span from
 * Query.SchedulingQueries.GetValueOfReceiveLeadTime. When a line's receive value changes and the
 * user answers Yes, the line's date and time are moved back by the span. The header receive fields
 * (recDateE, recTimeE) and delivery fields (12, delTimeE) are paired the same way, and a header
 * change can then copy the header values into the lines through SetTimesFromHeaderIntoLine. A
 * guard flag shared with the rest of the partial class is raised for each recalculation and
 * lowered in finally, and the form is frozen while fields are written.
 */
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    //139
    [EnableEvent("139")]
    internal partial class SalesOrderEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Acts only when ItemChanged is set. The changed item and column select one of four
        /// branches: line date or time, line receive date or time, header receive date or time, or
        /// header delivery date or time. Any other item only gets the COM objects released. Each
        /// branch skips its work while _GuardDeliveryAndReceiveDateTime is raised.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // A validate event without an edit does no lookups or writes.
                if (itemEvent.ItemChanged)
                {
                    Form form = itemEvent.CurrentForm;

                    // Fetches every control any branch needs before branching. Matrix 38, combo 40
                    // and text 4 feed the lead-time lookup, and the four header text boxes are
                    // read or written by the header branches.
                    Item itemMx = form.Items.Item("38");
                    Matrix mx = itemMx.Specific;
                    Item deliveryLeadTimeUnitCBItem = form.Items.Item("40");
                    ComboBox deliveryLeadTimeUnitCB = deliveryLeadTimeUnitCBItem.Specific;
                    Item deliveryLeadTimeValueTxtItem = form.Items.Item("4");
                    EditText deliveryLeadTimeValueTxt = deliveryLeadTimeValueTxtItem.Specific;

                    Item receiveDatetxtItem = form.Items.Item("recDateE");
                    EditText receiveDatetxt = receiveDatetxtItem.Specific;

                    Item receiveTimetxtItem = form.Items.Item("recTimeE");
                    EditText receiveTimetxt = receiveTimetxtItem.Specific;

                    Item deliveryDatetxtItemHeader = form.Items.Item("12");
                    EditText deliveryDatetxtHeader = deliveryDatetxtItemHeader.Specific;

                    Item deliveryTimetxtItem = form.Items.Item("delTimeE");
                    EditText deliveryTimetxt = deliveryTimetxtItem.Specific;

                    // The matrix row of the changed cell, used only by the two line branches.
                    int row = itemEvent.Row;
                    // Line date (column 25) or time (U_DelTime) changed: the same row's receive
                    // date and time are computed forwards from them.
                    if (itemEvent.ItemUID == "38" && itemEvent.ColUID == "25" || itemEvent.ItemUID == "38" && itemEvent.ColUID == "U_DelTime")
                    {
                        // While the guard is raised another recalculation is already running. If
                        // its own writes raise a validate event, the guard keeps that event from
                        // starting a second recalculation.
                        if (!_GuardDeliveryAndReceiveDateTime)
                        {
                            try
                            {
                                form.Freeze(true);
                                // Raised before any cell is written. The finally block lowers it
                                // even if parsing or the lookup throws.
                                SetGuardDeliveryAndReceiveDateTime(true);
                                dynamic txtDatevalue = mx.GetCellSpecific("25", row).Value;
                                dynamic txtTimevalue = mx.GetCellSpecific("U_DelTime", row).Value;
                                // With an empty date the row is left untouched, because a time
                                // alone cannot form the timestamp.
                                if (string.Format("{0}", txtDatevalue) != "")
                                {
                                    DateTime dt_CheckDateTime = new DateTime();
                                    // Left-pads the time to four digits. A stored 930 becomes
                                    // 0000930 and then 0930, and an empty time becomes 0000, which
                                    // is midnight. A time longer than four digits keeps only its
                                    // last four.
                                    string value = String.Format("0000{0}", txtTimevalue);
                                    value = value.Substring(value.Length - 4);
                                    // ParseExact with the invariant culture needs an eight-digit
                                    // yyyyMMdd date. Any other shape, or a time such as 2460,
                                    // throws FormatException. The catch below absorbs it, so no
                                    // cell is changed.
                                    dt_CheckDateTime = DateTime.ParseExact(String.Format("{0}{1}", txtDatevalue, value), "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                                    // The span is looked up from the header lead-time unit (combo
                                    // 40) and value (text 4), this row's column 24 value, true,
                                    // and the parsed start. The header branches pass an empty
                                    // string and false in place of the column value and true.
                                    TimeSpan ts = Query.SchedulingQueries.GetValueOfReceiveLeadTime("", deliveryLeadTimeUnitCB.Value, deliveryLeadTimeValueTxt.Value, mx.GetCellSpecific("24", row).Value, true, dt_CheckDateTime);
                                    // Adding the span can cross midnight: a time of 2200 plus a
                                    // five-hour span gives 0300 on the next day. Both cells below
                                    // are written from this one DateTime, so the date moves with
                                    // it.
                                    dt_CheckDateTime = dt_CheckDateTime + ts;

                                    // Writes the receive time as HHmm and the receive date as
                                    // yyyyMMdd, the same shapes the line receive branch parses
                                    // back.
                                    mx.SetCellWithoutValidation(row, "U_RecTime", dt_CheckDateTime.ToString("HHmm"));
                                    mx.SetCellWithoutValidation(row, "U_RecDate", dt_CheckDateTime.ToString("yyyyMMdd"));
                                }
                            }
                            catch (Exception ex)
                            {
                                string Err = ex.Message;
                            }
                            finally
                            {
                                // The guard is lowered before the form is unfrozen, whatever
                                // happened in the try.
                                SetGuardDeliveryAndReceiveDateTime(false);
                                form.Freeze(false);
                            }
                        }
                    }
                    else if (itemEvent.ItemUID == "38" && itemEvent.ColUID == "U_RecDate" || itemEvent.ItemUID == "38" && itemEvent.ColUID == "U_RecTime")
                    {
                        if (!_GuardDeliveryAndReceiveDateTime)
                        {
                            try
                            {
                                SetGuardDeliveryAndReceiveDateTime(true);
                                dynamic txtDatevalue = mx.GetCellSpecific("U_RecDate", row).Value;
                                dynamic txtTimevalue = mx.GetCellSpecific("U_RecTime", row).Value;
                                // MessageBox returns the 1-based number of the pressed button, so
                                // 1 is the first button, Yes. An empty receive date, or No, leaves
                                // the row as it is.
                                if (string.Format("{0}", txtDatevalue) != "" && ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ChangingDeliveryDateTimeConfirmation"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
                                {
                                    // The freeze starts only after the question is answered, so
                                    // the form is not frozen while the message box is open. The
                                    // finally block unfreezes it either way.
                                    form.Freeze(true);
                                    DateTime dt_CheckDateTime = new DateTime();
                                    string value2 = String.Format("0000{0}", txtTimevalue);
                                    value2 = value2.Substring(value2.Length - 4);
                                    dt_CheckDateTime = DateTime.ParseExact(String.Format("{0}{1}", txtDatevalue, value2), "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                                    // Same lookup as the forward line branch, with false as the
                                    // final argument, and the span is subtracted. A receive time
                                    // of 0300 and a five-hour span give 2200 on the previous day.
                                    TimeSpan ts = Query.SchedulingQueries.GetValueOfReceiveLeadTime("", deliveryLeadTimeUnitCB.Value, deliveryLeadTimeValueTxt.Value, mx.GetCellSpecific("24", row).Value, true, dt_CheckDateTime, false);
                                    dt_CheckDateTime = dt_CheckDateTime - ts;

                                    (mx.Columns.Item("25").Cells.Item(row).Specific as EditText).Value = dt_CheckDateTime.ToString("yyyyMMdd");
                                    // The date cell above is set through its EditText Value, and
                                    // the time cell through SetCellWithoutValidation. If the date
                                    // write raises a validate event for column 25, the raised
                                    // guard makes the first branch skip it.
                                    mx.SetCellWithoutValidation(row, "U_DelTime", dt_CheckDateTime.ToString("HHmm"));
                                }
                            }
                            catch (Exception ex)
                            {
                                string Err = ex.Message;
                            }
                            finally
                            {
                                SetGuardDeliveryAndReceiveDateTime(false);
                                form.Freeze(false);
                            }
                        }
                    }
                    else if (itemEvent.ItemUID == "recTimeE" || itemEvent.ItemUID == "recDateE")
                    {
                        // Header receive date or time changed: after confirmation, the header
                        // delivery fields become receive minus the span, and the lines may then
                        // take the header values.
                        if (!_GuardDeliveryAndReceiveDateTime)
                        {
                            try
                            {
                                form.Freeze(true);
                                SetGuardDeliveryAndReceiveDateTime(true);
                                string valueFromDate = receiveDatetxt.Value;
                                string valueFromTime = receiveTimetxt.Value;
                                // Only the header date has to be present; an empty time pads to
                                // 0000 as in the line branches. Answering No leaves every field
                                // unchanged.
                                if (!String.IsNullOrEmpty(valueFromDate) && ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ChangingDeliveryDateTimeConfirmation"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
                                {
                                    DateTime dt_CheckDateTime = new DateTime();

                                    string value = String.Format("0000{0}", valueFromTime);
                                    value = value.Substring(value.Length - 4);
                                    dt_CheckDateTime = DateTime.ParseExact(String.Format("{0}{1}", valueFromDate, value), "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                                    // Header form of the lookup: an empty line value, false in
                                    // that position, and false as the last argument. The span is
                                    // then subtracted.
                                    TimeSpan ts = Query.SchedulingQueries.GetValueOfReceiveLeadTime("", deliveryLeadTimeUnitCB.Value, deliveryLeadTimeValueTxt.Value, "", false, dt_CheckDateTime, false);
                                    dt_CheckDateTime = dt_CheckDateTime - ts;

                                    // Writes header fields 12 and delTimeE. If these writes raise
                                    // validate events, the raised guard keeps the header delivery
                                    // branch from recomputing the receive fields.
                                    deliveryDatetxtHeader.Value = dt_CheckDateTime.ToString("yyyyMMdd");
                                    deliveryTimetxt.Value = dt_CheckDateTime.ToString("HHmm");
                                    // A changed header receive date copies the header into the
                                    // lines only when the line dates differ from the list stored
                                    // for this form under ListOfDeliveryDates. If no list is
                                    // stored, the lines are left alone.
                                    if (itemEvent.ItemUID == "recDateE")
                                    {
                                        // Rows 1 to RowCount - 1 are visited, so the matrix's last
                                        // row is left out. With one row or none, the loops do not
                                        // run.
                                        int rowCount = mx.RowCount - 1;
                                        // The lookup is by form UID and key. A stored value that
                                        // is not a List<string> also comes back as null through
                                        // the as cast.
                                        List<string> mem_list_of_dates = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, ListOfDeliveryDates) as List<string>;
                                        if (mem_list_of_dates != null)
                                        {
                                            List<string> list_of_dates = new List<string>();
                                            for (int i = 1; i <= rowCount; i++)
                                            {
                                                // Column 25 of each row in row order, so index 0
                                                // lines up with row 1 when compared with the stored
                                                // list.
                                                dynamic txtDateValue = mx.GetCellSpecific("25", i).Value;
                                                list_of_dates.Add(txtDateValue);
                                            }
                                            bool difference = list_of_dates.Count != mem_list_of_dates.Count;
                                            for (int i = 0; !difference && i < list_of_dates.Count; i++)
                                            {
                                                // A stored list of another length than the current
                                                // lines already counts as a difference, so the
                                                // index stays within both lists.
                                                if (list_of_dates[i] != mem_list_of_dates[i])
                                                {
                                                    difference = true;
                                                    break;
                                                }
                                            }
                                            // On any mismatch, including a different count, every
                                            // visited row takes the header values.
                                            if (difference)
                                            {
                                                for (int i = 1; i <= rowCount; i++)
                                                {
                                                    SetTimesFromHeaderIntoLine(form, i, false);
                                                }
                                                difference = false;
                                            }
                                        }
                                    }
                                    else if (itemEvent.ItemUID == "recTimeE")
                                    {
                                        // A changed header receive time first checks OMPF rows. A
                                        // row for the current user with FormUid 139, the same
                                        // number this class is registered for, and MessageUid
                                        // 10001431 sets accepted, which decides whether the user
                                        // is asked below.
                                        bool accepted = false;
                                        // The current company connection's UserSignature is
                                        // compared with each row's UserSign, so rows of other
                                        // users are ignored.
                                        int userSign = ConnectionHolder.Company.UserSignature;
                                        QueryManager qm = new QueryManager();
                                        qm.SimpleTableName = "OMPF";
                                        qm.SetSimpleResultFields("MessageUid", "FormUid", "UserSign", "SelctedBtn");
                                        // The using block disposes the recordset. RecordCount rows
                                        // are walked, with MoveNext at the end of each pass.
                                        using (CTRecordset rs = qm.ExecuteSimpleParameters(""))
                                        {
                                            for (int i = 0; i < rs.RecordCount; i++)
                                            {
                                                // Fields are read by position, in the order given to
                                                // SetSimpleResultFields: 0 MessageUid, 1 FormUid, 2
                                                // UserSign, 3 SelctedBtn.
                                                int MessageUid = rs.Fields.Item(0).Value;
                                                int FormUid = rs.Fields.Item(1).Value;
                                                int UserSign = rs.Fields.Item(2).Value;
                                                int SelctedBtn = rs.Fields.Item(3).Value;

                                                // Every matching row sets accepted. SelctedBtn 1
                                                // copies the header into the lines at once, 0 clears
                                                // accepted again, and any other value keeps it set
                                                // without copying. With several matches, the last
                                                // one decides whether the question below is still
                                                // asked, so a 1 followed by a 0 copies the lines and
                                                // then asks as well.
                                                if (FormUid == 139 && MessageUid == 10001431 && UserSign == userSign)
                                                {
                                                    accepted = true;
                                                    if (SelctedBtn == 1)
                                                    {
                                                        int rowCount = mx.RowCount - 1;
                                                        for (int i2 = 1; i2 <= rowCount; i2++)
                                                        {
                                                            SetTimesFromHeaderIntoLine(form, i2, false);
                                                        }
                                                    }
                                                    else if (SelctedBtn == 0)
                                                    {
                                                        accepted = false;
                                                    }
                                                }
                                                rs.MoveNext();
                                            }
                                        }
                                        // With no deciding row, the user is asked. Yes (button 1)
                                        // copies the header into rows 1 to RowCount - 1.
                                        if (!accepted && ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdatingDatesAndTimesFromHeaderToRowsConfirmation"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
                                        {
                                            int rowCount = mx.RowCount - 1;
                                            for (int i = 1; i <= rowCount; i++)
                                            {
                                                SetTimesFromHeaderIntoLine(form, i, false);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                string Err = ex.Message;
                            }
                            finally
                            {
                                SetGuardDeliveryAndReceiveDateTime(false);
                                form.Freeze(false);
                            }
                        }
                    }
                    else if (itemEvent.ItemUID == "delTimeE" || itemEvent.ItemUID == "12")
                    {
                        // Header delivery date (12) or time (delTimeE) changed: the header receive
                        // fields become delivery plus the span, with no confirmation question. The
                        // lines then follow under the same rules as in the receive branch.
                        if (!_GuardDeliveryAndReceiveDateTime)
                        {
                            try
                            {
                                form.Freeze(true);
                                SetGuardDeliveryAndReceiveDateTime(true);
                                string valueFromDate = deliveryDatetxtHeader.Value;
                                string valueFromTime = deliveryTimetxt.Value;
                                // An empty header delivery date skips everything, including the
                                // line update below.
                                if (!String.IsNullOrEmpty(valueFromDate))
                                {
                                    DateTime dt_CheckDateTime = new DateTime();

                                    string value = String.Format("0000{0}", valueFromTime);

                                    value = value.Substring(value.Length - 4);
                                    dt_CheckDateTime = DateTime.ParseExact(String.Format("{0}{1}", valueFromDate, value), "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                                    // The last argument is true here, and the span is added.
                                    // Delivery 2200 plus a five-hour span gives receive 0300 on
                                    // the following day.
                                    TimeSpan ts = Query.SchedulingQueries.GetValueOfReceiveLeadTime("", deliveryLeadTimeUnitCB.Value, deliveryLeadTimeValueTxt.Value, "", false, dt_CheckDateTime, true);
                                    dt_CheckDateTime = dt_CheckDateTime + ts;

                                    // If these writes raise validate events for recDateE or
                                    // recTimeE, the raised guard keeps the header receive branch
                                    // from asking its question or writing back.
                                    receiveDatetxt.Value = dt_CheckDateTime.ToString("yyyyMMdd");
                                    receiveTimetxt.Value = dt_CheckDateTime.ToString("HHmm");
                                    // The same stored-list comparison as the receive-date branch,
                                    // here run for a changed header delivery date.
                                    if (itemEvent.ItemUID == "12")
                                    {
                                        int rowCount = mx.RowCount - 1;
                                        List<string> mem_list_of_dates = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(FormUID, ListOfDeliveryDates) as List<string>;
                                        if (mem_list_of_dates != null)
                                        {
                                            List<string> list_of_dates = new List<string>();
                                            for (int i = 1; i <= rowCount; i++)
                                            {
                                                dynamic txtDateValue = mx.GetCellSpecific("25", i).Value;
                                                list_of_dates.Add(txtDateValue);
                                            }
                                            bool difference = list_of_dates.Count != mem_list_of_dates.Count;
                                            for (int i = 0; !difference && i < list_of_dates.Count; i++)
                                            {
                                                // As above, a stored list of another length than
                                                // the current lines counts as a difference.
                                                if (list_of_dates[i] != mem_list_of_dates[i])
                                                {
                                                    difference = true;
                                                    break;
                                                }
                                            }
                                            if (difference)
                                            {
                                                for (int i = 1; i <= rowCount; i++)
                                                {
                                                    SetTimesFromHeaderIntoLine(form, i, false);
                                                }
                                                difference = false;
                                            }
                                        }
                                    }
                                    else if (itemEvent.ItemUID == "delTimeE")
                                    {
                                        // The same OMPF check as for the receive time. The last
                                        // matching row for this user decides, and if none decides,
                                        // the user is asked before rows 1 to RowCount - 1 are
                                        // updated.
                                        bool accepted = false;
                                        int userSign = ConnectionHolder.Company.UserSignature;

                                        QueryManager qm = new QueryManager();
                                        qm.SimpleTableName = "OMPF";
                                        qm.SetSimpleResultFields("MessageUid", "FormUid", "UserSign", "SelctedBtn");
                                        using (CTRecordset rs = qm.ExecuteSimpleParameters(""))
                                        {
                                            for (int i = 0; i < rs.RecordCount; i++)
                                            {
                                                int MessageUid = rs.Fields.Item(0).Value;
                                                int FormUid = rs.Fields.Item(1).Value;
                                                int UserSign = rs.Fields.Item(2).Value;
                                                int SelctedBtn = rs.Fields.Item(3).Value;

                                                if (FormUid == 139 && MessageUid == 10001431 && UserSign == userSign)
                                                {
                                                    accepted = true;
                                                    if (SelctedBtn == 1)
                                                    {
                                                        int rowCount = mx.RowCount - 1;
                                                        for (int i2 = 1; i2 <= rowCount; i2++)
                                                        {
                                                            SetTimesFromHeaderIntoLine(form, i2, false);
                                                        }
                                                    }
                                                    else if (SelctedBtn == 0)
                                                    {
                                                        accepted = false;
                                                    }
                                                }
                                                rs.MoveNext();
                                            }
                                        }
                                        if (!accepted && ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdatingDatesAndTimesFromHeaderToRowsConfirmation"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
                                        {
                                            int rowCount = mx.RowCount - 1;
                                            for (int i = 1; i <= rowCount; i++)
                                            {
                                                SetTimesFromHeaderIntoLine(form, i, false);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                string Err = ex.Message;
                            }
                            finally
                            {
                                SetGuardDeliveryAndReceiveDateTime(false);
                                form.Freeze(false);
                            }
                        }
                    }
                    // Releases the COM wrappers taken at the top on every changed-item path. The
                    // lead-time combo and text box are in this list too.
                    Memory.ReleaseComObject(form, itemMx, mx, deliveryLeadTimeUnitCBItem, deliveryLeadTimeUnitCB, deliveryLeadTimeValueTxtItem, deliveryLeadTimeValueTxt, receiveDatetxtItem, receiveDatetxt, receiveTimetxtItem, receiveTimetxt, deliveryDatetxtItemHeader, deliveryDatetxtHeader, deliveryTimetxtItem, deliveryTimetxt);
                }
            }
            catch (Exception ex)
            {
                // Errors thrown outside the branch-level catch blocks, for instance while fetching
                // or releasing the controls, are passed to ExceptionHandler with their message.
                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
            }
        }
    }
}
