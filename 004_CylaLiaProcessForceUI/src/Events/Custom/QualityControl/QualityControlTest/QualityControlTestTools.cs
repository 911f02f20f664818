/*
 * Finds which business partners and which document entries in a header/child table pair contain a
 * given item, and turns the entries into SAPbouiCOM conditions for filtering.
 * GetTransactionDocumentConditions maps a transaction-type code to its tables, gets the matching
 * DocEntry values from GetTransactionDocumentDocEntries, then joins one equality condition per
 * entry with OR. Each method catches any exception and throws a new Exception with the same
 * message, keeping the original as the inner exception.
 */
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
  internal partial class QualityControlTestTools
  {
    internal static List<string> GetTransactionBusinessPartners(
      string itemCode,
      string headerTable,
      string childTable)
    {
      List<string> businessPartners = new List<string>();
      try
      {
        using (CylaLia.Core.DI.Database.CTRecordset recordset = CylaLia.Core.DI.Database.QueryManager.CreateRecordset(string.Empty))
        {
          // Only MSSQL and HANA run the query, and both use the same double-quoted text. Any other
          // database type throws. Single quotes in the item code are doubled so they stay inside
          // the literal. Table names are inserted as given.
          if (Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.MSSQL ||
              Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.HANA)
            recordset.DoQuery(string.Format("SELECT DISTINCT t0.\"CardCode\" FROM \"{1}\" t0 INNER JOIN \"{2}\" t1 ON t0.\"DocEntry\" = t1.\"DocEntry\" WHERE t0.\"DocStatus\" = N'O' AND t1.\"ItemCode\" = N'{0}'", itemCode?.Replace("'", "''"), headerTable, childTable));
          else
            throw new Exception("This database connection type is not supported.");
          int recordCount;
          // With no rows, the caller gets an empty list, not null.
          if ((recordCount = recordset.RecordCount) == 0)
            return businessPartners;
          for (int index = 0; index < recordCount; ++index)
          {
            businessPartners.Add(recordset.Fields.Item(0).Value);
            recordset.MoveNext();
          }
          return businessPartners;
        }
      }
      catch (Exception ex)
      {
        throw new Exception(ex.Message, ex);
      }
    }

    internal static List<int> GetTransactionDocumentDocEntries(
      int series,
      string bpCode,
      string itemCode,
      string headerTable,
      string childTable,
      bool pickReceipt = false)
    {
      List<int> transactionDocEntries = new List<int>();
      try
      {
        Core.DI.Database.QueryManager queryManager = new Core.DI.Database.QueryManager();
        // With pickReceipt, the item is matched on U_ItemCode and the open-status filter is
        // dropped. The Series filter is added only when series > 0, and the CardCode filter only
        // when bpCode is non-empty. For example, series 0, empty bpCode and pickReceipt false
        // leave only the ItemCode match and DocStatus = 'O'.
        queryManager.CommandText = "SELECT DISTINCT Header.\"DocEntry\" FROM \"" + headerTable + "\" Header INNER JOIN \"" + childTable + "\" Child ON Header.\"DocEntry\" = Child.\"DocEntry\" WHERE Child." + (pickReceipt ? "\"U_ItemCode\"" : "\"ItemCode\"") + " = @ItemCode" + (pickReceipt ? "" : " AND Header.\"DocStatus\" = N'O'") + (series > 0 ? " AND Header.\"Series\" = @Series" : "") + (string.IsNullOrEmpty(bpCode) ? "" : " AND Header.\"CardCode\" = @CardCode");
        // All three parameters are added every time, even when the command text leaves out their
        // filters.
        queryManager.AddParameter("Series", series);
        queryManager.AddParameter("CardCode", bpCode);
        queryManager.AddParameter("ItemCode", itemCode);
        using (Core.DI.Database.CTRecordset recordset = queryManager.Execute(string.Empty))
        {
          int recordCount;
          // Zero rows returns the empty list, so callers can check Count instead of null.
          if ((recordCount = recordset.RecordCount) == 0)
            return transactionDocEntries;
          for (int index = 0; index < recordCount; ++index)
          {
            transactionDocEntries.Add(recordset.Fields.Item(0).Value);
            recordset.MoveNext();
          }
          return transactionDocEntries;
        }
      }
      catch (Exception ex)
      {
        throw new Exception(ex.Message, ex);
      }
    }

    internal static Conditions GetTransactionDocumentConditions(
      string transType,
      string bpCode,
      string itemCode,
      int series)
    {
      try
      {
        List<int> inputFiles = null;
        string headerTable = string.Empty;
        string childTable = string.Empty;
        bool pickReceipt = false;
        // A code not listed leaves both table names empty, so no query runs and the method returns
        // null. BT, ST and IT share the same pair of tables. PR is the only code that sets
        // pickReceipt.
        switch (transType)
        {
          case "PG":
            headerTable = "OPDN";
            childTable = "PDN1";
            break;
          case "PR":
            headerTable = "@DORBEFEN_OPRE";
            childTable = "@DORBEFEN_PRE1";
            pickReceipt = true;
            break;
          case "GR":
            headerTable = "OIGN";
            childTable = "IGN1";
            break;
          case "PP":
            headerTable = "OPOR";
            childTable = "POR1";
            break;
          case "PI":
            headerTable = "OPCH";
            childTable = "PCH1";
            break;
          case "SS":
            headerTable = "ORDR";
            childTable = "RDR1";
            break;
          case "SD":
            headerTable = "ODLN";
            childTable = "DLN1";
            break;
          case "SI":
            headerTable = "OINV";
            childTable = "INV1";
            break;
          case "BT":
          case "ST":
          case "IT":
            headerTable = "OWTR";
            childTable = "WTR1";
            break;
        }
        if (!string.IsNullOrEmpty(headerTable) && !string.IsNullOrEmpty(childTable))
          inputFiles = QualityControlTestTools.GetTransactionDocumentDocEntries(series, bpCode, itemCode, headerTable, childTable, pickReceipt);
        Conditions conditions;
        // Having no matching entries gives null rather than an empty Conditions object.
        if (inputFiles == null || inputFiles.Count == 0)
          conditions = null;
        else
        {
          Conditions docConditions = new Conditions();
          for (int index = 0; index < inputFiles.Count; ++index)
          {
            Condition condition1 = docConditions.Add();
            // Each entry gets its own bracket, and the first and last add an outer one. For
            // entries 5 and 9 this builds ((DocEntry = 5) OR (DocEntry = 9)). With a single entry
            // the condition opens and closes two brackets and has no relationship.
            condition1.BracketOpenNum = 1;
            if (index == 0)
              ++condition1.BracketOpenNum;
            condition1.Alias = "DocEntry";
            condition1.Operation = BoConditionOperation.co_EQUAL;
            Condition condition2 = condition1;
            int docEntry = inputFiles[index];
            string str = docEntry.ToString();
            condition2.CondVal = str;
            condition1.BracketCloseNum = 1;
            if (index == inputFiles.Count - 1)
              ++condition1.BracketCloseNum;
            else
              condition1.Relationship = BoConditionRelationship.cr_OR;
          }
          conditions = docConditions;
        }
        return conditions;
      }
      catch (Exception ex)
      {
        throw new Exception(ex.Message, ex);
      }
    }
  }
}
