/*
 * Keeps manufacturing orders in a schedule result consistent with their parent orders, using a UI
 * data table whose rows follow the order of Results.Results. GetParentsIndexes walks each order's
 * Parents recursively and collects the row index of every ancestor. ValidateCretedOrphans uses
 * those indexes to reject a selection where an order marked for creation has an ancestor whose
 * "Create" cell is "N". SetCheckedToAllNeededParents instead switches such ancestors on, in both
 * the model and the table. Both rely on row i of the table being Results.Results[i].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Catalogs;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Utility;
using CylaLia.ProcessForce.API.Scheduling;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    internal partial class ScheduleResultModel
    {
        /// <summary>
        /// True when the order has no entry in AttachedProperties.
        /// </summary>
        private bool IsNotAttached(IManufacturingOrder p)
        {
            return !AttachedProperties.ContainsKey(p);
        }

        private class InternalSalesReference
        {
            public int DocEntry { get; set; }

            public string DocNum { get; set; }

            public double Qty { get; set; }

            public string ItemCode { get; set; }

            public string ItemName { get; set; }

            public int LineNo { get; set; }
        }

        private class WhsInfo
        {
            public string ItemCode { get; set; }

            public string WhsCode { get; set; }

            public double Availble { get; set; }

            public double inStock { get; set; }

            public double Commited { get; set; }

            public double Ordered { get; set; }
        }

        /// <summary>
        /// Direct parents are added first, then each parent's own ancestors depth first, so an
        /// ancestor reached through two paths appears twice.
        /// </summary>
        public List<int> GetParentsIndexes(ManufacturingOrder mor)
        {
            try
            {
               List<int> indexes = new List<int>(); 
                if (mor.Parents == null || mor.Parents.Count == 0)
                {
                    return indexes;
                }
                foreach (var parent in mor.Parents.Select(p => p as ManufacturingOrder).ToList())
                {
                    indexes.Add(Results.Results.IndexOf(parent));
                    indexes.AddRange(GetParentsIndexes(parent));
                }
                return indexes;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal void InitializeLoadReportModel(string token)
        {

        }

        internal bool ValidateCretedOrphans(SAPbouiCOM.DataTable datatable)
        {
            SAPbouiCOM.DataTable dt = datatable;

            List<int> analyzedIndexes = new List<int>();
            // Only orders whose model Create flag is set and that have parents are visited, and of
            // those only rows whose table "Create" cell reads "Y" are checked.
            foreach (ManufacturingOrder order in Results.Results.Where(p => (p as ManufacturingOrder).Create && (p as ManufacturingOrder).Parents.Any()))
            {
                object v = dt.GetValue("Create", Results.Results.IndexOf(order));

                if (v as string == "Y")
                {
                    // Indexes already checked for an earlier order are skipped, so a shared
                    // ancestor is tested once.
                    List<int> finales = GetParentsIndexes(order).Where(p => !analyzedIndexes.Contains(p)).ToList();
                    analyzedIndexes.AddRange(finales);
                    // Example: row 3 is "Y", its parent at row 1 is "Y" and its grandparent at row
                    // 0 is "N", so the method returns false.
                    if (finales.Any(p => (dt.GetValue("Create", p) as string == "N")))
                        return false;
                }
            }

            return true;
        }

        internal void SetCheckedToAllNeededParents(SAPbouiCOM.DataTable datatable)
        {
            SAPbouiCOM.DataTable dt = datatable;

            List<int> analyzedIndexes = new List<int>();
            foreach (ManufacturingOrder order in Results.Results.Where(p => (p as ManufacturingOrder).Create && (p as ManufacturingOrder).Parents.Any()))
            {
                // Unlike validation, the order's own table cell is not read here; only the model
                // flag decides which orders are visited.
                List<int> finales = GetParentsIndexes(order).Where(p => !analyzedIndexes.Contains(p)).ToList();
                analyzedIndexes.AddRange(finales);
                foreach (int l in finales.Where(p => (dt.GetValue("Create", p) as string == "N")))
                {
                    (Results.Results[l] as ManufacturingOrder).Create = true;
                    // The model flag and the table cell are both set, keeping the two in step.
                    dt.SetValue("Create", l, "Y");
                }
            }
        }

    }
}
