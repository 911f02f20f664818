/*
 * Records inventory revaluation forms, each keyed by its form UniqueID. Extract accepts a form
 * only if its TypeEx is 70001 and its OMRV RevalType is "P". It then stores a new empty list of
 * ItemRevaluationData under that form's UniqueID. Each ItemRevaluationData holds one item and
 * warehouse cost change with its valuation method.
 */
using CylaLia.ProcessForce.API.Costing.Data;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryRevaluation
{
    internal class ItemRevaluationData
    {
        public string ItemCode { get; set; }
        public string Warehouse { get; set; }
        public double CurrentCost { get; set; }
        public double NewCost { get; set; }
        public ValuationMethod ValuationMethod { get; set; }

        public ItemRevaluationData()
        {
            // The parameterless constructor sets ValuationMethod to FixedPost and leaves the other
            // properties at null or zero.
            ValuationMethod = ValuationMethod.FixedPost;
        }

        public ItemRevaluationData(string itemCode, string whsCode, double currentCost, double newCost, ValuationMethod valuationMethod)
        {
            ItemCode = itemCode;
            Warehouse = whsCode;
            CurrentCost = currentCost;
            NewCost = newCost;
            ValuationMethod = valuationMethod;
        }
    }

    internal class ItemRevaluationDataExtractor
    {
        /// <summary>
        /// Static, so a single dictionary is shared across all forms and keyed by form UniqueID.
        /// </summary>
        internal static Dictionary<string, List<ItemRevaluationData>> RevaluationData;

        static ItemRevaluationDataExtractor()
        {
            RevaluationData = new Dictionary<string, List<ItemRevaluationData>>();
        }

        internal static bool Extract(Form form)
        {
            // data validation and checks
            if (form == null || form.TypeEx != "70001" /*Inventory Revaluation form type*/) return false;

            try
            {
                // check revaluation type - only Production order type of revaluations are needed
                if (!CheckRevaluationType(form)) return false;

                // instantiate the list
                var recordsList = new List<ItemRevaluationData>();

                // add unique id entry to the dictionary
                if (RevaluationData.ContainsKey(form.UniqueID))
                {
                    // Extracting the same form again replaces its earlier list with an empty one
                    // instead of appending to it.
                    RevaluationData[form.UniqueID] = recordsList;
                }
                else
                {
                    RevaluationData.Add(form.UniqueID, recordsList);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Rethrows with the same message and keeps the original exception as the inner
                // exception.
                throw new Exception(ex.Message, ex);
            }
        }

        private static bool CheckRevaluationType(Form form)
        {
            var revalType = form.DataSources.DBDataSources.Item("OMRV").GetValue("RevalType", 0).TrimEnd();
            // TrimEnd strips trailing padding from the stored value. A blank value or any value
            // other than "P" returns false, so Extract leaves the dictionary unchanged.
            if (string.IsNullOrEmpty(revalType) || revalType != "P")
                return false;
            return true;
        }
    }
}
