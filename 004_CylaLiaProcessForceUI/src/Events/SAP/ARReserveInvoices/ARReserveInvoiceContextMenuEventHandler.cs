/*
 * Responds to a click on the custom context-menu entry on the form of type "60091" by opening a
 * plugin form for one document line. It first reads the document number and series from the form
 * header and looks up the matching DocEntry in OINV. It then takes the matrix row saved by
 * ARReserveInvoiceContextMenuInitializer during the right-click and reads that row's LineNum from
 * INV1. Because the row is shared through a static field, the initializer's right-click handler
 * must run before this click handler for the row to be meaningful.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menus;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Events.SAP.ARReserveInvoices
{
    #region Item Menu
    [EnableEvent("60091")]
    public class ARReserveInvoiceContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
            try
            {
                var form = menuEvent.CurrentForm;
                // Freezing happens before any early return, so the finally block below unfreezes
                // the form on every path, including the "5890" return and any thrown exception.
                form.Freeze(true);
                try
                {
                    if (menuEvent.MenuUID == "5890")
                        return;

                    // This is the same UID as
                    // ARReserveInvoiceContextMenuInitializer.ShowMRPRelationMap, which the
                    // initializer adds to the menu on right-click.
                    if (menuEvent.MenuUID == "shwMRLM")
                    {
                        var items = form.Items;
                        var doc_num_item = items.Item("8");
                        var doc_num_editText = doc_num_item.Specific as EditText;
                        var series_item = items.Item("88");
                        var series_comboBox = series_item.Specific as ComboBox;
                        try
                        {
                            // Convert.ToInt32 throws on an empty or non-numeric value. The
                            // exception passes through both finally blocks, so the COM objects are
                            // still released and the form is unfrozen.
                            var docNum = Convert.ToInt32(doc_num_editText.Value);
                            var series = Convert.ToInt32(series_comboBox.Selected.Value);
                            var docEntry = GetARReserveInvoiceDocEntry(docNum, series);
                            // A lookup miss returns -1 and an unset row is 0, so in either case no
                            // form opens.
                            if (ARReserveInvoiceContextMenuInitializer.RowNo > 0 && docEntry > 0)
                            {

                                // RowNo is the 1-based matrix row, while the data source offset is
                                // 0-based. For example, a right-click on row 3 reads offset 2.
                                var lineNum =
                                    int.Parse(
                                        menuEvent.CurrentForm.DataSources.DBDataSources.Item("INV1")
                                            .GetValue("LineNum", ARReserveInvoiceContextMenuInitializer.RowNo - 1)
                                            .Trim());

                                FormOpener.OpenAppEnginePluginForm("DORBEFEN_PPF_MAP",
                                    new Dictionary<string, string>
                                    {
                                        {"recCode", string.Empty},
                                        {"scenarioCode", string.Empty},
                                        {"docType", "13"},
                                        {"docKey",docEntry.ToString() },
                                        {"docLineNum",lineNum.ToString() },
                                        {"includeUnrealizedRecommendations","false" },
                                        {"runId",string.Empty}
                                    
                                    });
                            }
                        }
                        finally
                        {
                            // The finally block releases the header item wrappers whether or not
                            // the lookup or the form opening succeeded.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(series_comboBox, series_item, doc_num_editText, doc_num_item, items);
                        }
                    }

                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }


        }

        /// <summary>
        /// Reads DocEntry from OINV filtered on DocNum and Series, with docNum and series passed in
        /// that order. It returns -1 when no row matches or when anything in the query throws, so
        /// callers test for a positive value.
        /// </summary>
        public int GetARReserveInvoiceDocEntry(int docNum, int series)
        {
            try
            {
                var qm = new QueryManager();
                qm.SimpleTableName = "OINV";
                qm.SetSimpleResultFields(new[] { "DocEntry" });
                qm.SetSimpleWhereFields(new[] { "DocNum", "Series" });
                using (var rst = qm.ExecuteSimpleParameters("", docNum, series))
                {
                    if (rst.RecordCount == 0)
                        return -1;
                    return rst.Fields.Item("DocEntry").Value;
                }
            }
            catch
            {
                return -1;
            }
        }
    }
    #endregion
}
