/*
 * Opens a map plugin form for one line of the item matrix when the menu entry added by
 * APReserveInvoiceContextMenuInitializer is clicked. The handler reads the document number and
 * series from the form and resolves them to a DocEntry through a query on OPCH. It then takes that
 * line's LineNum from the PCH1 data source, using the static RowNo that the initializer's
 * before-right-click handler stored.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.APReserveInvoices
{
    [EnableEvent("60092")]
    public class APReserveInvoiceContextMenuEventHandler: ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        { 
            Form form = menuEvent.CurrentForm;
            // Freezing stops the form from redrawing while its items are read, and the outer
            // finally unfreezes it even if parsing or the lookup throws.
            form.Freeze(true);
            try
            {
                if (menuEvent.MenuUID == APReserveInvoiceContextMenuInitializer.ShowMRPRelationMap)
                {
                    var items = form.Items;
                    var docNumItem = items.Item("8");
                    var docNumEditText = docNumItem.Specific as EditText;

                    var seriesItem = items.Item("88");
                    var seriesComboBox = seriesItem.Specific as ComboBox;

                    try
                    {
                        // Non-numeric text or an empty series selection throws here, and nothing
                        // catches it, so the exception leaves the method after the COM objects are
                        // released.
                        int docNum = Convert.ToInt32(docNumEditText.Value);
                        int series = Convert.ToInt32(seriesComboBox.Selected.Value);
                        int docEntry = GetAPReserveInvoiceDocEntry(docNum, series);
                        // A DocEntry of -1 (no match or failed query) or a row of 0 or less opens
                        // nothing.
                        if (APReserveInvoiceContextMenuInitializer.RowNo > 0 && docEntry > 0)
                        {
                            // RowNo is 1-based while the data source offset is 0-based, so a
                            // right-click on row 3 reads LineNum at offset 2.
                            var docNumStr = menuEvent.CurrentForm.DataSources.DBDataSources.Item("PCH1").GetValue("LineNum", APReserveInvoiceContextMenuInitializer.RowNo - 1).Trim();
                            var docLineNum = int.Parse(docNumStr);

                            FormOpener.OpenAppEnginePluginForm(
                                "DORBEFEN_PPF_MAP",
                                new Dictionary<string, string>
                                {
                                    { "recCode", string.Empty},
                                    {"scenarioCode", string.Empty},
                                    {"docType", "18"},
                                    {"docKey", docEntry.ToString()},
                                    {"docLineNum", docLineNum.ToString()},
                                    {"includeUnrealizedRecommendations", "false"},
                                    {"runId", string.Empty}
                                });
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(seriesComboBox, seriesItem, docNumEditText, docNumItem, items);
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Queries OPCH for DocEntry by DocNum and Series, and returns -1 when no record comes back
        /// or anything in the query throws.
        /// </summary>
        public int GetAPReserveInvoiceDocEntry(int docNum, int series)
        {
            try
            {
                var query = new QueryManager
                {
                    SimpleTableName = "OPCH"
                };
                query.SetSimpleResultFields("DocEntry");
                query.SetSimpleWhereFields("DocNum", "Series");
                using (var resultDocEntry = query.ExecuteSimpleParameters("", docNum, series))
                {
                    if (resultDocEntry.RecordCount == 0) return -1;

                    return resultDocEntry.Fields.Item("DocEntry").Value;
                }
            }
            catch
            {
                return -1;
            }
        }
    }
}
