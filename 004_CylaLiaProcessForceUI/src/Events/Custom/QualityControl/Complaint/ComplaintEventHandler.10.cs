/*
 * Supports the complaint form by looking up data that depends on the transaction type, business
 * partner and item entered on it. GetDocumentNoCflConditions loads the form into a complaint
 * object and passes its values to GetDocumentNo. GetDocumentNo takes a query template from
 * GetDocumentNoQuery for the current database type, fills it with quote-escaped values and reads
 * the DocEntry column into a list, which is then turned into choose-from-list conditions. Separate
 * helpers list matching batch numbers for an item and document, check for a test protocol, and
 * build the form's resize info.
 */
using CylaLia.ProcessForce.UI.Events.Common;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core.Factory;
using System.Data;
using CylaLia.ProcessForce.Enums.MasterData;
using CylaLia.ProcessForce.Enums.Documents;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Infrastructure;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    [EnableEvent("DORBEFEN_Complaint")]
    class ComplaintEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads the DistNumber column of every returned row into a list, so an empty recordset
        /// gives an empty list rather than null.
        /// </summary>
        private List<string> GetMatchingBatches(string itemCode, int docId, int docType)
        {
            List<string> matchingBatches = new List<string>(1);

            // A docType of -1 uses the manufacturing-order query, which takes no document type;
            // any other value is passed on to the general query.
            if (docType == -1)
            {
                using (CTRecordset batchesRSet = new QualityControlBaseQueries().GetComplaintMatchingBatchNoForManufacturingOrder("", itemCode, docId))
                {
                    int batchesRecordCount = batchesRSet.RecordCount;
                    if (batchesRecordCount == 0)
                    {
                        return matchingBatches;
                    }

                    // RecordCount is read once and the cursor is advanced after each read, so each
                    // row is visited exactly once.
                    for (int i = 0; i < batchesRecordCount; i++)
                    {
                        matchingBatches.Add(batchesRSet.Fields.Item("DistNumber").Value);
                        batchesRSet.MoveNext();
                    }
                    return matchingBatches;
                }
            }
            else
            {
                using (CTRecordset batchesRSet = new QualityControlBaseQueries().GetComplaintMatchingBatchNo("", itemCode, docId, docType))
                {
                    int batchesRecordCount = batchesRSet.RecordCount;

                    if (batchesRecordCount == 0)
                    {
                        return matchingBatches;
                    }

                    for (int i = 0; i < batchesRecordCount; i++)
                    {
                        matchingBatches.Add(batchesRSet.Fields.Item("DistNumber").Value);
                        batchesRSet.MoveNext();
                    }
                    return matchingBatches;
                }
            }
        }

        /// <summary>
        /// Failures from loading the form or querying are wrapped in one exception that names the
        /// Document No. conditions, with the cause kept as the inner exception.
        /// </summary>
        private Conditions GetDocumentNoCflConditions(Form form)
        {
            try
            {
                IComplaint creator = UdoFactoryClass.CreateDocument("", ObjectTypes.TYPE_COMPLAINT);

                (creator as UIUDOBean).LoadFromForm(form);

                List<int> docEntries = GetDocumentNo(creator.U_TransType, creator.U_BpCode, creator.U_ItemCode);

                Conditions conditions = new Conditions();
                // With no matching documents, a single DocEntry = 0 condition is returned instead
                // of an empty set, so the list stays filtered rather than unrestricted.
                if (docEntries.Count == 0)
                {
                    Condition condition = conditions.Add();
                    condition.BracketOpenNum = 1;
                    condition.Alias = "DocEntry";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = "0";
                    condition.BracketCloseNum = 1;
                    return conditions;
                }
                else
                {
                    // The conditions are ORed together inside one extra bracket pair around the
                    // whole group. For entries [5, 9, 12], the first gets two opening brackets and
                    // the last two closing brackets, giving ((DocEntry=5) OR (DocEntry=9) OR
                    // (DocEntry=12)). A single entry gets two of each and no relationship, giving
                    // ((DocEntry=5)).
                    for (int i = 0; i < docEntries.Count; i++)
                    {
                        Condition condition = conditions.Add();
                        condition.BracketOpenNum = 1;
                        if (i == 0)
                        {
                            condition.BracketOpenNum++;
                        }
                        condition.Alias = "DocEntry";
                        condition.Operation = BoConditionOperation.co_EQUAL;
                        condition.CondVal = docEntries[i].ToString();
                        condition.BracketCloseNum = 1;
                        if (i == docEntries.Count - 1)
                        {
                            condition.BracketCloseNum++;
                        }
                        else
                        {
                            // Only the conditions before the last get a relationship, so no OR
                            // dangles after the final one.
                            condition.Relationship = BoConditionRelationship.cr_OR;
                        }
                    }
                    return conditions;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Creation of CFL conditions for Document No. has failed.", ex);
            }
        }

        /// <summary>
        /// Returns a format template in which {0} is the business partner code and {1} the item
        /// code, except for MN and MO, where {0} is the item code. An unknown type or database type
        /// gives an empty string, which GetDocumentNo treats as no matches. DISTINCT keeps a
        /// document that has several lines for the same item from appearing more than once.
        /// </summary>
        private string GetDocumentNoQuery(string transType)
        {
            if (ConnectionHolder.DbType == DatabaseType.SQL)
            {
                switch (transType)
                {
                    case "PG":
                        return "SELECT DISTINCT OPDN.DocEntry FROM OPDN INNER JOIN PDN1 ON OPDN.DocEntry = PDN1.DocEntry WHERE OPDN.CardCode = N'{0}' AND PDN1.ItemCode = N'{1}'";
                    case "PP":
                        return "SELECT DISTINCT OPOR.DocEntry FROM OPOR INNER JOIN POR1 ON OPOR.DocEntry = POR1.DocEntry WHERE OPOR.CardCode = N'{0}' AND POR1.ItemCode = N'{1}'";
                    case "PI":
                        return "SELECT DISTINCT OPCH.DocEntry FROM OPCH INNER JOIN PCH1 ON OPCH.DocEntry = PCH1.DocEntry WHERE OPCH.CardCode = N'{0}' AND PCH1.ItemCode = N'{1}'";
                    case "PR":
                        return "SELECT DISTINCT ORPD.DocEntry FROM ORPD INNER JOIN RPD1 ON ORPD.DocEntry = RPD1.DocEntry WHERE ORPD.CardCode = N'{0}' AND RPD1.ItemCode = N'{1}'";
                    case "SS":
                        return "SELECT DISTINCT ORDR.DocEntry FROM ORDR INNER JOIN RDR1 ON ORDR.DocEntry = RDR1.DocEntry WHERE ORDR.CardCode = N'{0}' AND RDR1.ItemCode = N'{1}'";
                    case "SD":
                        return "SELECT DISTINCT ODLN.DocEntry FROM ODLN INNER JOIN DLN1 ON ODLN.DocEntry = DLN1.DocEntry WHERE ODLN.CardCode = N'{0}' AND DLN1.ItemCode = N'{1}'";
                    case "SI":
                        return "SELECT DISTINCT OINV.DocEntry FROM OINV INNER JOIN INV1 ON OINV.DocEntry = INV1.DocEntry WHERE OINV.CardCode = N'{0}' AND INV1.ItemCode = N'{1}'";
                    case "SR":
                        return "SELECT DISTINCT ORDN.DocEntry FROM ORDN INNER JOIN RDN1 ON ORDN.DocEntry = RDN1.DocEntry WHERE ORDN.CardCode = N'{0}' AND RDN1.ItemCode = N'{1}'";
                    case "MN":
                    case "MO":
                        return "SELECT DISTINCT DocEntry FROM [@DORBEFEN_OMOR] WHERE U_ItemCode = N'{0}'";
                    default:
                        return "";
                }
            }
            else if (ConnectionHolder.DbType == DatabaseType.HANA)
            {
                // HANA templates put identifiers in double quotes because unquoted names are
                // folded to upper case there, while the SQL Server templates leave them bare.
                switch (transType)
                {
                    case "PG":
                        return "SELECT DISTINCT OPDN.\"DocEntry\" FROM OPDN INNER JOIN PDN1 ON OPDN.\"DocEntry\" = PDN1.\"DocEntry\" WHERE OPDN.\"CardCode\" = n'{0}' AND PDN1.\"ItemCode\" = n'{1}'";
                    case "PP":
                        return "SELECT DISTINCT OPOR.\"DocEntry\" FROM OPOR INNER JOIN POR1 ON OPOR.\"DocEntry\" = POR1.\"DocEntry\" WHERE OPOR.\"CardCode\" = n'{0}' AND POR1.\"ItemCode\" = n'{1}'";
                    case "PI":
                        return "SELECT DISTINCT OPCH.\"DocEntry\" FROM OPCH INNER JOIN PCH1 ON OPCH.\"DocEntry\" = PCH1.\"DocEntry\" WHERE OPCH.\"CardCode\" = n'{0}' AND PCH1.\"ItemCode\" = n'{1}'";
                    case "PR":
                        return "SELECT DISTINCT ORPD.\"DocEntry\" FROM ORPD INNER JOIN RPD1 ON ORPD.\"DocEntry\" = RPD1.\"DocEntry\" WHERE ORPD.\"CardCode\" = n'{0}' AND RPD1.\"ItemCode\" = n'{1}'";
                    case "SS":
                        return "SELECT DISTINCT ORDR.\"DocEntry\" FROM ORDR INNER JOIN RDR1 ON ORDR.\"DocEntry\" = RDR1.\"DocEntry\" WHERE ORDR.\"CardCode\" = n'{0}' AND RDR1.\"ItemCode\" = n'{1}'";
                    case "SD":
                        return "SELECT DISTINCT ODLN.\"DocEntry\" FROM ODLN INNER JOIN DLN1 ON ODLN.\"DocEntry\" = DLN1.\"DocEntry\" WHERE ODLN.\"CardCode\" = n'{0}' AND DLN1.\"ItemCode\" = n'{1}'";
                    case "SI":
                        return "SELECT DISTINCT OINV.\"DocEntry\" FROM OINV INNER JOIN INV1 ON OINV.\"DocEntry\" = INV1.\"DocEntry\" WHERE OINV.\"CardCode\" = n'{0}' AND INV1.\"ItemCode\" = n'{1}'";
                    case "SR":
                        return "SELECT DISTINCT ORDN.\"DocEntry\" FROM ORDN INNER JOIN RDN1 ON ORDN.\"DocEntry\" = RDN1.\"DocEntry\" WHERE ORDN.\"CardCode\" = n'{0}' AND RDN1.\"ItemCode\" = n'{1}'";
                    case "MN":
                    case "MO":
                        return "SELECT DISTINCT \"DocEntry\" FROM \"@DORBEFEN_OMOR\" WHERE \"U_ItemCode\" = n'{0}'";
                    default:
                        return "";
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Doubling each single quote keeps the value inside the quoted literal, so O'Brien becomes
        /// O''Brien. A null value is returned unchanged, and string.Format then renders it as an
        /// empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        private List<int> GetDocumentNo(string transType, string bpCode, string itemCode)
        {
            // Manufacturing order types "MN" and "MO" need no business partner, but every type
            // needs an item code.
            if ((transType != "MN" && transType != "MO" && string.IsNullOrEmpty(bpCode)) || string.IsNullOrEmpty(itemCode))
            {
                // An empty list here means no documents and leads to the DocEntry = 0 condition in
                // the caller.
                return new List<int>();
            }

            var query = GetDocumentNoQuery(transType);
            if (string.IsNullOrEmpty(query))
            {
                return new List<int>();
            }

            try
            {
                using (CTRecordset rSet = QueryManager.CreateRecordset(""))
                {
                    // MN and MO templates have only one placeholder, so only the item code is
                    // supplied.
                    if (transType == "MN" || transType == "MO")
                    {
                        rSet.DoQuery(string.Format(query, EscapeSqlValue(itemCode)));
                    }
                    else
                    {
                        rSet.DoQuery(string.Format(query, EscapeSqlValue(bpCode), EscapeSqlValue(itemCode)));
                    }

                    int recordCount = rSet.RecordCount;
                    if (recordCount == 0)
                    {
                        return new List<int>();
                    }

                    List<int> list = new List<int>();
                    for (int i = 0; i < recordCount; i++)
                    {
                        // Reads the first column by position, which is DocEntry in every template.
                        list.Add(rSet.Fields.Item(0).Value);
                        rSet.MoveNext();
                    }

                    return list;
                }
            }
            catch (Exception ex)
            {
                // Rewraps with the same message so the original exception stays available as the
                // inner exception.
                throw new Exception(ex.Message, ex);
            }
        }

        private bool TestProtocolExistsComplaint(string itemCode)
        {
            using (CTRecordset rSet = new QualityControlBaseQueries().TestProtocolExistsComplaint("", itemCode))
            {
                // Only whether any row comes back matters; the row contents are not read.
                if (rSet.RecordCount > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process's current working directory, so it
            // resolves only when that directory holds the UI\Forms tree.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\QualityControl\\Complaint\\DORBEFEN_ComplaintForm.xml");    
        }
    }
}
