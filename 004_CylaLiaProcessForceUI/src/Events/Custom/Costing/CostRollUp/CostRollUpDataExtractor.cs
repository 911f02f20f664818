/*
 * Gathers the inputs for a cost roll-up from a cost roll-up form and the database. ExtractData is
 * the entry point: it checks the form, creates a temporary item table, reads the item range and
 * group from the form, fills the temporary table with matching items and reads their codes into
 * StandardItems, loads bills of materials for those items into Items, then collects the ticked
 * cost categories and warehouses. Results accumulate in the public lists, which the constructor
 * starts empty and nothing here clears, so one instance suits one extraction. The query steps
 * share the connection and the temp table name, and the connection is closed at the end.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.WinForm;
using CylaLia.Core.UI.WinForm.StaticText;
using CylaLia.Core.UI.WinForm.StaticText.Exceptions;
using CylaLia.Core.UI.WinForm.TreeView;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Costing.Data;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Mapping;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.WorkCenters;
using CylaLia.ProcessForce.API.Costing;
using CylaLia.ProcessForce.Costing.Data;
using CylaLia.ProcessForce.UI.Costing;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostRollUp
{
    class CostRollUpDataExtractor
    {
        internal bool KeepConnection;
        /// <summary>
        /// Name of the temporary table with a "#" prefix, set at the start of ExtractData and
        /// passed to every later query step that uses the table.
        /// </summary>
        internal string TempTableName;
        /// <summary>
        /// Connection handed to the temp table queries; ExtractData assigns it only when the data
        /// layer reports no connection, and closes and disposes it when extraction ends.
        /// </summary>
        internal DbConnection DbConnection;

        string FromItem { get;  set; }
        string ToItem { get; set; }
        /// <summary>
        /// Item group code from the form, or -1 when the form field is empty or not a whole number;
        /// -1 means no group filter.
        /// </summary>
        int ItemGroup  { get; set; }
        public List<string> StandardItems { get; set; }
        /// <summary>
        /// Bills of materials found for the items in the temporary table.
        /// </summary>
        public List<RollingUpBillOfMaterials> Items { get; set; }
        public List<string> CostCategories { get; set; }
        public List<string> Warehouses { get; set; }

        public CostRollUpDataExtractor()
        {
            this.StandardItems = new List<string>();
            this.Items = new List<RollingUpBillOfMaterials>();
            this.CostCategories = new List<string>();
            this.Warehouses = new List<string>();
        }

        /// <summary>
        /// Returns false after registering an error when the form is null, is of the wrong type, or
        /// any extraction step throws, and returns true only after all steps finish. The order
        /// matters: the temp table must exist and the item range must be read before the table is
        /// filled, and the table must be filled before bills of materials are read from it.
        /// </summary>
        [Log]
        public bool ExtractData(Form form, string propertiesQuery)
        {
            try
            {
                if(form == null)
                {
                    ExceptionHandler.RegisterError("Invalid SAPbouiCOM.Form data.", true);
                    return false;
                }
                if(form.TypeEx != "DORBEFEN_CostRollUp")
                {
                    ExceptionHandler.RegisterError("Invalid SAPbouiCOM.Form type.", true);
                    return false;
                }

                //creating new connection
                if (DataLayer.GetLayerState("") == DataLayerState.NotConnected)
                {
                    // A new connection is taken only when the layer is disconnected; otherwise
                    // DbConnection keeps whatever value it already had.
                    DbConnection = DataLayer.GetConnection("");
                }

                try
                {
                    //retrieving temp table name
                    TempTableName = CreateTempItemsTable();

                    //extracting item range
                    ExtractItemRange(form);

                    //extracting standard items list
                    ExtractStandardItems(propertiesQuery);

                    //extracting bill of materials
                    ExtractBillOfMaterials();

                    //extracting cost categories
                    ExtractCostCategories(form);

                    //extracting cost warehouses
                    ExtractWarehouses(form);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(string.Format("Roll-up data extraction failed: {0}", ex.Message), true, exception: ex);
                    return false;
                }
                finally
                {
                    // Runs on success and failure alike, so after ExtractData returns, this
                    // instance's connection can no longer be used for further queries.
                    if (DbConnection != null)
                    {
                        DbConnection.Close();
                        DbConnection.Dispose();
                    }
                }
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads FrItm and ToItm as given and parses ItmGrpCd; for example "105" gives 105, while
        /// "" or "A1" gives -1 because a failed Convert.ToInt32 is caught.
        /// </summary>
        private void ExtractItemRange(Form form)
        {
            FromItem = form.DataSources.UserDataSources.Item("FrItm").ValueEx;
            ToItem = form.DataSources.UserDataSources.Item("ToItm").ValueEx;

            var itemGroup = form.DataSources.UserDataSources.Item("ItmGrpCd").ValueEx;
            if (string.IsNullOrEmpty(itemGroup)) ItemGroup = -1;
            else
            {
                try
                {
                    ItemGroup = Convert.ToInt32(itemGroup);
                }
                catch
                {
                    ItemGroup = -1;
                }
            }
        }

        /// <summary>
        /// Picks one of four queries that fill the temporary table. An empty properties query with
        /// group -1 gives the plain range query, and a group such as 5 adds the group filter. A
        /// non-empty properties query adds property filtering, combined with the group when one is
        /// set. It then reads the ItemCode column of that table into StandardItems and wraps any
        /// failure in a new exception naming this step.
        /// </summary>
        private void ExtractStandardItems(string propertiesQuery)
        {
            try
            {
                if (string.IsNullOrEmpty(propertiesQuery))
                {
                    if (ItemGroup == -1) Query.CostingQueries.GetRollUpItems("", FromItem, ToItem, TempTableName, DbConnection);
                    else Query.CostingQueries.GetRollUpItemsMatchingGroup("", FromItem, ToItem, ItemGroup, TempTableName, DbConnection);
                }
                else
                {
                    if (ItemGroup == -1) Query.CostingQueries.GetRollUpItemsMatchingProperties("", FromItem, ToItem, propertiesQuery, TempTableName, DbConnection);
                    else Query.CostingQueries.GetRollUpItemsMatchingGroupAndProperties("", FromItem, ToItem, ItemGroup, propertiesQuery, TempTableName, DbConnection);
                }

                QueryManager q = new QueryManager();
                q.SimpleTableName = TempTableName;
                q.SetConnection(DbConnection);
                q.SetSimpleResultFields("ItemCode");

                // RecordCount is read once and the recordset is walked with MoveNext, one row per
                // item code.
                using (CTRecordset rs = q.ExecuteSimpleParameters(""))
                {
                    var count = rs.RecordCount;
                    if (count == 0) return;
                    for (int i = 0; i < count; i++)
                    {
                        StandardItems.Add(rs.Fields.Item("ItemCode").Value);
                        rs.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Standard items extraction failed: {0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// Builds the table name from a new GUID so each extraction gets its own table; the create
        /// query receives the bare GUID, while callers receive it with a "#" prefix.
        /// </summary>
        private string CreateTempItemsTable()
        {
            var tempName = Guid.NewGuid().ToString();

            Query.CostingQueries.CreateTempItemsTable("", tempName, DbConnection);

            return string.Format("#{0}", tempName);
        }

        /// <summary>
        /// Lists every bill of materials row whose U_ItemCode equals itemCode as item code and
        /// revision pairs, returning an empty list when there are none.
        /// </summary>
        private List<RollingUpBillOfMaterials> ExtractBillOfMaterials(string itemCode)
        {
            try
            {
                QueryManager q = new QueryManager();
                q.SimpleTableName = "@DORBEFEN_OBOM";
                q.SetSimpleResultFields("U_ItemCode", "U_Revision");
                q.SetSimpleWhereFields("U_ItemCode");

                using (CTRecordset rs = q.ExecuteSimpleParameters("", itemCode))
                {
                    var count = rs.RecordCount;
                    if (count == 0) return new List<RollingUpBillOfMaterials>();

                    var result = new List<RollingUpBillOfMaterials>();

                    for (int i = 0; i < count; i++)
                    {
                        result.Add(new RollingUpBillOfMaterials(rs.Fields.Item("U_ItemCode").Value, rs.Fields.Item("U_Revision").Value));
                        rs.MoveNext();
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Bill of Materials extraction failed for {0} item: {1}", itemCode, ex.Message), ex);
            }
        }

        /// <summary>
        /// Reads the bills of materials for the items held in the temporary table in a single
        /// query.
        /// </summary>
        private List<RollingUpBillOfMaterials> ExtractBillOfMaterialsAllInOne()
        {
            var result = new List<RollingUpBillOfMaterials>();

            using (CTRecordset rs = Query.CostingQueries.ExtractBillOfMaterials("", TempTableName, DbConnection))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    result.Add(new RollingUpBillOfMaterials(rs.Fields.Item("U_ItemCode").Value, rs.Fields.Item("U_Revision").Value));

                    rs.MoveNext();
                }
            }

            return result;
        }

        /// <summary>
        /// Appends the bills of materials to Items, then takes their item codes out of
        /// StandardItems, so items that have a bill are no longer listed there. Each row removes
        /// one occurrence of its code, so an item with two revisions removes up to two copies.
        /// </summary>
        private void ExtractBillOfMaterials()
        {
            Items.AddRange(ExtractBillOfMaterialsAllInOne());

            foreach (var rollUpItem in Items)
            {
                if (StandardItems.Contains(rollUpItem.ItemCode))
                {
                    StandardItems.Remove(rollUpItem.ItemCode);
                }
            }
        }

        /// <summary>
        /// Collects codes from the CostCtg data table, in table order, for rows whose Choose column
        /// is "Y" and whose Code is non-empty; ticked rows without a code are skipped.
        /// </summary>
        private void ExtractCostCategories(Form form)
        {
            //getting or verifying data table
            SAPbouiCOM.DataTable dataTable = form.DataSources.DataTables.Item("CostCtg");

            //adding only selected cost ctaegories
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                bool chosen = dataTable.GetValue("Choose", i) == "Y";
                string findedValue = dataTable.GetValue("Code", i);
                if (chosen && !String.IsNullOrEmpty(findedValue))
                    CostCategories.Add(findedValue);
            }
        }

        /// <summary>
        /// Applies the same selection rule as the cost categories to the Warehouses data table.
        /// </summary>
        private void ExtractWarehouses(Form form)
        {
            //getting or verifying data table
            SAPbouiCOM.DataTable dataTable = form.DataSources.DataTables.Item("Warehouses");

            //adding only selected warehouses
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                bool chosen = dataTable.GetValue("Choose", i) == "Y";
                string findedValue = dataTable.GetValue("Code", i);
                if (chosen && !String.IsNullOrEmpty(findedValue))
                    Warehouses.Add(findedValue);
            }
        }
    }
}
