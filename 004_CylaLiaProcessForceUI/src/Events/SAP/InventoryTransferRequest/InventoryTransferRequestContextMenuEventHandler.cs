/*
 * Opens the DORBEFEN_PPF_MAP plugin form for one document line when the "shwMRLM" context-menu
 * entry is clicked on forms of type 1250000940. It reads the document number and series from the
 * form and resolves them to an OWTQ DocEntry through GetInvTransferReqDocEntry. It then reads the
 * LineNum of the right-clicked row from the WTQ1 data source. That row comes from the static
 * RowNo, which InventoryTransferRequestContextMenuInitializer stores during the right-click, so
 * that event must run before this click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryTransferRequest
{
    [EnableEvent("1250000940")]
    public class InventoryTransferRequestContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = menuEvent.CurrentForm;
            // The outer finally unfreezes the form even when parsing, lookup or opening throws,
            // and those exceptions still reach the caller.
            form.Freeze(true);
            try
            {
                if (menuEvent.MenuUID == "shwMRLM")
                {
                    Items items = form.Items;
                    Item docNumItem = items.Item("11");
                    EditText docNumSpecific = docNumItem.Specific as EditText;
                    Item seriesItem = items.Item("1250000068");
                    ComboBox seriesSpecific = seriesItem.Specific as ComboBox;

                    try
                    {
                        // Convert.ToInt32 throws on a non-numeric value, and the inner finally
                        // still releases the COM objects first.
                        int docNum = Convert.ToInt32(docNumSpecific.Value);
                        int series = Convert.ToInt32(seriesSpecific.Selected.Value);

                        int docEntry = GetInvTransferReqDocEntry(docNum, series);
                        // Nothing opens when no row was recorded, or when the lookup returned -1
                        // for a missing document or a failed query.
                        if (InventoryTransferRequestContextMenuInitializer.RowNo > 0 && docEntry > 0)
                        {
                            // RowNo is one-based while the data source offset is zero-based, so a
                            // right-click on row 3 reads offset 2.
                            int lineNum = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("WTQ1")
                                .GetValue("LineNum", InventoryTransferRequestContextMenuInitializer.RowNo - 1).Trim());

                            FormOpener.OpenAppEnginePluginForm("DORBEFEN_PPF_MAP", new Dictionary<string, string>
                            {
                                { "recCode", string.Empty },
                                { "scenarioCode", string.Empty },
                                { "docType","1250000001" },
                                { "docKey", docEntry.ToString() },
                                { "docLineNum", lineNum.ToString() },
                                { "includeUnrealizedRecommendations", "false" },
                                { "runId", string.Empty }
                            });
                        }
                    }
                    finally
                    {
                        // Releases the COM wrappers taken from the form, whether or not the block
                        // threw.
                        Memory.ReleaseComObject(seriesSpecific, seriesItem, docNumSpecific, docNumItem, items);
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Looks up DocEntry in OWTQ by DocNum and Series. It returns -1 both when no row matches
        /// and when any exception occurs, so callers cannot tell a missing document from a failed
        /// query.
        /// </summary>
        public int GetInvTransferReqDocEntry(int docNum, int series)
        {
            int result;
            try
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "OWTQ";
                queryManager.SetSimpleResultFields(new string[]
                    {
                        "DocEntry"
                    });
                queryManager.SetSimpleWhereFields(new string[]
                    {
                        "DocNum",
                        "Series"
                    });
                // The parameters follow the order of the where fields, docNum then series, and the
                // using block disposes the recordset on every path.
                using (CTRecordset rst = queryManager.ExecuteSimpleParameters(string.Empty, new object[] { docNum, series }))
                {
                    if (rst.RecordCount == 0)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = rst.Fields.Item("DocEntry").Value;
                    }
                }
            }
            catch
            {
                result = -1;
            }
            return result;
        }
    }
}
