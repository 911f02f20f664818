/*
 * Opens an MRP relation map for one line of a document when the user clicks a custom context-menu
 * entry on the form bound to event "60092". It reads the document number and series from the form
 * and looks up the matching DocEntry in OPCH. It then opens the DORBEFEN_PPF_MAP plugin form for
 * the clicked line. The clicked matrix row comes from RowNo, which
 * APReserveInvoiceContextMenuInitializer sets in its right-click handler, so that handler must run
 * before this click.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.APReserveInvoices
{
    using System;
    using System.Collections.Generic;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI;
    using SAPbouiCOM;

    [EnableEvent("60092")]
    public class APReserveInvoiceContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = menuEvent.CurrentForm;
            // The freeze is undone in the outer finally, so the form is unfrozen even when the
            // menu UID does not match or a later step throws.
            form.Freeze(true);
            try
            {
                // Clicks on any other menu entry return here, and the outer finally still
                // unfreezes the form.
                if (menuEvent.MenuUID != CylaLia.ProcessForce.UI.Events.SAP.APReserveInvoices.APReserveInvoiceContextMenuInitializer.ShowMRPRelationMap)
                    return;

                Items _items = form.Items;
                Item _DocNumItem = _items.Item("8");
                EditText _DocNumField = _DocNumItem.Specific as EditText;
                Item _SeriesItem = _items.Item("88");
                ComboBox _SeriesField = _SeriesItem.Specific as ComboBox;

                try
                {
                    // Non-numeric text here throws. Both finally blocks still run, releasing the
                    // COM objects and unfreezing the form, and the exception then leaves the
                    // method.
                    int docNum = Convert.ToInt32(_DocNumField.Value);
                    int series = Convert.ToInt32(_SeriesField.Selected.Value);

                    int docEntry = this.GetAPReserveInvoiceDocEntry(docNum, series);

                    // The lookup returns -1 on failure, so this check skips opening the map both
                    // when no document is found and when no row was recorded.
                    if (CylaLia.ProcessForce.UI.Events.SAP.APReserveInvoices.APReserveInvoiceContextMenuInitializer.RowNo > 0 && docEntry > 0)
                    {
                        // RowNo is 1-based, while GetValue takes a 0-based offset, so a
                        // right-click on row 3 reads PCH1 offset 2.
                        int lineNum = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("PCH1").GetValue("LineNum", (CylaLia.ProcessForce.UI.Events.SAP.APReserveInvoices.APReserveInvoiceContextMenuInitializer.RowNo) - 1).Trim());
                        FormOpener.OpenAppEnginePluginForm("DORBEFEN_PPF_MAP", new Dictionary<string, string>()
                    {
                        { "recCode", string.Empty },
                        { "scenarioCode", string.Empty },
                        { "docType", "18" }, // 18 - APReserveInvoice
                        { "docKey", docEntry.ToString() },
                        { "docLineNum", lineNum.ToString() },
                        { "includeUnrealizedRecommendations", "false" },
                        { "runId", string.Empty }
                    });
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_SeriesField, _SeriesItem, _DocNumField, _DocNumItem, _items);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns the DocEntry of the OPCH row whose DocNum and Series match the two parameters,
        /// in that order. It returns -1 when no row matches or when any exception is thrown.
        /// </summary>
        public int GetAPReserveInvoiceDocEntry(int docNum, int series)
        {
            try
            {
                QueryManager queryManager = new QueryManager { SimpleTableName="OPCH" };
                queryManager.SetSimpleResultFields(new[] {
                    "DocEntry"
                });
                queryManager.SetSimpleWhereFields(new[]
                {
                    "DocNum",
                    "Series"
                });

                int docEntry;

                using (var rs = queryManager.ExecuteSimpleParameters(parameters: new object[]
                {
                    docNum, series
                }))
                {
                    if (rs.RecordCount == 0)
                    {
                        return -1;
                    }

                    // Only the first record is read, so if several rows match, the first one
                    // returned wins.
                    docEntry = rs.Fields.Item("DocEntry").Value;
                }

                return docEntry;
            }
            catch
            {
                return -1;
            }
        }
    }
}
