/*
 * Supports the order recommendation transfer with lookups and formatting. It builds MRP data table
 * cell XML, maps each item code to its revision, finds a matrix column's position by unique ID,
 * reads a price setting from configuration and fetches the local currency. The matrix and currency
 * helpers release every COM object they take in finally blocks. The currency helper creates the
 * static SapBridge on first use and reuses it on later calls.
 */
#region using
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.SqlBuilder;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.API.Routings.ProductionOperations;
using CylaLia.ProcessForce.Tools.MRP;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.Tools.SystemForms.Helpers;
using CylaLia.ProcessForce.API.Production.MRP;
using CylaLia.Core;
using SAPbobsCOM;
using System.Windows.Forms;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
#endregion

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    partial class OrderRecommendationDataTransferer
    {
        /// <summary>
        /// Fills the MrpDataTableStructure.Cell template with the column enum's name and the value.
        /// </summary>
        string GetDataTableCellXml(MrpColumn id, object value)
        {
            return string.Format(MrpDataTableStructure.Cell, id.ToString(), value);
        }

        Dictionary<string, Revision> GetItemsRevisions(List<MrpRow> data)
        {
            // Keyed by item code, so the Add below throws if the query returns the same ItemCode
            // twice.
            Dictionary<string, Revision> revisions = new Dictionary<string, Revision>(1);
            List<string> items = data.Select(row => row.ItemCode).ToList();
            // Every row's item code is passed, duplicates included, with an empty string as the
            // first argument.
            using (var ctrecordSet = new MRPBaseQueries().GetItemsRevisions("", items))
            {
                int count = ctrecordSet.RecordCount;
                if (count == 0)
                    return revisions;
                // Reads the current record before MoveNext, so each record maps its ItemCode to a
                // Revision built from Code and Name.
                for (int i = 0; i < count; i++)
                {
                    revisions.Add(ctrecordSet.Fields.Item("ItemCode").Value, new Revision(ctrecordSet.Fields.Item("Code").Value, ctrecordSet.Fields.Item("Name").Value));
                    ctrecordSet.MoveNext();
                }
            }
            return revisions;
        }

        /// <summary>
        /// Gives the zero-based position of the first column whose UniqueID matches, or -1 when
        /// none does; e.g. a match on the third column returns 2.
        /// </summary>
        public static int GetColumnIndex(string columnId, SAPbouiCOM.Matrix mtx)
        {
            try
            {
                var cols = mtx.Columns;
                try
                {
                    for (int retVal = 0, stop = cols.Count; retVal < stop; retVal++)
                    {
                        var col = cols.Item(retVal);
                        try
                        {
                            if (col.UniqueID == columnId)
                                return retVal;
                        }
                        finally
                        {
                            // Runs on the early return too, so the column matched is still
                            // released.
                            Memory.ReleaseComObject(col);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(cols);
                }

                return -1;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// An empty config table yields false, and only an exact "Y" yields true.
        /// </summary>
        public static bool UseSapDeterminedPrice()
        {
            try
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_CONFIG";
                queryManager.SetSimpleResultFields(new string[] { "U_UseSapDtrmndPrice" });
                var result = queryManager.ExecuteSimpleParameters("");
                using (result)
                {
                    if (result.RecordCount == 0) return false;
                    return result.Fields.Item("U_UseSapDtrmndPrice").Value == "Y";
                }
                
            }
            catch
            {
                throw;
            }
           
        }

        private static string GetLocalCurrency()
        {
            // Lazily created once from the company got with an empty key and kept for later calls.
            if (SapBridge == null)
                SapBridge = ConnectionHolder.GetCompany("").GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge);
            try
            {
                var rs = SapBridge.GetLocalCurrency();
                try
                {
                    // No record, or any exception below, gives an empty string rather than an
                    // error.
                    if (rs.RecordCount == 0)
                        return "";
                    var flds = rs.Fields;
                    var fld = flds.Item(0);
                    try
                    {
                        return fld.Value;
                    }
                    finally
                    {
                        // Both release before rs, because the inner finally runs before the outer
                        // one.
                        Memory.ReleaseComObject(fld);
                        Memory.ReleaseComObject(flds);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rs);
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
