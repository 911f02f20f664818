/*
 * Holds static state shared by all instances of this class (flags, local currency, an SBObob
 * handle and dictionaries of revisions, vendor names and unit data) together with helpers that
 * work on the destination grid and on user tables. The grid helpers read document numbers from
 * column "DocNoCol" and card codes from column "12", while the vendor and revision helpers query
 * user tables through QueryManager. Because these fields are static, a value set through one
 * instance is seen by every other one.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.Tools.DataProvider;
using CylaLia.ProcessForce.Tools.Extensions;
using CylaLia.ProcessForce.Tools.MRP;
using CylaLia.ProcessForce.Tools.Validators;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    internal partial class OrderRecommendationDataTransferer
    {
        private static bool isDuplicatingEnabled = false;

        /// <summary>
        /// Code and name pair; GetRevision returns empty strings for both when there is no default
        /// revision.
        /// </summary>
        private class Revision
        {
            public string Code { get; set; }
            public string Name { get; set; }

            public Revision(string code, string name)
            {
                Code = code;
                Name = name;
            }
        }

        /// <summary>
        /// Static, so entries persist across instances until removed.
        /// </summary>
        private static Dictionary<string, Revision> ItemsRevisions = new Dictionary<string, Revision>(1);

        private static Dictionary<string, string> VendorsNames = new Dictionary<string, string>(1);


        public static Dictionary<string, ItemUnitsData> ItemsUnitsOfMeasure = new Dictionary<string, ItemUnitsData>(1);

        public static bool UseSapDeterminedPriceForPurchase = false;
        private static SAPbobsCOM.SBObob SapBridge = null;
        public static string LocalCurrency = "";
        internal static bool IsNewMrpEnabled = false;

        [Log]
        public void DisposeProcessedData(List<ProcessedOrderRecommendation> orders)
        {
            try
            {
                var rows = new Dictionary<int, ProcessedOrderRecommendation>(1);
                // Rows are read from the last down to the first; removing a higher index first
                // leaves the lower indexes pointing at the same rows.
                for (int n = destination.Rows.Count - 1; n >= 0; n--)
                {
                    rows.Add(n, new ProcessedOrderRecommendation
                    {
                        DocumentId = Convert.ToInt32(destination.GetValue("DocNoCol", n)),
                        CardCode = destination.GetValue("12", n)
                    });
                }
                foreach (var row in rows)
                {
                    // A row is removed when any processed order has the same document number and
                    // card code.
                    if (orders.Where(x => x.DocumentId == row.Value.DocumentId && x.CardCode == row.Value.CardCode).FirstOrDefault() != null)
                    {
                        destination.Rows.Remove(row.Key);
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception.
                throw new Exception(String.Format("Processed data disposing failure: {0}", ex.Message), ex);
            }
        }

        private bool IsAtLeastOneVendorDefinedForItem(string token, string itemCode)
        {
            QueryManager query = new QueryManager();
            query.SimpleTableName = "@DORBEFEN_PVR1";
            query.SetSimpleResultFields(new string[] { "U_VendorCode" });
            query.SetSimpleWhereFields(new string[] { "U_ItemCode" });
            // The token is passed as the first query parameter and the item code as the second;
            // any returned record counts, whatever its vendor code.
            using (var dataSet = query.ExecuteSimpleParameters(token, itemCode))
            {
                if (dataSet.RecordCount == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }


        private int GetAnotherDuplicatedRowNo(int docNo, string cardCode, int rowNo)
        {
            for (int i = 0; i < destination.Rows.Count; i++)
            {
                // Finds the first other row with the same document number but a different card
                // code. For example, with rows 0 = (5, "A") and 1 = (5, "B"), calling with (5,
                // "A", 0) returns 1; with no such row it returns -1.
                if (i != rowNo &&
                    Convert.ToInt32(destination.GetValue("DocNoCol", i)) == docNo &&
                    destination.GetValue("12", i) != cardCode)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets revision for default master data revision.
        /// </summary>
        /// <param name="itemCode">Item Code</param>
        private Revision GetRevision(string itemCode)
        {
            try
            {
                QueryManager query = new QueryManager();
                query.SimpleTableName = "@DORBEFEN_IDT1";
                query.SetSimpleResultFields(new string[] { "U_Code", "U_Description" });
                query.SetSimpleWhereFields(new string[] { "U_ParentItemCode", "U_IsMrpDefault" });
                // Matches rows whose parent item code equals itemCode and whose U_IsMrpDefault is
                // "Y".
                using (var data = query.ExecuteSimpleParameters("", itemCode, "Y"))
                {
                    if (data.RecordCount == 0)
                    {
                        return new Revision("", "");
                    }
                    // Only the current record is read, so any further matching records are
                    // ignored.
                    return new Revision((string)data.Fields.Item("U_Code").Value, (string)data.Fields.Item("U_Description").Value);
                }
            }
            catch (Exception ex)
            {
                // Errors are registered instead of rethrown, so callers get the same empty
                // revision as when no record matches.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return new Revision("", "");
            }
        }
    }
}
