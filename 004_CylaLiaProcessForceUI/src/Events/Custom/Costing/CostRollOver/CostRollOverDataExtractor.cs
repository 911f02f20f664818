/*
 * Reads the cost roll-over form's user data sources and its Warehouses data table into public
 * lists and strings, which callers use after ExtractData returns true. ExtractData checks the form
 * and its type, then runs five steps in order: item range, item query, warehouses, cost categories
 * and resource-costing state. The item range must come first, because the item query uses
 * FromItem, ToItem and ItemGroup. Any exception in a step is registered and turns into false, and
 * whatever was already added to Items or Warehouses stays there. Items groups the query's
 * recordset rows by item code and collects the revisions for each item.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Costing.Data;
using CylaLia.ProcessForce.API.Queries.CostingQueries;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostRollOver
{
    class CostRollOverDataExtractor
    {
        /// <summary>
        /// These bounds are read from the form and used only as query arguments in ExtractItems;
        /// ItemGroup is -1 when no valid group was given.
        /// </summary>
        private string FromItem { get; set; }
        private string ToItem { get; set; }
        private string DumbItem { get; set; }
        private int ItemGroup { get; set; }

        public List<RollOverItem> Items { get; set; }
        public List<string> Warehouses { get; set; }
        public string FromCostCategory { get; set; }
        public string ToCostCategory { get; set; }
        public bool IsResourceCostingRollOverEnabled { get; set; }

        public CostRollOverDataExtractor()
        {
            // DumbItem is fetched once per extractor and passed to every roll-over item query.
            DumbItem = API.Configuration.Configuration.GetDumbItem("");

            Items = new List<RollOverItem>();
            Warehouses = new List<string>();
        }

        /// <summary>
        /// Returns false for a null form, a form of another type, or any failure during extraction;
        /// errors are registered with ExceptionHandler, not thrown. A null or empty propertiesQuery
        /// selects the queries without a properties filter.
        /// </summary>
        public bool ExtractData(Form form, string propertiesQuery)
        {
            if (form == null)
            {
                ExceptionHandler.RegisterError("Invalid SAPbouiCOM.Form data.", true);

                return false;
            }

            if (form.TypeEx != "DORBEFEN_CostRollOver")
            {
                ExceptionHandler.RegisterError("Invalid SAPbouiCOM.Form type.", true);

                return false;
            }

            try
            {
                // ExtractItems reads FromItem, ToItem and ItemGroup, so they must be set here
                // first.
                ExtractItemRange(form);
                ExtractItems(propertiesQuery);

                ExtractWarehouses(form);

                ExtractCostCategories(form);

                ExtractResourceCostingRollOverState(form);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterError($"Roll-over data extraction failed: {exception.Message}", true, exception);

                return false;
            }

            return true;
        }

        private void ExtractResourceCostingRollOverState(Form form)
        {
            var value = form.DataSources.UserDataSources.Item("RollRscCst").ValueEx;

            // Only the exact value "Y" enables resource costing roll-over; empty, "N" or any other
            // value disables it.
            if (string.IsNullOrEmpty(value) || value != "Y")
            {
                IsResourceCostingRollOverEnabled = false;
                return;
            }

            IsResourceCostingRollOverEnabled = true;
        }
        private void ExtractItemRange(Form form)
        {
            FromItem = form.DataSources.UserDataSources.Item("FrItm").ValueEx;
            ToItem = form.DataSources.UserDataSources.Item("ToItm").ValueEx;

            // An empty or non-numeric group code such as "abc" sets ItemGroup to -1, meaning no
            // group filter; "105" gives 105.
            var itemGroup = form.DataSources.UserDataSources.Item("ItmGrpCd").ValueEx;
            if (string.IsNullOrEmpty(itemGroup))
            {
                ItemGroup = -1;
                return;
            }

            try
            {
                // Convert.ToInt32 throws for text that is not a number or is out of range, and the
                // catch maps every such failure to -1.
                ItemGroup = Convert.ToInt32(itemGroup);
            }
            catch
            {
                ItemGroup = -1;
            }
        }

        private void ExtractItems(string propertiesQuery)
        {
            CTRecordset recordset = null;

            try
            {
                // There are four query variants: with or without a group filter (ItemGroup != -1),
                // each with or without a properties filter.
                if (string.IsNullOrEmpty(propertiesQuery))
                {
                    if (ItemGroup == -1)
                    {
                        recordset = new CostingBaseQueries().GetRollOverItems("", FromItem, ToItem, DumbItem);
                    }
                    else
                    {
                        recordset = new CostingBaseQueries().GetRollOverItemsMatchingGroup("", FromItem, ToItem, ItemGroup, DumbItem);
                    }
                }
                else
                {
                    if (ItemGroup == -1)
                    {
                        recordset = new CostingBaseQueries().GetRollOverItemsMatchingProperties("", FromItem, ToItem, propertiesQuery, DumbItem);
                    }
                    else
                    {
                        recordset = new CostingBaseQueries().GetRollOverItemsMatchingGroupAndProperties("", FromItem, ToItem, ItemGroup, propertiesQuery, DumbItem);
                    }
                }

                var itemsCount = recordset.RecordCount;

                // With no rows, Items is left unchanged.
                if (itemsCount == 0)
                {
                    return;
                }

                // The recordset can return several rows for one item, one per revision, so the
                // dictionary keeps a single RollOverItem per code.
                var items = new Dictionary<string, RollOverItem>();
                for (int i = 0; i < itemsCount; i++)
                {
                    string itemCode = recordset.Fields.Item("OITM_ItemCode").Value;
                    string revision = recordset.Fields.Item("IDT1_RevCode").Value;
                    string evalSys = recordset.Fields.Item("OITM_EvalSys").Value;
                    string defaultRevision = recordset.Fields.Item("IDT1_Default").Value;

                    if (!items.ContainsKey(itemCode))
                    {
                        // EvalSys codes S, F, A and B map to standard, FIFO, moving average and
                        // batch cost; any other code keeps ValuationMethod.Default.
                        var method = ValuationMethod.Default;
                        if (evalSys == "S")
                        {
                            method = ValuationMethod.ByStandardCost;
                        }
                        else if (evalSys == "F")
                        {
                            method = ValuationMethod.ByFIFOCost;
                        }
                        else if (evalSys == "A")
                        {
                            method = ValuationMethod.ByMovingAverageCost;
                        }
                        else if (evalSys == "B")
                        {
                            method = ValuationMethod.ByBatchNumberCost;
                        }

                        items.Add(itemCode, new RollOverItem(itemCode, new List<Revision>(), method));
                    }

                    // A revision is marked default unless its flag is empty or "N"; for example,
                    // "Y" gives true.
                    items[itemCode].Revisions.Add(new Revision(revision, string.IsNullOrEmpty(defaultRevision) || defaultRevision == "N" ? false : true));

                    // MoveNext runs for every row, including rows with a repeated item code, so
                    // that each pass of the loop reads the next row.
                    recordset.MoveNext();
                }

                // Items is appended to, not replaced, so a second ExtractData call on the same
                // extractor adds to the earlier results.
                foreach (var item in items.Values)
                {
                    Items.Add(item);
                }
            }

            catch (Exception exception)
            {
                // This wrapper prefixes the message, and ExtractData adds its own prefix again
                // when it registers the error.
                throw new Exception($"Items extraction failed: {exception.Message}", exception);
            }

            finally
            {
                // The recordset is cleaned after success and after failure; the null check covers
                // a query that threw before recordset was assigned.
                recordset?.CleanMemory();
            }
        }

        private void ExtractWarehouses(Form form)
        {
            var warehouses = form.DataSources.DataTables.Item("Warehouses");
            for (int i = 0; i < warehouses.Rows.Count; i++)
            {
                // A row is taken only when Choose is exactly "Y" and its Code is non-empty.
                bool choose = warehouses.GetValue("Choose", i) == "Y";
                string warehouseCode = warehouses.GetValue("Code", i);

                if (choose && !string.IsNullOrEmpty(warehouseCode))
                {
                    Warehouses.Add(warehouseCode);
                }
            }
        }

        private void ExtractCostCategories(Form form)
        {
            // Both category codes are copied as entered, with no check that they are non-empty or
            // that they differ.
            FromCostCategory = form.DataSources.UserDataSources.Item("FrCat").ValueEx;
            ToCostCategory = form.DataSources.UserDataSources.Item("ToCat").ValueEx;
        }
    }
}
