/*
 * Handles a click on the context menu entry "shwMRLM" on form type 540000988. It reads a document
 * number from item 8 and a series from combo item 88, and looks up the matching OPQT DocEntry. It
 * then opens the app engine plugin form DORBEFEN_PPF_MAP for the clicked line. The clicked row
 * comes from the static RowNo that PurchaseQuotationContextMenuInitializer records on the
 * preceding right-click, so that event must run first. Nothing opens when RowNo is zero or less or
 * when no quotation matches.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using System;
using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.PurchaseQuotation
{
    [EnableEvent("540000988")]
    public class PurchaseQuotationContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            // The form stays frozen while the handler runs, and the outer finally unfreezes it
            // even if parsing or the query throws.
            form.Freeze(true);
            try
            {
                if (menuEvent.MenuUID == "shwMRLM")
                {
                    var itm = form.Items;
                    var matrixItem = itm.Item("8");
                    var matrix = matrixItem.Specific as EditText;
                    var seriesTypeItem = (itm.Item("88"));
                    var cmb = seriesTypeItem.Specific as ComboBox;
                    try
                    {
                        // Convert.ToInt32 throws on a non-numeric value; the inner finally still
                        // releases the COM objects before the exception leaves the handler.
                        int docNum = Convert.ToInt32(matrix.Value);
                        int series = Convert.ToInt32(cmb.Selected.Value);
                        // A docEntry of -1 means no quotation has that number and series, and the
                        // check below then opens nothing.
                        var docEntry = GetPurchaseQuotationDocEntry(docNum, series);
                        if (PurchaseQuotationContextMenuInitializer.RowNo > 0 && docEntry > 0)
                        {
                            // RowNo minus one gives the PQT1 data source offset, so row 3 reads
                            // offset 2; the LineNum text is trimmed before parsing.
                            var lineNum = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("PQT1").GetValue("LineNum", PurchaseQuotationContextMenuInitializer.RowNo - 1).Trim());

                            // Only docType, docKey and docLineNum carry values; the other query
                            // parameters are sent empty or as "false".
                            var parameters = new Dictionary<string, string>()
                            {
                              {"recCode", string.Empty},
                                            {"scenarioCode", string.Empty},
                                            {"docType","540000006" },
                                {"docKey",docEntry.ToString()},
                                {"docLineNum",lineNum.ToString()},
                                {"includeUnrealizedRecommendations","false"},
                                {"runId",string.Empty}
                            };
                            FormOpener.OpenAppEnginePluginForm("DORBEFEN_PPF_MAP", query: parameters);
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cmb, seriesTypeItem, matrix, matrixItem, itm);
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <param name="series">OPQT.Series</param>
        public int GetPurchaseQuotationDocEntry(int docNum, int series)
        {
            int docEntry;
            // Builds a single-table query on OPQT that returns DocEntry where DocNum and Series
            // equal the two arguments, passed in that order.
            CylaLia.Core.DI.Database.QueryManager query = new CylaLia.Core.DI.Database.QueryManager();
            query.SimpleTableName = "OPQT";
            query.SetSimpleResultFields("DocEntry");
            query.SetSimpleWhereFields("DocNum", "Series");
            try
            {
                // An empty result yields -1; otherwise DocEntry is read from the record set's
                // current row.
                using (var reocordSet = query.ExecuteSimpleParameters("", docNum, series))
                    if (reocordSet.RecordCount == 0)
                        docEntry = -1;
                    else
                        docEntry = reocordSet.Fields.Item("DocEntry").Value;
            }
            catch
            {
                // A query failure is passed on to the caller rather than reported as "not found".
                throw;
            }

            return docEntry;
        }
    }
}
