/*
 * Handles a click on the context-menu entry that PurchaseOrderContextMenuInitializer adds to form
 * type "142". It reads the document number and series from the form and looks up the matching
 * DocEntry in OPOR. It then takes the line number of the right-clicked row and opens the
 * DORBEFEN_PPF_MAP plugin form for that document line. It relies on the static RowNo that the
 * initializer set on the preceding right-click.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.PurchaseOrder
{
    [EnableEvent("142")]
    public class PurchaseOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = menuEvent.CurrentForm;
            // Freezing suspends redrawing while the form is read; the outer finally unfreezes it
            // even when a lookup or the form opening throws.
            form.Freeze(true);
            try
            {
                switch (menuEvent.MenuUID)
                {
                    // This id matches PurchaseOrderContextMenuInitializer.ShowMRPRelationMap; any
                    // other menu id does nothing here.
                    case "shwMRLM":
                        {
                            Items items = form.Items;
                            Item docNumItem = items.Item("8");
                            EditText docNum = docNumItem.Specific as EditText;
                            Item docNumSeriesItem = items.Item("88");
                            ComboBox docNumSeries = docNumSeriesItem.Specific as ComboBox;
                            try
                            {
                                // Text that is not an integer, or a combo with no selection,
                                // throws here; the exception propagates after the finally releases
                                // the COM objects.
                                int iDocNum = Convert.ToInt32(docNum.Value);
                                int iSeriesNum = Convert.ToInt32(docNumSeries.Selected.Value);
                                int docEntry = GetPurchaseOrderDocEntry(iDocNum, iSeriesNum);
                                // A docEntry of -1 means no match or a failed query, and a RowNo
                                // of 0 or less means no matrix row was recorded; in either case no
                                // form opens.
                                if (PurchaseOrderContextMenuInitializer.RowNo > 0 && docEntry > 0)
                                {
                                    // RowNo is one-based but GetValue takes a zero-based offset,
                                    // so row 3 reads offset 2; Trim strips padding before
                                    // int.Parse.
                                    int lineNum = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("POR1").GetValue("LineNum", PurchaseOrderContextMenuInitializer.RowNo - 1).Trim());
                                    CylaLia.ProcessForce.API.UI.FormOpener.OpenAppEnginePluginForm("DORBEFEN_PPF_MAP", new Dictionary<string, string>
                                    {
                                { "recCode", string.Empty },
                                { "scenarioCode", string.Empty },
                                { "docType", "22" },
                                { "docKey", docEntry.ToString() },
                                { "docLineNum", lineNum.ToString() },
                                { "includeUnrealizedRecommendations", "false" },
                                { "runId", string.Empty },
                            });
                                }
                            }
                            finally
                            {
                                // Releases the COM wrappers in the reverse order of acquisition.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(docNumSeries, docNumSeriesItem, docNum, docNumItem, items);
                            }
                        }
                        break;
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns the DocEntry of the OPOR row whose DocNum and Series match, or -1 when no row
        /// matches or any exception occurs, so callers can test for a value greater than 0.
        /// </summary>
        public int GetPurchaseOrderDocEntry(int docNum, int series)
        {
            try
            {
                QueryManager om = new QueryManager();
                om.SimpleTableName = "OPOR";
                om.SetSimpleResultFields(
                    "DocEntry"
                );
                om.SetSimpleWhereFields("DocNum", "Series");
                var rs = om.ExecuteSimpleParameters(string.Empty,
                    docNum, series
                    );
                // The using block disposes the recordset on both return paths.
                using (rs)
                    if (rs.RecordCount == 0)
                        return -1;
                    else
                        return rs.Fields.Item("DocEntry").Value;
            }
            catch
            {
                return -1;
            }
        }

    }
}
