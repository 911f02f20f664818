/*
 * Recomputes linked delivery and receive dates and times after a changed field is validated. A
 * delivery value plus the lead time gives the receive value, and a receive value minus the lead
 * time gives the delivery value. Four branches cover the line columns of matrix "38" and the
 * header fields, and the edited item decides the direction. The shared
 * _GuardDeliveryAndReceiveDateTime flag is raised before any write and cleared in a finally block,
 * so a write that re-enters this handler skips every branch. Header edits can then be copied into
 * the lines through SetTimesFromHeaderIntoLine, and errors are logged through ExceptionHandler
 * rather than rethrown.
 */
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Interfaces.Forms;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Queries;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [EnableEvent("139")]
    [Log("extreeme", AttributeTargetMemberAttributes = MulticastAttributes.Instance | MulticastAttributes.Virtual)]
    internal partial class SalesOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after validation of an item on the handled form. It reads the header fields and the
        /// edited matrix row, then sends control to at most one of the four branches chosen by
        /// ItemUID and ColUID.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Nothing is recomputed when validation passes without a changed value, so tabbing
                // through a field leaves the linked values as they are.
                if (itemEvent.ItemChanged == true)
                {
                    Form form = itemEvent.CurrentForm;
                    // Every item is fetched up front, even those the chosen branch does not use,
                    // so that a single ReleaseComObject call at the end can release all of them.
                    Item itmMatrix = form.Items.Item("38");
                    Matrix mtx = itmMatrix.Specific as Matrix;


                    // The value of combo box "40" and the text of field "4" are passed to every
                    // lead-time query below, so both must be read before any branch runs.
                    ComboBox cbQuantity = form.Items.Item("40").Specific as ComboBox;
                    EditText etWhs1 = form.Items.Item("4").Specific as EditText;

                    Item itmHeaderReceiveDate = form.Items.Item("recDateE");
                    EditText etHeaderReceiveDate = itmHeaderReceiveDate.Specific as EditText;

                    Item itmHeaderReceiveTime = form.Items.Item("recTimeE");
                    EditText etHeaderReceiveTime = itmHeaderReceiveTime.Specific as EditText;

                    Item itmHeaderDelivery = form.Items.Item("12");
                    EditText etHeaderDelivery = itmHeaderDelivery.Specific as EditText;

                    Item itmHeaderDeliveryTime = form.Items.Item("delTimeE");
                    EditText etHeaderDeliveryTime = itmHeaderDeliveryTime.Specific as EditText;

                    // This is the matrix row of the edited cell, and both line branches read and
                    // write only this row.
                    int row = itemEvent.Row;

                    // Line branch, delivery to receive: an edit of the delivery date column "25"
                    // or of U_DelTime on a row moves that row's U_RecDate and U_RecTime forward by
                    // the lead time.
                    if (itemEvent.ItemUID == "38" && itemEvent.ColUID == "25" ||
                        itemEvent.ItemUID == "38" && itemEvent.ColUID == "U_DelTime")
                    {

                        // The guard is false only when no other branch of this handler is running.
                        // If a write below raises this handler again, the nested call finds the
                        // guard set and does nothing.
                        if (_GuardDeliveryAndReceiveDateTime == false)
                        {
                            try
                            {
                                // Freezing the form stops redraws while several cells change. The
                                // finally block always unfreezes it, including when ParseExact or
                                // the query throws.
                                form.Freeze(true);
                                // The guard must be raised before any cell is written, because the
                                // writes below can trigger further validation of the same columns.
                                SetGuardDeliveryAndReceiveDateTime(true);

                                dynamic deliveryDateCell = mtx.GetCellSpecific("25", row);
                                dynamic deliveryTimeCell = mtx.GetCellSpecific("U_DelTime", row);

                                // An empty delivery date leaves the receive cells untouched,
                                // because there is nothing to add a lead time to.
                                if (!string.IsNullOrEmpty(deliveryDateCell.Value.ToString()))
                                {
                                    // The time is padded to four digits by prefixing "0000" and
                                    // keeping the last four characters. "930" becomes "0930", and
                                    // an empty time becomes "0000", which is midnight. Date and
                                    // time joined as "yyyyMMddHHmm" must parse exactly, or the
                                    // catch below logs the FormatException.
                                    DateTime dt = DateTime.ParseExact(deliveryDateCell.Value + (String.Format("0000{0}", deliveryTimeCell.Value)).Substring(String.Format("0000{0}", deliveryTimeCell.Value).Length - 4), "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                                    // The row-based lead time query gets this row's column "24"
                                    // value and true. The header branches instead pass an empty
                                    // string and false here.
                                    TimeSpan leadTime = Query.SchedulingQueries.GetValueOfReceiveLeadTime("", cbQuantity.Value, etWhs1.Value, mtx.GetCellSpecific("24", row).Value, true, dt);
                                    // The lead time is added as a whole TimeSpan, so the date can
                                    // roll over. For example, 23:00 plus a 2-hour lead time gives
                                    // 01:00 on the next day, and the date cell advances by one
                                    // day.
                                    dt += leadTime;
                                    // The time is written back as "HHmm" and the date as
                                    // "yyyyMMdd", the same layout that the receive-to-delivery
                                    // branch parses.
                                    mtx.SetCellWithoutValidation(row, "U_RecTime", dt.ToString("HHmm"));
                                    mtx.SetCellWithoutValidation(row, "U_RecDate", dt.ToString("yyyyMMdd"));
                                }
                            }
                            catch (Exception e)
                            {
                                // An error in this branch is logged and not rethrown here, so the
                                // finally block still clears the guard and unfreezes the form.
                                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(e.Message, e);
                            }
                            finally
                            {
                                // The guard is cleared before unfreezing, so any later validation
                                // of these cells is handled normally.
                                SetGuardDeliveryAndReceiveDateTime(false);
                                form.Freeze(false);
                            }
                        }

                    }
                    else if (itemEvent.ItemUID == "38" && itemEvent.ColUID == "U_RecDate" ||
                             itemEvent.ItemUID == "38" && itemEvent.ColUID == "U_RecTime")
                    {

                        // Line branch, receive to delivery: an edit of U_RecDate or U_RecTime on a
                        // row moves that row's delivery date and U_DelTime back by the lead time,
                        // but only after the user confirms.
                        if (_GuardDeliveryAndReceiveDateTime == false)
                        {
                            try
                            {
                                // This branch raises the guard without freezing first. The form is
                                // frozen only after the user confirms, so the message box is shown
                                // on a live form.
                                SetGuardDeliveryAndReceiveDateTime(true);
                                dynamic recieveDateCell = mtx.GetCellSpecific("U_RecDate", row);
                                dynamic receiveTimeCell = mtx.GetCellSpecific("U_RecTime", row);

                                if (!string.IsNullOrEmpty(recieveDateCell.Value.ToString()))
                                {
                                    // SAP's MessageBox returns the 1-based index of the pressed
                                    // button. A result of 1 therefore means the first button,
                                    // "Yes", and any other answer leaves the delivery cells
                                    // unchanged.
                                    if (CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ChangingDeliveryDateTimeConfirmation"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
                                    {
                                        form.Freeze(true);
                                        DateTime dt = default(DateTime);
                                        // The same four-digit padding as in the delivery branch is
                                        // used here: "45" becomes "0045", and "12345" becomes
                                        // "2345".
                                        String strTime = String.Format("0000{0}", receiveTimeCell.Value);
                                        strTime = strTime.Substring(strTime.Length - 4);
                                        dt = DateTime.ParseExact(recieveDateCell.Value + strTime, "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                                        // The final argument false is passed where the
                                        // delivery-to-receive branch leaves it out, so the query
                                        // can tell the two directions apart.
                                        TimeSpan leadTime = Query.SchedulingQueries.GetValueOfReceiveLeadTime("", cbQuantity.Value, etWhs1.Value, mtx.GetCellSpecific("24", row).Value, true, dt, false);
                                        // The subtraction can move the date back a day. A receive
                                        // time of 01:00 minus a 2-hour lead time gives 23:00 on
                                        // the previous date.
                                        dt -= leadTime;
                                        (mtx.Columns.Item("25").Cells.Item(row).Specific as EditText).Value = dt.ToString("yyyyMMdd");
                                        // Column "25" is set through the cell's EditText, but the
                                        // time goes through SetCellWithoutValidation. Any
                                        // validation raised by the date write meets the raised
                                        // guard and is skipped.
                                        mtx.SetCellWithoutValidation(row, "U_DelTime", dt.ToString("HHmm"));
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(e.Message, e);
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

                        // Header branch, receive to delivery: an edit of the header receive date
                        // or time recomputes header field "12" and delDate field delTimeE by
                        // subtracting the lead time, and may then copy the header into the lines.
                        if (_GuardDeliveryAndReceiveDateTime == false)
                        {
                            try
                            {
                                form.Freeze(true);
                                SetGuardDeliveryAndReceiveDateTime(true);

                                // Header values are read after the guard is set, so they are the
                                // values as validated, in the same "yyyyMMdd" and "HHmm" layout as
                                // the line cells.
                                string strDate = etHeaderReceiveDate.Value;
                                string strTime = etHeaderReceiveTime.Value;

                                // An empty header receive date skips both the recomputation and
                                // the copy into the lines.
                                if (!string.IsNullOrEmpty(strDate))
                                {
                                    // The same confirmation as in the line branch: only the first
                                    // button lets the header delivery fields change.
                                    if (CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ChangingDeliveryDateTimeConfirmation"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
                                    {
                                        DateTime dt = default(DateTime);
                                        String strTimeLocal = String.Format("0000{0}", strTime);
                                        strTimeLocal = strTimeLocal.Substring(strTimeLocal.Length - 4);
                                        dt = DateTime.ParseExact(strDate + strTimeLocal, "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                                        // The header query passes an empty string and false
                                        // instead of a row value, so the lead time depends only on
                                        // the combo box, the field "4" value and the date.
                                        TimeSpan leadTime = Query.SchedulingQueries.GetValueOfReceiveLeadTime("", cbQuantity.Value, etWhs1.Value, "", false, dt, false);
                                        dt -= leadTime;
                                        // Writing header field "12" and delTimeE can raise
                                        // validation for them. The delivery-to-receive header
                                        // branch would then run, but the guard makes it skip.
                                        etHeaderDelivery.Value = dt.ToString("yyyyMMdd");
                                        etHeaderDeliveryTime.Value = dt.ToString("HHmm");

                                        // A date edit copies the header into the lines only if the
                                        // line dates changed. A time edit instead goes through the
                                        // stored answer in OMPF or a prompt.
                                        if (itemEvent.ItemUID == "recDateE")
                                        {
                                            // The last matrix row is left out. Rows are 1-based,
                                            // so a matrix with RowCount 4 covers rows 1 to 3.
                                            int nrOfRows = mtx.RowCount - 1;
                                            // ListOfDeliveryDates keys the form's stored list of
                                            // earlier column "25" values. When no list is stored
                                            // for this form, the lines are left as they are.
                                            List<string> previousList = FormDataHolder.GetResource(FormUID, ListOfDeliveryDates) as List<string>;
                                            if (previousList != null)
                                            {
                                                List<string> currentList = new List<string>();
                                                // The current column "25" values are collected in
                                                // row order, so that index i in the list matches row
                                                // i + 1.
                                                for (int i = 1; i <= nrOfRows; i++)
                                                {
                                                    dynamic cellDate = mtx.GetCellSpecific("25", i);
                                                    currentList.Add(cellDate.Value);
                                                }
                                                bool listChangedFlag = false;
                                                for (int i = 0; i < currentList.Count; i++)
                                                {
                                                    // A change is flagged as soon as any current row has
                                                    // no stored entry at its position or differs from
                                                    // that entry. For example, stored entries for two
                                                    // rows against three current rows flags a change at
                                                    // index 2.
                                                    if (i >= previousList.Count || currentList[i] != previousList[i])
                                                    {
                                                        listChangedFlag = true;
                                                        break;
                                                    }
                                                }
                                                if (listChangedFlag == true)
                                                {
                                                    for (int i = 1; i <= nrOfRows; i++)
                                                    {
                                                        // The third argument false is passed on every call
                                                        // to SetTimesFromHeaderIntoLine in this handler.
                                                        // Each row from 1 to nrOfRows is updated in turn.
                                                        SetTimesFromHeaderIntoLine(form, i, false);
                                                    }
                                                    listChangedFlag = false;
                                                }
                                            }
                                        }
                                        else if (itemEvent.ItemUID == "recTimeE")
                                        {
                                            // This flag decides whether the update prompt is
                                            // shown. It stays false unless a matching OMPF record
                                            // says otherwise.
                                            bool dontAskForUpdateOfRows = false;
                                            int currentUserId = CylaLia.Core.Connection.ConnectionHolder.Company.UserSignature;
                                            // The query reads four columns of table OMPF without
                                            // filters. Matching to this form, message and user is
                                            // done in the loop below.
                                            QueryManager queryManager = new QueryManager();
                                            queryManager.SimpleTableName = "OMPF";

                                            queryManager.SetSimpleResultFields("MessageUid", "FormUid", "UserSign", "SelctedBtn");

                                            // The recordset is disposed by the using block even
                                            // when a row update throws, and the exception then
                                            // goes to the catch below.
                                            using (CTRecordset recordset = queryManager.ExecuteSimpleParameters())
                                            {
                                                // The loop calls MoveNext itself, once per pass, so
                                                // RecordCount passes visit each record once.
                                                for (int i = 0; i < recordset.RecordCount; i++)
                                                {
                                                    int messageUid = recordset.Fields.Item(0).Value;
                                                    int formUid = recordset.Fields.Item(1).Value;
                                                    int userSign = recordset.Fields.Item(2).Value;
                                                    int selectedButton = recordset.Fields.Item(3).Value;

                                                    // Only records with form 139, message 10001431 and
                                                    // the signed-in user's signature count. Others are
                                                    // skipped.
                                                    if (formUid == 139 && messageUid == 10001431 && userSign == currentUserId)
                                                    {
                                                        dontAskForUpdateOfRows = true;
                                                        // The stored answer decides the case. Button 1
                                                        // updates every row at once with no prompt, button 0
                                                        // resets the flag so the prompt is shown, and any
                                                        // other value suppresses both the prompt and the
                                                        // update.
                                                        if (selectedButton == 1)
                                                        {
                                                            for (int j = 1; j <= mtx.RowCount - 1; j++)
                                                            {
                                                                SetTimesFromHeaderIntoLine(form, j, false);
                                                            }
                                                        }
                                                        else if (selectedButton == 0)
                                                        {
                                                            // A later matching record can still overwrite this,
                                                            // because the loop keeps going through all records.
                                                            dontAskForUpdateOfRows = false;
                                                        }
                                                    }
                                                    // This must run on every pass, matched or not, or
                                                    // the loop would read the same record RecordCount
                                                    // times.
                                                    recordset.MoveNext();
                                                }
                                            }

                                            // The question is asked only when no matching record
                                            // suppressed it. Only "Yes", button 1, copies the
                                            // header into rows 1 to RowCount - 1.
                                            if (!dontAskForUpdateOfRows)
                                            {
                                                if (CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_UpdatingDatesAndTimesFromHeaderToRowsConfirmation"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
                                                {
                                                    for (int i = 1; i <= mtx.RowCount - 1; i++)
                                                    {
                                                        SetTimesFromHeaderIntoLine(form, i, false);
                                                    }
                                                }
                                            }


                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(e.Message, e);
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
                        // Header branch, delivery to receive: an edit of header field "12" or
                        // delTimeE recomputes the header receive date and time by adding the lead
                        // time, with no confirmation, then may copy the header into the lines.
                        if (_GuardDeliveryAndReceiveDateTime == false)
                        {
                            try
                            {
                                form.Freeze(true);
                                SetGuardDeliveryAndReceiveDateTime(true);

                                string strDate = etHeaderDelivery.Value;
                                string strTime = etHeaderDeliveryTime.Value;

                                // An empty header delivery date skips the recomputation and leaves
                                // the header receive fields and the lines as they were.
                                if (!string.IsNullOrEmpty(strDate))
                                {
                                    DateTime dt = default(DateTime);
                                    String strTimeLocal = String.Format("0000{0}", strTime);
                                    strTimeLocal = strTimeLocal.Substring(strTimeLocal.Length - 4);
                                    dt = DateTime.ParseExact(strDate + strTimeLocal, "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                                    // The final argument is true here and false in the header
                                    // receive branch, which marks the forward direction.
                                    TimeSpan leadTime = Query.SchedulingQueries.GetValueOfReceiveLeadTime("", cbQuantity.Value, etWhs1.Value, "", false, dt, true);
                                    dt += leadTime;
                                    // Writing recDateE and recTimeE can raise validation of the
                                    // header receive branch, which the raised guard makes skip, so
                                    // the user is not asked to confirm a value computed here.
                                    etHeaderReceiveDate.Value = dt.ToString("yyyyMMdd");
                                    etHeaderReceiveTime.Value = dt.ToString("HHmm");


                                    // The same split as in the receive branch: a date edit
                                    // compares the stored ListOfDeliveryDates with the current
                                    // column "25", and a time edit checks OMPF and may prompt.
                                    if (itemEvent.ItemUID == "12")
                                    {
                                        int nrOfRows = mtx.RowCount - 1;
                                        List<string> previousList = FormDataHolder.GetResource(FormUID, ListOfDeliveryDates) as List<string>;
                                        if (previousList != null)
                                        {
                                            List<string> currentList = new List<string>();
                                            for (int i = 1; i <= nrOfRows; i++)
                                            {
                                                dynamic cellDate = mtx.GetCellSpecific("25", i);
                                                currentList.Add(cellDate.Value);
                                            }
                                            bool listChangedFlag = false;
                                            for (int i = 0; i < currentList.Count; i++)
                                            {
                                                if (i >= previousList.Count || currentList[i] != previousList[i])
                                                {
                                                    listChangedFlag = true;
                                                    break;
                                                }
                                            }
                                            if (listChangedFlag == true)
                                            {
                                                for (int i = 1; i <= nrOfRows; i++)
                                                {
                                                    SetTimesFromHeaderIntoLine(form, i, false);
                                                }
                                                listChangedFlag = false;
                                            }
                                        }
                                    }
                                    else if (itemEvent.ItemUID == "delTimeE")
                                    {
                                        bool dontAskForUpdateOfRows = false;
                                        int currentUserId = CylaLia.Core.Connection.ConnectionHolder.Company.UserSignature;
                                        QueryManager queryManager = new QueryManager();
                                        queryManager.SimpleTableName = "OMPF";

                                        queryManager.SetSimpleResultFields("MessageUid", "FormUid", "UserSign", "SelctedBtn");

                                        using (CTRecordset recordset = queryManager.ExecuteSimpleParameters())
                                        {
                                            for (int i = 0; i < recordset.RecordCount; i++)
                                            {
                                                int messageUid = recordset.Fields.Item(0).Value;
                                                int formUid = recordset.Fields.Item(1).Value;
                                                int userSign = recordset.Fields.Item(2).Value;
                                                int selectedButton = recordset.Fields.Item(3).Value;

                                                // The same matching rule as above applies: button 1
                                                // updates all rows silently, 0 forces the prompt,
                                                // and other values suppress both.
                                                if (formUid == 139 && messageUid == 10001431 && userSign == currentUserId)
                                                {
                                                    dontAskForUpdateOfRows = true;
                                                    if (selectedButton == 1)
                                                    {
                                                        for (int j = 1; j <= mtx.RowCount - 1; j++)
                                                        {
                                                            SetTimesFromHeaderIntoLine(form, j, false);
                                                        }
                                                    }
                                                    else if (selectedButton == 0)
                                                    {
                                                        dontAskForUpdateOfRows = false;
                                                    }
                                                }
                                                recordset.MoveNext();
                                            }
                                        }

                                        if (!dontAskForUpdateOfRows)
                                        {
                                            if (CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_UpdatingDatesAndTimesFromHeaderToRowsConfirmation"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
                                            {
                                                for (int i = 1; i <= mtx.RowCount - 1; i++)
                                                {
                                                    SetTimesFromHeaderIntoLine(form, i, false);
                                                }
                                            }
                                        }


                                    }

                                }
                            }
                            catch (Exception e)
                            {
                                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(e.Message, e);
                            }
                            finally
                            {
                                SetGuardDeliveryAndReceiveDateTime(false);
                                form.Freeze(false);
                            }
                        }
                    }

                    // The COM wrappers are released explicitly. The combo box and warehouse field
                    // taken above are in this list too.
                    Memory.ReleaseComObject(form, itmMatrix, mtx, cbQuantity, etWhs1, itmHeaderReceiveDate, etHeaderReceiveDate, itmHeaderReceiveTime, etHeaderReceiveTime, itmHeaderDelivery, etHeaderDelivery, itmHeaderDeliveryTime, etHeaderDeliveryTime);
                }
            }
            catch (Exception ex)
            {
                // This outer catch also covers failures outside the four branches, such as a
                // missing form item or a failed cast, which the inner catches never see.
                ExceptionHandler.RegisterErrorWithoutIncludeItIntoErrorsList(ex.Message, ex);
            }
        }
    }
}
