/*
 * Builds filter Conditions for the complaint form's CFL lists, plus two small helpers that place
 * form items and find a matrix's selected row. Five builders create a DORBEFEN_Complaint document
 * through the UDO factory, load it from the form and filter on one of its fields: complaint type,
 * BP code or item code. The batch and serial number builders instead query the records that match
 * an item and document. They then chain one bracketed pair of conditions per match, joined by OR.
 * When nothing matches, they fall back to a fixed two-condition filter. The form-based builders
 * rethrow any failure wrapped in an exception that names the list being filtered.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Messages;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    [EnableEvent("DORBEFEN_Complaint")]
    partial class ComplaintEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Produces a single condition chosen by complaint type. "C" filters U_Customer = Y, "S"
        /// filters U_Supplier = Y, and any other value filters U_Internal = Y.
        /// </summary>
        private Conditions GetReasonCodeConditions(Form form)
        {
            try
            {
                // The complaint is dynamic, so U_ComplaintType is bound only at run time. A
                // binding failure throws here and is wrapped by the catch below.
                dynamic complaint = UdoFactoryClass.CreateDocument(
                    "", API.Core.ObjectTypes.DORBEFEN_Complaint);

                // The document must be loaded from the form before its fields are read. Otherwise
                // the filter would test the fields of a freshly created document instead of the
                // form's values.
                complaint.LoadFromForm(form);

                Conditions conditions = new Conditions();

                Condition condition = conditions.Add();
                // With one open and one close bracket, the single condition forms a balanced
                // expression.
                condition.BracketOpenNum = 1;

                if (complaint.U_ComplaintType == "C")
                {
                    condition.Alias = "U_Customer";
                }
                else if (complaint.U_ComplaintType == "S")
                {
                    condition.Alias = "U_Supplier";
                }
                else
                {
                    condition.Alias = "U_Internal";
                }

                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = "Y";
                condition.BracketCloseNum = 1;

                return conditions;
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, so the cause stays
                // visible to the caller.
                throw new Exception("Creation of CFL conditions for Complaint Reasons has failed.", e);
            }
        }
        /// <summary>
        /// Filters business partners by CardType. Customer complaints ("C") get "C"; every other
        /// type, internal included, gets "S".
        /// </summary>
        private Conditions GetBpCodeConditions(Form form)
        {
            try
            {
                dynamic complaint = UdoFactoryClass.CreateDocument(
                    "", API.Core.ObjectTypes.DORBEFEN_Complaint);

                complaint.LoadFromForm(form);

                Conditions conditions = new Conditions();

                Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "CardType";
                condition.Operation = BoConditionOperation.co_EQUAL;

                if (complaint.U_ComplaintType == "C")
                {
                    condition.CondVal = "C";
                }
                else
                {
                    condition.CondVal = "S";
                }

                condition.BracketCloseNum = 1;

                return conditions;
            }
            catch (Exception e)
            {
                throw new Exception("Creation of CFL conditions for Business Partners has failed.", e);
            }

        }

        /// <summary>
        /// Restricts contact persons to those whose CardCode equals the complaint's U_BpCode, as
        /// loaded from the form.
        /// </summary>
        private Conditions GetContactPersonConditions(Form form)
        {
            try
            {
                dynamic complaint = UdoFactoryClass.CreateDocument(
                    "", API.Core.ObjectTypes.DORBEFEN_Complaint);

                complaint.LoadFromForm(form);

                Conditions conditions = new Conditions();

                Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "CardCode";
                condition.Operation = BoConditionOperation.co_EQUAL;

                condition.CondVal = complaint.U_BpCode;

                condition.BracketCloseNum = 1;

                return conditions;
            }
            catch (Exception e)
            {
                throw new Exception("Creation of CFL conditions for Contact Persons has failed.", e);
            }

        }

        /// <summary>
        /// Restricts batches to the complaint's U_ItemCode. GetSerialNumberConditions below builds
        /// the same filter.
        /// </summary>
        private Conditions GetBatchConditions(Form form)
        {
            try
            {
                dynamic complaint = UdoFactoryClass.CreateDocument(
                    "", API.Core.ObjectTypes.DORBEFEN_Complaint);

                complaint.LoadFromForm(form);

                Conditions conditions = new Conditions();

                Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "ItemCode";
                condition.Operation = BoConditionOperation.co_EQUAL;

                condition.CondVal = complaint.U_ItemCode;

                condition.BracketCloseNum = 1;

                return conditions;
            }
            catch (Exception e)
            {
                throw new Exception("Creation of CFL conditions for Batches has failed.", e);
            }

        }

        /// <summary>
        /// Same ItemCode filter as GetBatchConditions, with a different message on failure.
        /// </summary>
        private Conditions GetSerialNumberConditions(Form form)
        {
            try
            {
                dynamic complaint = UdoFactoryClass.CreateDocument(
                    "", API.Core.ObjectTypes.DORBEFEN_Complaint);

                complaint.LoadFromForm(form);

                Conditions conditions = new Conditions();

                Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "ItemCode";
                condition.Operation = BoConditionOperation.co_EQUAL;

                condition.CondVal = complaint.U_ItemCode;

                condition.BracketCloseNum = 1;

                return conditions;
            }
            catch (Exception e)
            {
                throw new Exception("Creation of CFL conditions for Serial Numbers has failed.", e);
            }

        }

        /// <summary>
        /// Moves any item given by UID, not only a serial number field. left and top are applied as
        /// given, with no range check.
        /// </summary>
        private void SetItemCoordinates(Form form, string itemUid, int left, int top)
        {
            Item serialNo = form.Items.Item(itemUid);
            serialNo.Left = left;
            serialNo.Top = top;
        }

        /// <summary>
        /// Scans the matrix rows from 1 to RowCount and returns the first selected row's 1-based
        /// index. It returns -1 when no row is selected or the matrix is empty. If the item is not
        /// a Matrix, the cast yields null and reading RowCount throws.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            Matrix transactionsMtx = form.Items.Item(matrixUid).Specific as Matrix;
            int selectedRowId = -1;
            for (int i = 1; i <= transactionsMtx.RowCount; i++)
            {
                if (transactionsMtx.IsRowSelected(i))
                {
                    selectedRowId = i;
                    break;
                }
            }
            return selectedRowId;

        }

        /// <summary>
        /// Builds a filter allowing only the serial numbers that match the item and document. For
        /// item A with serials 5 and 7, the brackets give (((SysSerial=5) AND (ItemCode=A)) OR
        /// ((SysSerial=7) AND (ItemCode=A))), with seven opens and seven closes.
        /// </summary>
        private Conditions GetSerialNoCflConditions(Form form, string itemCode, int docId, string transType)
        {
            // The transaction type is converted to a SAP document type first. A result of -1 sends
            // the lookup to the manufacturing order query.
            List<string> serialNos = GetMatchingSerialNo(itemCode, docId, ComplaintTools.GetSapDocumentType(transType));

            Conditions conditions = new Conditions();
            // With no matches, the filter becomes ((ItemCode=itemCode) AND (SuppSerial=CondVal
            // "")). Its brackets balance at three opens and three closes.
            if (serialNos.Count == 0)
            {
                Condition condition = conditions.Add();
                condition.BracketOpenNum = 2;
                condition.Alias = "ItemCode";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = itemCode;
                condition.BracketCloseNum = 1;
                condition.Relationship = BoConditionRelationship.cr_AND;

                Condition condition2 = conditions.Add();
                condition2.BracketOpenNum = 1;
                condition2.Alias = "SuppSerial";
                condition2.Operation = BoConditionOperation.co_EQUAL;
                condition2.CondVal = "";

                condition2.BracketCloseNum = 2;
                return conditions;
            }
            int i = 0;
            bool first = true;

            // The index of the last element is used to tell the final pair apart. Only that pair
            // closes the outer bracket and leaves its relationship unset.
            int loopIter = serialNos.Count - 1;
            foreach (var serialNo in serialNos)
            {

                Condition condition = conditions.Add();

                if (first)
                {
                    // The first pair opens one extra bracket, which is closed by the last pair's
                    // BracketCloseNum of 3. With a single serial this gives 3+1 opens against 1+3
                    // closes.
                    condition.BracketOpenNum = 3;
                    first = false;
                }
                else
                {
                    condition.BracketOpenNum = 2;
                }
                condition.Alias = "SysSerial";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = serialNo;
                condition.BracketCloseNum = 1;
                condition.Relationship = BoConditionRelationship.cr_AND;

                Condition condition2 = conditions.Add();
                condition2.BracketOpenNum = 1;
                condition2.Alias = "ItemCode";
                condition2.Operation = BoConditionOperation.co_EQUAL;
                condition2.CondVal = itemCode;

                // Every pair except the last ends with OR and closes two brackets, its own and the
                // one opened by its first condition.
                if (i == loopIter)
                {
                    condition2.BracketCloseNum = 3;
                }
                else
                {
                    condition2.Relationship = BoConditionRelationship.cr_OR;
                    condition2.BracketCloseNum = 2;
                }
                i++;

            }
            var s = conditions.GetAsXML();
            return conditions;
        }

        /// <summary>
        /// Returns the SysNumber values of the matching rows, in recordset order. docType -1 uses
        /// the manufacturing order query, which takes no document type; any other value is passed
        /// to the general query.
        /// </summary>
        private List<string> GetMatchingSerialNo(string itemCode, int docId, int docType)
        {
            // The list starts with capacity 1 but grows as needed. An empty result returns it with
            // no entries.
            List<string> serialNos = new List<string>(1);
            if (docType == -1)
            {
                using (var timeRecords = new API.Queries.QualityControl.QualityControlBaseQueries().GetComplaintMatchingSerialNoForManufacturingOrder("", itemCode, docId))
                {
                    int recordCount = timeRecords.RecordCount;

                    if (recordCount == 0)
                    {
                        return serialNos;
                    }

                    // The loop reads exactly RecordCount rows. It calls MoveNext after each read,
                    // so every row is visited once from the first.
                    for (int i = 0; i < recordCount; i++)
                    {
                        serialNos.Add(timeRecords.Fields.Item("SysNumber").Value.ToString());
                        timeRecords.MoveNext();
                    }
                    return serialNos;
                }
            }
            else
            {
                // Identical to the branch above except for the query and the docType argument.
                // Both recordsets are disposed by the using block on every return path.
                using (var timeRecords = new API.Queries.QualityControl.QualityControlBaseQueries().GetComplaintMatchingSerialNo("", itemCode, docId, docType))
                {
                    int recordCount = timeRecords.RecordCount;

                    if (recordCount == 0)
                    {
                        return serialNos;
                    }

                    for (int i = 0; i < recordCount; i++)
                    {
                        serialNos.Add(timeRecords.Fields.Item("SysNumber").Value.ToString());
                        timeRecords.MoveNext();
                    }
                    return serialNos;
                }
            }
        }

        /// <summary>
        /// Mirrors GetSerialNoCflConditions for batches, with DistNumber in place of SysSerial. For
        /// item A with batches B1 and B2 it gives (((DistNumber=B1) AND (ItemCode=A)) OR
        /// ((DistNumber=B2) AND (ItemCode=A))).
        /// </summary>
        private Conditions GetBatchCflConditions(Form form, string itemCode, int docId, string transType)
        {
            // GetMatchingBatches is not defined in this part of the class. It is called with the
            // same converted document type as the serial number lookup.
            List<string> batches = GetMatchingBatches(itemCode, docId, ComplaintTools.GetSapDocumentType(transType));

            Conditions conditions = new Conditions();
            // With no matching batches, the filter becomes ((ItemCode=itemCode) AND
            // (DistNumber=CondVal "")), balanced at three opens and three closes.
            if (batches.Count == 0)
            {
                Condition condition = conditions.Add();
                condition.BracketOpenNum = 2;
                condition.Alias = "ItemCode";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = itemCode;
                condition.BracketCloseNum = 1;
                condition.Relationship = BoConditionRelationship.cr_AND;

                Condition condition2 = conditions.Add();
                condition2.BracketOpenNum = 1;
                condition2.Alias = "DistNumber";
                condition2.Operation = BoConditionOperation.co_EQUAL;
                condition2.CondVal = "";

                condition2.BracketCloseNum = 2;
                return conditions;
            }
            int i = 0;
            bool first = true;

            int loopIter = batches.Count - 1;
            foreach (var batch in batches)
            {

                Condition condition = conditions.Add();

                if (first)
                {
                    // The extra opening bracket is closed by the final pair's BracketCloseNum of
                    // 3. This keeps the counts equal for any number of batches.
                    condition.BracketOpenNum = 3;
                    first = false;
                }
                else
                {
                    condition.BracketOpenNum = 2;
                }
                condition.Alias = "DistNumber";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = batch;
                condition.BracketCloseNum = 1;
                condition.Relationship = BoConditionRelationship.cr_AND;

                Condition condition2 = conditions.Add();
                condition2.BracketOpenNum = 1;
                condition2.Alias = "ItemCode";
                condition2.Operation = BoConditionOperation.co_EQUAL;
                condition2.CondVal = itemCode;

                // Only the last pair leaves its Relationship unset. Every other pair is joined to
                // the next by OR.
                if (i == loopIter)
                {
                    condition2.BracketCloseNum = 3;
                }
                else
                {
                    condition2.Relationship = BoConditionRelationship.cr_OR;
                    condition2.BracketCloseNum = 2;
                }
                i++;

            }

            return conditions;
        }
    }
}
