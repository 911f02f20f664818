/*
 * Fills the serial number matrix of a SAP Business One form by scripting clicks and cell writes.
 * For each goods row that still has quantity left to create and matches a requested
 * BatchGenerateItem, it generates that many serials and writes them into the serial matrix, then
 * clicks OK. A progress bar is created when the first serials are generated and is stopped and
 * disposed in finally. If writing a serial fails, the serial counters are rolled back, the partly
 * filled row is deleted, OK is clicked and the exception is rethrown. Static helpers map
 * OBTN-bound matrix columns, find the columns marked for refresh in CSHS and list batch field
 * names.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MessageBoxes;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools.Converters.DateConverter;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Generators.SerialNumberGenerator;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling.Forms.BatchGeneratorForm;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Application = SAPbouiCOM.Application;
using Exception = System.Exception;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Expects a form with items "43", "3" and "1" and data source "SBDR". Clicking a row in
        /// matrix 43 is what makes matrix 3 show that row's serials.
        /// </summary>
        private void StartClickingSerial(List<BatchGenerateItem> lst, Form frm)
        {
            ProgressBarManager PrBr = null;

            Items items = frm.Items;

            Matrix dtlGoodsMtx = ((Matrix)items.Item("43").Specific);

            DBDataSource dtlGoodReceiptDataSource = frm.DataSources.DBDataSources.Item("SBDR");

            Item okBtn = items.Item("1");

            Matrix mtx = ((Matrix)items.Item("3").Specific);

            try
            {
                // Matrix cells are 1-based and data source offsets are 0-based, so row i is
                // clicked as i + 1 but read at offset i.
                for (int i = 0; i < dtlGoodsMtx.RowCount; i++)
                {
                    dtlGoodsMtx.Columns.Item("0").Cells.Item(i + 1).Click();

                    string ItemCode = dtlGoodReceiptDataSource.GetValue("ItemCode", i).Trim();

                    double DocQty = DoubleConverter.Converter.Convert(dtlGoodReceiptDataSource.GetValue("DocQuan", i).Trim());

                    double TotalCreated = DoubleConverter.Converter.Convert(dtlGoodReceiptDataSource.GetValue("TotalCreat", i).Trim());

                    // Rows that are already fully created are skipped. For example, DocQty 10 with
                    // TotalCreated 4 leaves 6 serials to generate.
                    if (DocQty - TotalCreated > 0)
                    {
                        double numInBuy = ItemUtils.GetPurchaseBoxQty(string.Empty, ItemCode);

                        // A row matches only if Quantity times the purchase box quantity equals
                        // DocQty exactly. For example, Quantity 2 with a box quantity of 5 matches
                        // DocQty 10. Rows with no match get no serials and no OK click.
                        BatchGenerateItem item = lst.FirstOrDefault(p => p.ItemCode == ItemCode && p.Quantity * numInBuy == DocQty);

                        if (item != null)
                        {
                            int serialStart;
                            int serialEnd;
                            int serialNext;

                            List<SerialInformation> sn = SerialNumberGenerator.GenerateSerials("", ItemCode, item.Classification, (int)(DocQty - TotalCreated), out serialStart, out serialEnd, out serialNext, "", "");

                            if (PrBr == null)
                                PrBr = new ProgressBarManager(Core.Connection.ConnectionHolder.Application, string.Format(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GeneratingSerials"), 0, sn.Count), 10);

                            // Sets the progress step to one tenth of the serial count, but never
                            // below 1, so the modulo below never divides by zero. For example, 25
                            // serials give a step of 2, and 5 serials give a step of 1.
                            int pos = sn.Count / 10;
                            pos = pos < 1 ? 1 : pos;

                            // Runs once per missing unit and reads sn[x], so it relies on the
                            // generator returning at least that many serials.
                            for (int x = 0; x < DocQty - TotalCreated; x++)
                            {
                                EditText ediText = null;
                                EditText ediText2 = null;
                                EditText ediText3 = null;
                                try
                                {
                                    if ((x + 1) % pos == 0)
                                    {
                                        PrBr.SetText(string.Format(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GeneratingSerials"), x + 1, sn.Count));
                                        PrBr.NextPosition();
                                    }

                                    // Always writes into the current last row. Entering values
                                    // there is expected to make the form add a new empty row for
                                    // the next serial.
                                    int col = mtx.RowCount;

                                    ediText = (mtx.GetCellSpecific("1", col) as EditText);
                                    ediText.Value = sn[x].ManufacturingSerialNumber;
                                    ediText2 = (mtx.GetCellSpecific("54", col) as EditText);
                                    ediText2.Value = sn[x].SerialNumber;
                                    ediText3 = (mtx.GetCellSpecific("53", col) as EditText);
                                    ediText3.Value = sn[x].LotNumber;

                                    // Every 1000 rows the form is briefly unfrozen and frozen
                                    // again, so it can redraw during long fills.
                                    if (col % 1000 == 0)
                                    {
                                        frm.Freeze(false);
                                        frm.Freeze(true);
                                    }

                                    Memory.ReleaseComObject(ediText3, ediText2, ediText);
                                }
                                catch (Exception)
                                {
                                    // The counters are rolled back only if the generator reported
                                    // any of them. Each one is reduced by x, the number of serials
                                    // already written in this loop.
                                    if (serialStart > 0 || serialEnd > 0 || serialNext > 0)
                                        SerialNumberGenerator.RollbackSerialCounters("", ItemCode, serialStart - x, serialEnd - x, serialNext - x);

                                    // If the first cell was already set, a new empty row has been
                                    // added after it, so the half-filled row is RowCount - 1.
                                    // Otherwise the last row itself is removed.
                                    if (ediText != null && !string.IsNullOrEmpty(ediText.Value))
                                        mtx.DeleteRow(mtx.RowCount - 1);
                                    else
                                        mtx.DeleteRow(mtx.RowCount);

                                    // Confirms the form with the rows written so far before the
                                    // exception goes up to the caller.
                                    okBtn.Click();

                                    throw;
                                }
                            }

                            okBtn.Click();
                        }
                    }
                }
            }
            finally
            {
                // PrBr stays null when no row produced serials.
                if (PrBr != null)
                {
                    PrBr.Stop();
                    PrBr.Dispose();
                }

                Memory.ReleaseComObject(mtx, okBtn, dtlGoodReceiptDataSource, dtlGoodsMtx, items);
            }
        }

        #region helper methods

        /// <summary>
        /// Maps each DataBind alias to its column UniqueID, but only for columns bound to table
        /// OBTN. A duplicate alias would make Dictionary.Add throw.
        /// </summary>
        internal static Dictionary<string, string> ObtainColumnInformations(Matrix mtx)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (var col in mtx.Columns)
            {
                Column colu = col as Column;

                if (colu.DataBind.TableName == "OBTN")
                    dic.Add(colu.DataBind.Alias, colu.UniqueID);
            }
            return dic;
        }

        /// <summary>
        /// Queries CSHS for this form and item, with Refresh = 'Y' and ColID among the given column
        /// ids. It turns each returned ColID back into its alias with a case-insensitive match and
        /// drops ids that match no alias.
        /// </summary>
        internal static List<string> FMSColumnInformation(string formId, string itemId, Dictionary<string, string> columnIds)
        {
            List<string> lst = new List<string>();
            using (QueryManager qm = new QueryManager())
            {
                qm.SimpleTableName = "CSHS";
                qm.SetSimpleResultFields("ColID");
                qm.SetSimpleWhereFields("FormID", "ItemID", "Refresh", "ColID");

                using (CTRecordset results = qm.ExecuteSimpleParameters("",
                    formId, itemId, "Y", QueryManager.GenerateSqlInStatment(columnIds.Values.AsEnumerable())))
                {
                    for (int l = 0; l < results.RecordCount; l++)
                    {
                        string colId = results.Fields.Item("ColID").Value;
                        var temp = columnIds.Where(x => x.Value.Equals(colId, System.StringComparison.OrdinalIgnoreCase)).Select(x => x.Key).FirstOrDefault();
                        if (temp != null)
                            lst.Add(temp);
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Returns a new array on each call, so a caller can change its copy without affecting
        /// later calls.
        /// </summary>
        internal static string[] GetBatchColumns()
        {
            return new string[]
            {
                "DistNumber"
                ,"Quantity" 
                ,"Status" 
                ,"ExpDate"
                ,"U_ConsDate"
                ,"U_InDate"
                ,"U_SupNumber"
                ,"U_LstInDate"
                ,"U_NxtInDate"
                ,"U_WCoDate"
                ,"U_WExDate"
                ,"U_ExpiryTime"
                ,"U_QCStatus"
                ,"U_RevisionDesc"
                ,"U_Revision"
                ,"U_Origin"
                ,"U_BestBefDate"
            };
        }

        /// <summary>
        /// DateTime.MinValue and DateTime.MaxValue stand for no date and give an empty string. Any
        /// other date is written as a four-digit year, then a two-digit month and a two-digit day,
        /// with no separators.
        /// </summary>
        private string GetUIDateString(DateTime date)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue)
                return string.Empty;
            else
                return date.ToString("yyyyMMdd");
        }

        #endregion
    }
}
