/*
 * Builds the rows of a planning status table: it collects the manufacturing order operations for a
 * date, marks the ones already assigned to simple production planning documents, and keeps only
 * the operations that belong to a resource. The static fields hold state shared between the
 * planning form and a selector modal, such as the selected order DocEntry and operation code and
 * the form UIDs. TransferManufacturingOrderOperation appends the selected operation to the
 * planning document shown on the form and writes it back. It then calls FillDataTable to refill
 * "statusDt" and reload the "sppStsMtx" matrix. Each private helper runs one query, returns an
 * empty collection when no rows come back and null when the query fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Queries.TechnologyQueries;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.SimpleProductionPlanning;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal class SimpleProductionPlanningDataTransferer
    {
        public static SAPbouiCOM.DataTable CurrentDataTable;

        /// <summary>
        /// DocEntry of the order picked in the selector; zero means nothing is selected, and
        /// TransferManufacturingOrderOperation then does nothing.
        /// </summary>
        public static int SelectedManufacturingOrderDocEntry;

        public static string SelectedOperationCode;

        /// <summary>
        /// UID used to look up the planning form in the application's open forms; an empty value
        /// makes the transfer return false.
        /// </summary>
        public static string SimpleProductionPlanningFormUid;

        public static string SelectorModalFormUid;

        public static bool IsSelectorFormDisplayed;

        /// <summary>
        /// Returns one entry per operation row of each order dated on the given day whose status is
        /// SC, RL or ST, with the assignment status starting as "N"; FillDataTable later sets it to
        /// "Y" for assigned operations.
        /// </summary>
        public static List<ManufacturingOrderOperation> GetOperations(DateTime date)
        {
            try
            {
                List<int> morDocEntries = GetManufacturingOrderDocEntries(date);
                Dictionary<int, string> morStatuses = GetManufacturingOrderStatuses();
                Dictionary<int, string> morItemCodes = GetManufacturingOrderItemCodes();
                // A null result from either helper means its query failed, and the whole result is
                // then null; an empty list or dictionary passes through and gives an empty result.
                if (morDocEntries == null || morStatuses == null) return null;

                List<ManufacturingOrderOperation> operations = new List<ManufacturingOrderOperation>();

                try
                {
                    foreach (int morDocEntry in morDocEntries)
                    {
                        // Orders missing from the status dictionary are skipped, so their
                        // operation rows are never read.
                        if ((!morStatuses.Keys.Contains(morDocEntry))) continue;

                        QueryManager queryManager = new QueryManager();
                        // The operation lines of one order are read by filtering this table on the
                        // order's DocEntry, one query per order.
                        queryManager.SimpleTableName = "@DORBEFEN_MOR12";
                        queryManager.SetSimpleResultFields("U_OprCode");
                        queryManager.SetSimpleWhereFields("DocEntry");
                        using (CTRecordset recordSet = queryManager.ExecuteSimpleParameters(string.Empty, morDocEntry))
                        {
                            int recordCount = recordSet.RecordCount;
                            if (recordCount == 0) continue;

                            for (int i = 0; i < recordCount; i++)
                            {
                                string operationCode = recordSet.Fields.Item(0).Value.ToString();
                                string morStatus = morStatuses[morDocEntry];
                                // A DocEntry missing from the item-code dictionary throws here,
                                // and the inner catch then returns null instead of a partial list.
                                string morItemCode = morItemCodes[morDocEntry];
                                string operationAssignmentStatus = "N";
                                // The status check runs per row, but MoveNext still runs for
                                // rejected rows, so the recordset cursor stays in step with the
                                // loop counter.
                                if ((morStatus == "SC") || (morStatus == "RL") || (morStatus == "ST"))
                                    operations.Add(new ManufacturingOrderOperation(morDocEntry, morItemCode, operationCode, morStatus, operationAssignmentStatus));
                                recordSet.MoveNext();
                            }
                        }
                    }
                    return operations;
                }
                catch (Exception)
                {
                    // Any failure after the lookups discards the operations gathered so far and
                    // returns null.
                    return null;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Merges two sources of assignments for the date: lines already saved in planning
        /// documents and lines of the in-memory document, which may not be saved yet.
        /// </summary>
        public static List<ManufacturingOrderOperation> GetAssignedOperations(DateTime date, ISimpleProductionPlanning sppData)
        {
            try
            {
                List<string> sppCodes = GetSimpleProductionPlanningCodes(date);
                if (sppCodes == null) return null;

                List<ManufacturingOrderOperation> assignedOperations = new List<ManufacturingOrderOperation>();

                try
                {
                    foreach (string sppCode in sppCodes)
                    {
                        // Field 0 is read as the order DocEntry, field 1 as the operation code and
                        // field 2 as the assignment date, parsed with DateTime.Parse under the
                        // current culture.
                        using (CTRecordset recordSet = new BaseTechnologyQueries().GetAssignedOperations(string.Empty, sppCode))
                        {
                            int recordCount = recordSet.RecordCount;
                            if (recordCount == 0) continue;

                            for (int i = 0; i < recordCount; i++)
                            {
                                assignedOperations.Add(new ManufacturingOrderOperation(Convert.ToInt32(recordSet.Fields.Item(0).Value), recordSet.Fields.Item(1).Value.ToString(), DateTime.Parse(recordSet.Fields.Item(2).Value.ToString())));
                                recordSet.MoveNext();
                            }
                        }
                    }

                    // Including the in-memory lines lets an operation that was just added on the
                    // form count as assigned before the document is saved.
                    if (sppData != null)
                    {
                        for (int i = 0; i < sppData.Operations.Count; i++)
                        {
                            sppData.Operations.SetCurrentLine(i);
                            // Lines without a DocEntry or an operation code are skipped; each
                            // added line takes the document's U_SppDate as its assignment date.
                            if (sppData.Operations.U_MorDocEntry > 0 && !string.IsNullOrEmpty(sppData.Operations.U_OprCode))
                                assignedOperations.Add(new ManufacturingOrderOperation(sppData.Operations.U_MorDocEntry, sppData.Operations.U_OprCode, sppData.U_SppDate));
                        }
                    }

                    return assignedOperations;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the table only with operations whose code appears in the resource's operation
        /// list, and returns false instead of throwing when that fails.
        /// </summary>
        public static bool FillDataTable(ref SAPbouiCOM.DataTable dataTable, ISimpleProductionPlanning sppData, DateTime date, string rscCode)
        {
            try
            {
                List<ManufacturingOrderOperation> operations = GetOperations(date);
                List<ManufacturingOrderOperation> assignedOperations = GetAssignedOperations(date, sppData);
                List<string> operationsForResource = GetOperationsForResource(rscCode);
                string dateFormat = GetDateFormat();

                try
                {
                    // If GetOperations returned null, reading Count throws inside the inner try,
                    // so the method returns false and leaves the table unchanged.
                    if (operations.Count > 0)
                    {
                        foreach (ManufacturingOrderOperation morOperation in operations)
                        {
                            // Contains depends on the equality defined by
                            // ManufacturingOrderOperation; the date is then taken from the first
                            // assigned entry with the same DocEntry and operation code.
                            if (assignedOperations.Contains(morOperation))
                            {
                                morOperation.OperationAssignmentStatus = "Y";
                                morOperation.OperationAssignmentDate = assignedOperations.Where(element => element.ManufacturingOrderDocEntry == morOperation.ManufacturingOrderDocEntry && element.OperationCode == morOperation.OperationCode).Select(element => element.OperationAssignmentDate).First();
                            }
                        }

                        // The matching rows are counted first, so Rows.Add can create exactly as
                        // many rows as the second loop fills through index.
                        int count = 0;
                        for (int i = 0; i < operations.Count; i++)
                        {
                            if (operationsForResource.Contains(operations[i].OperationCode))
                                count++;
                        }

                        // Clearing before adding stops rows from an earlier fill from staying
                        // below the new ones.
                        dataTable.Rows.Clear();
                        dataTable.Rows.Add(count);

                        int index = 0;
                        for (int i = 0; i < operations.Count; i++)
                        {
                            if (operationsForResource.Contains(operations[i].OperationCode))
                            {
                                // The row number is the operation's position in the full list plus
                                // one, not its position in the table. For example, if operations 1
                                // and 3 of three match the resource, the rows are numbered 1 and
                                // 3.
                                dataTable.SetValue("rowNoCol", index, i + 1);
                                dataTable.SetValue("morDcECol", index, operations[i].ManufacturingOrderDocEntry);
                                dataTable.SetValue("morItCCol", index, operations[i].ManufacturingOrderItemCode);
                                dataTable.SetValue("morStsCol", index, operations[i].ManufacturingOrderStatus);
                                dataTable.SetValue("oprCodCol", index, operations[i].OperationCode);
                                dataTable.SetValue("oprAsgCol", index, operations[i].OperationAssignmentStatus);
                                // An operation with no assignment date keeps DateTime.MinValue and
                                // shows as an empty cell, not as a formatted minimum date.
                                if (operations[i].OperationAssignmentDate == DateTime.MinValue)
                                    dataTable.SetValue("oprDatCol", index, string.Empty);
                                else
                                    dataTable.SetValue("oprDatCol", index, operations[i].OperationAssignmentDate.ToString(dateFormat));
                                index++;
                            }
                        }
                    }
                    else
                        dataTable.Rows.Clear();

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns false without changes when no planning form UID is stored, when the form has a
        /// different type, or when no order and operation are selected. Exceptions from the form
        /// and document calls propagate to the caller.
        /// </summary>
        public static bool TransferManufacturingOrderOperation()
        {
            try
            {
                if (string.IsNullOrEmpty(SimpleProductionPlanningFormUid)) return false;

                SAPbouiCOM.Form sppForm = ConnectionHolder.Application.Forms.Item(SimpleProductionPlanningFormUid);
                if (sppForm.TypeEx != "DORBEFEN_SimpleProdPlan") return false;

                if (SelectedManufacturingOrderDocEntry == 0 || string.IsNullOrEmpty(SelectedOperationCode)) return false;

                // The document is loaded from the form, so the new line is added on top of any
                // unsaved edits already on the form.
                ISimpleProductionPlanning sppData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_SimpleProdPlan) as ISimpleProductionPlanning;
                sppData.LoadFromForm(sppForm);

                // Sets the selected order and operation on the Operations line, calls Add, and
                // then writes the document back so the form shows it.
                sppData.Operations.U_MorDocEntry = SelectedManufacturingOrderDocEntry;
                sppData.Operations.U_OprCode = SelectedOperationCode;
                sppData.Operations.Add();

                sppData.LoadToForm(sppForm);

                SAPbouiCOM.DataTable dataTable = sppForm.DataSources.DataTables.Item("statusDt");

                // Falls back to the company date when the document's planning date is unset, which
                // here means DateTime.MinValue or DateTime.MaxValue.
                DateTime date = ConnectionHolder.GetCompanyDateTime();
                if (sppData.U_SppDate != DateTime.MinValue && sppData.U_SppDate != DateTime.MaxValue)
                    date = sppData.U_SppDate;

                // The updated document is passed in so the line just added shows as assigned. The
                // matrix is reloaded only when the fill succeeded.
                if (FillDataTable(ref dataTable, sppData, date, sppData.U_SppRscCode))
                {
                    SAPbouiCOM.Matrix statusMatrix = sppForm.Items.Item("sppStsMtx").Specific as SAPbouiCOM.Matrix;
                    statusMatrix.LoadFromDataSource();
                }

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps every order DocEntry to its item code; a query failure returns null.
        /// </summary>
        private static Dictionary<int, string> GetManufacturingOrderItemCodes()
        {
            try
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_OMOR";
                queryManager.SetSimpleResultFields("DocEntry", "U_ItemCode");
                using (CTRecordset recordSet = queryManager.ExecuteSimpleParameters(string.Empty))
                {
                    int recordCount = recordSet.RecordCount;
                    if (recordCount == 0) return new Dictionary<int, string>();

                    Dictionary<int, string> dictionary = new Dictionary<int, string>();

                    for (int i = 0; i < recordCount; i++)
                    {
                        // Dictionary.Add throws on a repeated DocEntry, and the catch then turns
                        // the whole result into null.
                        dictionary.Add(Convert.ToInt32(recordSet.Fields.Item(0).Value), recordSet.Fields.Item(1).Value.ToString());
                        recordSet.MoveNext();
                    }

                    return dictionary;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps every order DocEntry to its status code; GetOperations uses this map both as its
        /// status filter and as the list of known orders.
        /// </summary>
        private static Dictionary<int, string> GetManufacturingOrderStatuses()
        {
            try
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_OMOR";
                queryManager.SetSimpleResultFields("DocEntry", "U_Status");
                using (CTRecordset recordSet = queryManager.ExecuteSimpleParameters(string.Empty))
                {
                    int recordCount = recordSet.RecordCount;
                    if (recordCount == 0) return new Dictionary<int, string>();

                    Dictionary<int, string> dictionary = new Dictionary<int, string>();

                    for (int i = 0; i < recordCount; i++)
                    {
                        dictionary.Add(Convert.ToInt32(recordSet.Fields.Item(0).Value), recordSet.Fields.Item(1).Value.ToString());
                        recordSet.MoveNext();
                    }

                    return dictionary;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// With an empty or null resource code no where clause is set, so the list holds the
        /// operation codes of every row of the table.
        /// </summary>
        private static List<string> GetOperationsForResource(string rscCode)
        {
            try
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_OPR2";
                queryManager.SetSimpleResultFields("U_OprCode");

                if (!string.IsNullOrEmpty(rscCode))
                    queryManager.SetSimpleWhereFields("U_RscCode");

                // The parameter is passed only when a where field was set, so the two calls must
                // keep the same condition as the check above.
                using (CTRecordset recordSet = !string.IsNullOrEmpty(rscCode) ? queryManager.ExecuteSimpleParameters(string.Empty, rscCode) : queryManager.ExecuteSimpleParameters(string.Empty))
                {
                    int recordCount = recordSet.RecordCount;
                    if (recordCount == 0) return new List<string>();

                    List<string> list = new List<string>();

                    for (int i = 0; i < recordCount; i++)
                    {
                        list.Add(recordSet.Fields.Item(0).Value);
                        recordSet.MoveNext();
                    }

                    return list;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Turns the company's date format code and separator into a .NET format string. The
        /// separator is wrapped in single quotes so it is copied literally and never read as a
        /// format specifier.
        /// </summary>
        private static string GetDateFormat()
        {
            try
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "OADM";
                queryManager.SetSimpleResultFields("DateFormat", "DateSep");
                using (CTRecordset recordSet = queryManager.ExecuteSimpleParameters(string.Empty))
                {
                    // Every failure path (no row, empty code or separator, unknown code or
                    // exception) falls back to day/month/four-digit year with slashes.
                    if (recordSet.RecordCount == 0) return "dd'/'MM'/'yyyy";

                    string dateFormatCode = recordSet.Fields.Item(0).Value.ToString();
                    dynamic dateSeparator = recordSet.Fields.Item(1).Value.ToString();

                    if (!string.IsNullOrEmpty(dateFormatCode) && !string.IsNullOrEmpty(dateSeparator))
                    {
                        switch (dateFormatCode)
                        {
                            case "0":
                                return "dd'" + dateSeparator + "'MM'" + dateSeparator + "'yy";
                            case "1":
                                return "dd'" + dateSeparator + "'MM'" + dateSeparator + "'yyyy";
                            case "2":
                                return "MM'" + dateSeparator + "'dd'" + dateSeparator + "'yy";
                            case "3":
                                return "MM'" + dateSeparator + "'dd'" + dateSeparator + "'yyyy";
                            case "4":
                                // Code "4" puts the year first; with "-" as separator this gives
                                // "yyyy'-'MM'-'dd".
                                return "yyyy'" + dateSeparator + "'MM'" + dateSeparator + "'dd";
                            case "5":
                                // Code "5" uses MMMM, which writes the full month name in the
                                // current culture, not a month number.
                                return "dd'" + dateSeparator + "'MMMM'" + dateSeparator + "'yyyy";
                            case "6":
                                return "yy'" + dateSeparator + "'MM'" + dateSeparator + "'dd";
                            default:
                                return "dd'/'MM'/'yyyy";
                        }
                    }
                    return "dd'/'MM'/'yyyy";
                }
            }
            catch (Exception)
            {
                return "dd'/'MM'/'yyyy";
            }
        }

        /// <summary>
        /// Passes the date as a yyyyMMdd string, so the time of day plays no part in the lookup.
        /// </summary>
        private static List<string> GetSimpleProductionPlanningCodes(DateTime date)
        {
            try
            {
                // Field 0 of each row is read as a planning document code, and
                // GetAssignedOperations then queries assigned operations per code.
                using (CTRecordset recordSet = new BaseTechnologyQueries().GetSimpleProductionPlanningCodes(string.Empty, date.ToString("yyyyMMdd")))
                {
                    int recordCount = recordSet.RecordCount;
                    if (recordCount == 0) return new List<string>();

                    List<string> codes = new List<string>();

                    for (int i = 0; i < recordCount; i++)
                    {
                        codes.Add(recordSet.Fields.Item(0).Value.ToString());
                        recordSet.MoveNext();
                    }

                    return codes;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the DocEntries found for the date, passed as a yyyyMMdd string; null on failure
        /// makes GetOperations return null as well.
        /// </summary>
        private static List<int> GetManufacturingOrderDocEntries(DateTime date)
        {
            try
            {
                using (CTRecordset recordSet = new BaseTechnologyQueries().GetSimpleManufacturingOrderDocEntries(string.Empty, date.ToString("yyyyMMdd")))
                {
                    int recordCount = recordSet.RecordCount;
                    if (recordCount == 0) return new List<int>();

                    List<int> docEntries = new List<int>();

                    for (int i = 0; i < recordCount; i++)
                    {
                        docEntries.Add(Convert.ToInt32(recordSet.Fields.Item(0).Value));
                        recordSet.MoveNext();
                    }

                    return docEntries;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
