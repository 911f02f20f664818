/*
 * Supports the order recommendation handler by building SAP Business One UI Conditions for lookups
 * (revisions of an item, item codes from the "@DORBEFEN_OBOM" table, the units of a UoM group),
 * fetching item and revision names, testing a check column across a DataTable and deleting marked
 * rows. Each multi-value condition builder produces one OR group: the first condition opens two
 * brackets and the last closes two, while the others open and close one and link to the next with
 * OR. The row-removal methods walk from the last row to the first, so removing a row never shifts
 * an index still to be visited.
 */
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Tools.DataTransferers;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only when every row holds a non-empty value other than "N" in the column;
        /// an empty table gives true. For values Y, N, Y the loop stops at row 1 and returns false.
        /// The finally block releases the DataRows COM object even if GetValue throws.
        /// </summary>
        public static bool GetCheckingStatus(DataTable data, string checkingColumn)
        {
            DataRows dataRows = data.Rows;
            int rows = dataRows.Count;
            bool retval = true;
            try
            {
                for (int i = 0; i < rows; i++)
                {
                    string val = (data.GetValue(checkingColumn, i)).ToString();
                    if (string.IsNullOrEmpty(val) || val == "N")
                    {
                        retval = false;
                        break;
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
            }
            return retval;
        }
        private string GetItemName(string itemCode)
        {
            return ItemUtils.GetItemName("", itemCode);
        }

        private string GetRevisionName(string itemCode, string revCode)
        {
            return CylaLia.ProcessForce.API.Tools.ItemUtils.GetRevisionName(itemCode, revCode, "");
        }

        /// <summary>
        /// Yields one condition, U_ItemCode equal to itemCode, in its own bracket pair.
        /// </summary>
        private Conditions GetRevisionCodeConditions(string itemCode)
        {
            Conditions conds = new Conditions();
            Condition c = conds.Add();
            c.BracketOpenNum = 1;
            c.Alias = "U_ItemCode";
            c.Operation = BoConditionOperation.co_EQUAL;
            c.CondVal = itemCode;
            c.BracketCloseNum = 1;
            return conds;
        }
        /// <summary>
        /// For codes A, B, C this yields ((ItemCode=A) OR (ItemCode=B) OR (ItemCode=C)); with one
        /// code that condition both opens and closes two brackets. When the query returns no rows,
        /// the Conditions object has no entries.
        /// </summary>
        private Conditions GetProductTreeConditions()
        {
            var codes = GetProductTreeItemCodes();
            int count = codes.Count;
            Conditions conds = new Conditions();

            for (int i = 0; i < count; i++)
            {
                Condition c = conds.Add();
                if (i == 0)
                {
                    c.BracketOpenNum = 2;
                }
                else
                {
                    c.BracketOpenNum = 1;
                }
                c.Alias = "ItemCode";
                c.Operation = BoConditionOperation.co_EQUAL;
                c.CondVal = codes[i];

                if (i == count - 1)
                {
                    c.BracketCloseNum = 2;
                }
                else
                {
                    c.BracketCloseNum = 1;
                    c.Relationship = BoConditionRelationship.cr_OR;
                }
            }
            return conds;
        }

        /// <summary>
        /// Collects U_ItemCode from every row of the table, keeping only the first occurrence of
        /// each code in record order.
        /// </summary>
        private List<string> GetProductTreeItemCodes()
        {
            var query = new QueryManager();
            query.SimpleTableName = "@DORBEFEN_OBOM";
            query.SetSimpleResultFields(new string[] { "U_ItemCode" });

            using (CTRecordset rs = query.ExecuteSimpleParameters(""))
            {
                int RecordCount = rs.RecordCount;
                if (RecordCount == 0) return new List<string>(1);

                var codes = new List<string>(1);
                for (int i = 0; i < RecordCount; i++)
                {
                    string itmCode = rs.Fields.Item("U_ItemCode").Value;
                    if (!codes.Contains(itmCode))
                        codes.Add(itmCode);
                    // Without MoveNext every pass would read the same record.
                    rs.MoveNext();
                }
                return codes;
            }
        }

        /// <summary>
        /// Removes rows whose column "2" equals "Y" and returns how many went. With Y at rows 1 and
        /// 2 of four, row 2 goes first, then row 1, so both indexes stay valid.
        /// </summary>
        private int DisposeCreatedOrders(DataTable dataTable)
        {
            int disposed = 0;
            try
            {
                for (int i = dataTable.Rows.Count - 1; i >= 0; i--)
                {
                    if (dataTable.GetValue("2", i) == "Y")
                    {
                        dataTable.Rows.Remove(i);
                        disposed++;
                    }
                }
                return disposed;
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception(string.Format("Disposing failure: {0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// Removes rows whose column "0" value appears in createdRowNo; unless ommitChecked is
        /// true, column "2" must also be "Y". Returns the number removed.
        /// </summary>
        internal static int DisposeCreatedOrders(DataTable dataTable, List<int> createdRowNo, bool ommitChecked = false)
        {
            try
            {
                int disposed = 0;
                for (int i = dataTable.Rows.Count - 1; i >= 0; i--)
                {
                    int orderID = dataTable.GetValue("0", i);

                    if ((ommitChecked || dataTable.GetValue("2", i) == "Y") && createdRowNo.Contains(orderID))
                    {
                        dataTable.Rows.Remove(i);
                        disposed++;
                    }
                }
                return disposed;
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception(string.Format("Disposing failure: {0}", ex.Message), ex);
            }
        }
        /// <summary>
        /// Static, so one value is shared by all handler instances; each call to
        /// GetUnitOfMeasureConditions replaces it with a freshly retrieved group.
        /// </summary>
        private static UnitOfMeasureGroup UnitGroupData;

        /// <summary>
        /// Retrieves the group, then matches UomEntry against each unit's Entry using the same
        /// double-bracketed OR layout as GetProductTreeConditions; a group with no units gives an
        /// empty Conditions.
        /// </summary>
        private static Conditions GetUnitOfMeasureConditions(string unitGroupId)
        {
            UnitGroupData = new UnitOfMeasureGroup("", unitGroupId);
            UnitGroupData.Retrieve();
            int count = UnitGroupData.UnitOfMeasures.Count;
            Conditions conds = new Conditions();
            for (int i = 0; i < count; i++)
            {
                Condition c = conds.Add();
                if (i == 0)
                {
                    c.BracketOpenNum = 2;
                }
                else
                {
                    c.BracketOpenNum = 1;
                }
                c.Alias = "UomEntry";
                c.Operation = BoConditionOperation.co_EQUAL;
                c.CondVal = UnitGroupData.UnitOfMeasures[i].Entry.ToString();
                if (i == count - 1)
                {
                    c.BracketCloseNum = 2;
                }
                else
                {
                    c.BracketCloseNum = 1;
                    c.Relationship = BoConditionRelationship.cr_OR;
                }
            }
            return conds;
        }
    }
}
