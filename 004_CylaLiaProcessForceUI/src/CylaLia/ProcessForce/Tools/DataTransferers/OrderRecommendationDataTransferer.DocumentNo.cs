/*
 * Reads one flag from the "@DORBEFEN_CONFIG" table, strips non-numeric characters from price text,
 * and copies card codes from processed recommendations into the destination rows. LoadDocumentNo
 * pairs each row with a recommendation by item code and removes each entry it uses from the
 * caller's list.
 */
using System;
using CylaLia.ProcessForce.Tools.Validators;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using System.Linq;
using System.Text.RegularExpressions;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    internal partial class OrderRecommendationDataTransferer
    {
        #region Prerequisites

        private static bool GetPurchaseDocumentSettings()
        {
            var result = false;
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_CONFIG";
            qm.SetSimpleResultFields(new string[] { "U_MrpLTPuDo" });
            using (CTRecordset rs = qm.ExecuteSimpleParameters())

            {
                var tempIsDocumenetCreationActive = rs.Fields.Item(0).Value;
                // Only an exact "Y" turns the flag on; null, empty or any other value leaves the
                // result false.
                var isDocumenetCreationActive = !string.IsNullOrEmpty(tempIsDocumenetCreationActive) && tempIsDocumenetCreationActive == "Y";

                if (isDocumenetCreationActive) { result = true; }
            }

            return result;
        }

        private string ConvertPrice(string value)
        {
            // Keeps digits, dots and commas only, e.g. "EUR 1.234,50" becomes "1.234,50"; the
            // separators are not normalised.
            return Regex.Replace(value, @"[^0-9.,]", string.Empty);
        }

        
        #endregion
        #region Load CardCodes

        public void LoadDocumentNo(List<ProcessedOrderRecommendation> processed)

       {
            var rowsCount = destination.Rows.Count;

            for (int i = 0; i < rowsCount; i++)

            {
                // Column "7" holds the item code used to match an entry in processed.
                string itemCode = destination.GetValue("7", i).ToString();
                string bPCode = destination.GetValue("12", i).ToString();

                var asd = processed.Where(x => x.ItemCode == itemCode).FirstOrDefault();
                if (asd != null)
                {
                    // A null CardCode is written as an empty string.
                    destination.SetValue("CardCode", i, string.IsNullOrEmpty(asd.CardCode) ? "" : asd.CardCode);
                    // Removing the matched entry lets a later row with the same item code take the
                    // next entry with that code, in list order.
                    var index = processed.FindIndex(x => x.ItemCode == itemCode);
                    if (index >= 0)
                        processed.RemoveAt(index);
                }

            }
        }

        #endregion
    }
}
