/*
 * Handles a context-menu click on a sales blanket agreement form. For the "shwMRLM" entry it reads
 * the document number, series and business partner code from the form, looks up the agreement's
 * AbsID in OOAT, and opens the DORBEFEN_PPF_MAP plugin form for that agreement and the row number
 * held by SalesBlanketAgreementContextMenuInitializer. The form is frozen for the whole click and
 * unfrozen in a finally block, so a failed conversion or query still leaves it usable.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.FormManagement;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesBlanketAgreement
{
    [EnableEvent("1250000100")]
    [LogException]
    public class SalesBlanketAgreementContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [ProcessForceEventEntryLog]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form oForm = menuEvent.CurrentForm;
            // Freeze(false) in the outer finally must run even when an exception escapes, or the
            // form would stay frozen.
            oForm.Freeze(true);
            try
            {
                switch (menuEvent.MenuUID)
                {
                    // This entry is accepted here but performs no work.
                    case "5890":
                        break;
                    case "shwMRLM":

                        Items oItems = oForm.Items;

                        Item oDocNumItem = oItems.Item("1250000004");
                        EditText oDocNumber = oDocNumItem.Specific as EditText;
                        EditText oBpCode = oItems.Item("1250000006").Specific as EditText;
                        Item oSeriesItem = oItems.Item("1980000077");
                        ComboBox oSeriesComboBox = oSeriesItem.Specific as ComboBox;

                        try
                        {

                            // A blank or non-numeric value makes Convert.ToInt32 throw. The
                            // exception leaves the method only after the inner finally releases
                            // the COM objects and the outer finally unfreezes the form.
                            int docNum = Convert.ToInt32(oDocNumber.Value);
                            int series = Convert.ToInt32(oSeriesComboBox.Selected.Value);
                            string bpCode = oBpCode.Value;

                            int absID = GetSalesBlanketAgreementAbsID(docNum, series, bpCode);
                            // Both values must be positive: absID is -1 when no agreement matches.
                            // For example, RowNo 0 or a lookup that returns -1 opens nothing.
                            if (SalesBlanketAgreementContextMenuInitializer.RowNo > 0 && absID > 0)
                            {
                                // docLineNum carries the row number as text, so RowNo 3 is passed
                                // as "3".
                                FormOpener.OpenAppEnginePluginForm("DORBEFEN_PPF_MAP", new Dictionary<string, string>()
                                {
                                     { "recCode", string.Empty },
                                     { "scenarioCode", string.Empty },
                                     { "docType",  "BlanketSalesAgreements" },
                                     { "docKey", absID.ToString() },
                                     { "docLineNum", SalesBlanketAgreementContextMenuInitializer.RowNo.ToString() },
                                     { "includeUnrealizedRecommendations", "false" },
                                     { "runId",  string.Empty },
                                });
                            }
                        }
                        finally
                        {
                            // oBpCode is in this release list.
                            Memory.ReleaseComObject(oSeriesComboBox, oSeriesItem, oBpCode, oDocNumber, oDocNumItem, oItems);
                        }
                        break;
                }

            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Queries OOAT for AbsID where Number, Series and BpCode equal the three arguments, passed
        /// in the same order as SetSimpleWhereFields. Returns -1 when the recordset is empty,
        /// otherwise the AbsID from the recordset.
        /// </summary>
        [ProcessForceEventEntryLog]
        public int GetSalesBlanketAgreementAbsID(int docNum, int series, string bpCode)
        {
            try
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "OOAT";
                queryManager.SetSimpleResultFields(new string[] { "AbsID" });
                queryManager.SetSimpleWhereFields(new string[] { "Number", "Series", "BpCode" });
                // The using block disposes the recordset on both return paths.
                using (CTRecordset rst = queryManager.ExecuteSimpleParameters("", new object[] { docNum, series, bpCode }))
                {
                    if (rst.RecordCount == 0)
                        return -1;
                    return rst.Fields.Item("AbsID").Value;
                }
            }
            catch
            {
                // A query failure is passed on to the caller rather than reported as "not found".
                throw;
            }
        }


    }
}
