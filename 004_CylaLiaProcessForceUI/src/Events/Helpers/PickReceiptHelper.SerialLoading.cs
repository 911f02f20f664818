/*
 * Fills the serial-number screen of a pick receipt. One routine lists the receipt's serial-managed
 * required items in the dtPickItms grid and selects the row for a chosen required-item index.
 * Another loads the picked serial records for a chosen grid row into dtSerials. Serial rows are
 * not added one at a time: each record becomes a Row XML fragment built by GetDataTableRowXml and
 * GetDataTableCellXml, all fragments are spliced into the table's own serialized XML, and the
 * result is loaded with a single LoadFromXML call. Both routines freeze the form while they work
 * and unfreeze it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using Memory = CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickReceiptHelper
    {
        /// <summary>
        /// selectedLine is an index into udo.RequiredItems, not into the grid, so it is translated
        /// to a data-table row before the grid row is clicked.
        /// </summary>
        private static void CopyPickItemsToSerialCreatorForm(Form frm, IPickReceipt udo,
            int selectedLine)
        {

            frm.Freeze(true);

            try
            {
                DataTable dtItms = frm.DataSources.DataTables.Item("dtPickItms");
                Grid grdItms = frm.Items.Item("grdItms").Specific as Grid;
                grdItms.RowHeaders.TitleObject.Caption = "#";

                dtItms.Rows.Clear();

                // i counts every required item, including blank and non-serial ones, so it stays
                // aligned with selectedLine; selectedDataRow counts only the rows actually added
                // to the grid.
                var i = 0;
                var selectedDataRow = 0;

                bool isSet = false;
                var availableRevisions = ItemUtils.GetRevisionNames(udo.RequiredItems.Select(x => Tuple.Create(x.U_ItemCode, x.U_RevisionCode)).Distinct(), "");
                foreach (var reqItem in udo.RequiredItems)
                {
                    // A line with no item code gets no grid row but still advances i.
                    if (string.IsNullOrEmpty(reqItem.U_ItemCode))
                    {
                        i++;
                        continue;
                    }

                    // Only items whose manage type is "S" get a grid row; the first branch is
                    // deliberately empty.
                    if (CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(String.Empty, reqItem.U_ItemCode) != "S")
                    {
                    }
                    else
                    {
                        dtItms.Rows.Add(1);
                        var currentRow = dtItms.Rows.Count - 1;
                        dtItms.SetValue("DocNum", currentRow, udo.DocNum);
                        dtItms.SetValue("ItemCode", currentRow, reqItem.U_ItemCode);
                        dtItms.SetValue("ItemName", currentRow, CylaLia.Core.DI.Tools.ItemUtils.GetItemName(String.Empty, reqItem.U_ItemCode));
                        dtItms.SetValue("ItemRev", currentRow, ItemUtils.GetRevisionName(availableRevisions, reqItem.U_ItemCode, reqItem.U_RevisionCode));
                        dtItms.SetValue("WhsCode", currentRow, reqItem.U_DstWhsCode);
                        dtItms.SetValue("AvailableQty", currentRow, reqItem.U_PlannedQty);
                        dtItms.SetValue("ReciptedQty", currentRow, reqItem.U_ReceiptedQty);
                        dtItms.SetValue("CreatedQty", currentRow, reqItem.U_PickedQty);
                        dtItms.SetValue("LineNum", currentRow, reqItem.U_LineNum);

                        // Example: items [A serial, B non-serial, C serial] with selectedLine 2. A
                        // at i=0 raises selectedDataRow to 1, B adds nothing, and C at i=2 sets
                        // isSet, leaving selectedDataRow at 1, which is C's data row.
                        if (!isSet && i != selectedLine)
                        {
                            selectedDataRow++;
                        }
                        else
                        {
                            isSet = true;
                        }
                    }
                    i++;
                }

                // If selectedLine never matched a serial row, selectedDataRow ends equal to
                // Rows.Count and no row is clicked.
                if (selectedDataRow > -1 && selectedDataRow < dtItms.Rows.Count)
                    grdItms.Columns.Item(0).Click(selectedDataRow, false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public static void LoadSerialsForSelectedLine(Form frm, int selectedRow)
        {
            Grid grdSerials = (Grid)frm.Items.Item("grdSerials").Specific;
            DataTable dtPickedItems = frm.DataSources.DataTables.Item("dtPickItms");
            DataTable dtSerials = frm.DataSources.DataTables.Item("dtSerials");
            var cSettings = grdSerials.CommonSetting;
            ProgressBarManager mgr = null;
            try
            {
                frm.Freeze(true);
                RowHeaders rowHeaders = grdSerials.RowHeaders;
                ColumnTitle titleObject = rowHeaders.TitleObject;
                titleObject.Caption = "#";
                Memory.ReleaseComObject(titleObject);
                Memory.ReleaseComObject(rowHeaders);
                // The selected grid row supplies the required-item LineNum used below to find the
                // matching required item and its picked serials.
                int lineNum = dtPickedItems.GetValue("LineNum", selectedRow);
                double createdQty = dtPickedItems.GetValue("CreatedQty", selectedRow);

                dtSerials.Rows.Clear();
                var receiptedQty = 0.0;
                IPickReceipt pickReceipt = FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");

                bool enableBin = false;
                string defaultBinCode = string.Empty;
                int defaultBinAbsEntry = 0;
                    
                // The table is serialized while empty, so its Rows element is self-closing. It is
                // swapped for a {0} placeholder that string.Format later fills with the generated
                // Row fragments.
                string serXml = dtSerials.SerializeAsXML(BoDataTableXmlSelect.dxs_All);
                serXml = serXml.Replace(@"<Rows/>", "<Rows>\n {0} </Rows>");

                var serBuilder = new System.Text.StringBuilder();

                var lockedRows = new List<int>();

                // When no required item has this LineNum, no rows are built, rowCount stays 0 and
                // no progress bar is created.
                var reqItem = pickReceipt.RequiredItems.FirstOrDefault(r => r.U_LineNum == lineNum);
                int rowCount = 0;
                if (reqItem != null)
                {
                    // Picked items belong to the required line through U_ReqItmLn, and only rows
                    // that report themselves as filled are loaded.
                    var serialNumbers = pickReceipt.PickedItems.Where(pi => pi.U_ReqItmLn == reqItem.U_LineNum && (pi as PickReceiptPickedItems).IsRowFilled()).ToList();
                    rowCount = serialNumbers.Count();

                    mgr = new ProgressBarManager(ConnectionHolder.Application, String.Format(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_LoadingSerials"), 0, rowCount), 10);

                    enableBin = CylaLia.Core.DI.Tools.ItemUtils.CkeckBinEbabledWarehouse(String.Empty, reqItem.U_DstWhsCode);

                    if (enableBin)
                    {
                        defaultBinAbsEntry = CylaLia.Core.DI.Tools.ItemUtils.GetDefaultItemBinLocationForWarehouse(String.Empty, reqItem.U_DstWhsCode, reqItem.U_ItemCode);
                        if (defaultBinAbsEntry > 0)
                            defaultBinCode = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "OBIN", "BinCode", "AbsEntry", defaultBinAbsEntry);
                    }
                    // Progress is reported about ten times. Example: 25 serials give a step of 2,
                    // so the text updates after entries 2, 4 and so on; with fewer than 10 serials
                    // the step becomes 1 and it updates after every entry.
                    var panelStep = rowCount/10 ;
                    panelStep = panelStep < 1 ? (1) : panelStep;//Divide by zero guard
                    var availableRevisions = ItemUtils.GetRevisionNames(serialNumbers.Select(x => Tuple.Create(x.U_ItemCode, x.U_Revision)).Distinct(), "");

                    // entryNumber also advances for skipped entries; it is written as the row's
                    // LineNum and used as the index of locked rows.
                    var entryNumber = -1;
                    foreach (var serialNumber in serialNumbers)
                    {
                        entryNumber++;
                        // Entries with no lot, manufacturer or distribution number produce no row.
                        if (string.IsNullOrEmpty(serialNumber.U_SnLotNumber) &&
                            string.IsNullOrEmpty(serialNumber.U_SnMnfNumber) &&
                            string.IsNullOrEmpty(serialNumber.U_SnDistNumber))
                        {
                            continue;
                        }

                        // Every 500 entries, queued timer messages are removed from the
                        // application's message queue.
                        if (entryNumber%500 == 0)
                        {
                            ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER, true);
                        }
                        // The bin allocation is matched to the picked item through U_SnAndBnLine;
                        // if none matches, the row falls back to the default bin code.
                        var allocation = pickReceipt.BinAllocations.Where(b => b.U_SnAndBnLine == serialNumber.U_LineNum).FirstOrDefault(); 

                        serBuilder.Append(GetDataTableRowXml(serialNumber, enableBin, defaultBinCode, defaultBinAbsEntry, entryNumber ,allocation, availableRevisions));


                        if ((entryNumber + 1) % panelStep == 0)
                        {
                            mgr.SetText(String.Format(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_LoadingSerials"), entryNumber + 1, rowCount));
                            mgr.NextPosition();
                        }

                        receiptedQty++;

                        // Serials already marked as receipted are collected here so their grid
                        // rows can be made read-only after loading.
                        if (serialNumber.U_Receipted == "Y")
                            lockedRows.Add(entryNumber);
                    }

                }

                serXml = string.Format(serXml, serBuilder.ToString());
                dtSerials.LoadFromXML(serXml);

                // When the loaded row count equals rowCount, one blank row is added; with no
                // matching required item this leaves a single empty row.
                if (dtSerials.Rows.Count == rowCount)
                {
                    dtSerials.Rows.Add(1);
                }

                foreach (var lockedRow in lockedRows)
                {
                    // CommonSetting counts rows from 1, so the zero-based entry number is shifted
                    // by one.
                    cSettings.SetRowEditable(lockedRow+1, false);
                }

                ((EditTextColumn) grdSerials.Columns.Item("BinCode")).ChooseFromListUID = "CFL_Bin";
                ((EditTextColumn) grdSerials.Columns.Item("BinCode")).ChooseFromListAlias = "BinCode";
                UITools.AddYellowArrowToGrid(grdSerials, "BinCode", "4");

                var columns = grdSerials.Columns;
                columns.Item("RowsHeader").Editable = false;
                columns.Item("LineNum").Visible = false;
                columns.Item("Receipted").Visible = false;


                Memory.ReleaseComObject(columns);
                // The allocation buttons are enabled only when the destination warehouse of the
                // required item uses bins.
                frm.Items.Item("btnAlloc").Enabled = enableBin;
                frm.Items.Item("btnClAlloc").Enabled = enableBin;
            }
            finally
            {
                // mgr is still null when no required item matched, so it is stopped and disposed
                // only if it was created.
                if (mgr != null)
                {
                    mgr.Stop();
                    mgr.Dispose();
                }
                frm.Freeze(false);
                Memory.ReleaseComObject(grdSerials);
                Memory.ReleaseComObject(dtPickedItems);
                Memory.ReleaseComObject(dtSerials);
                Memory.ReleaseComObject(cSettings);
            }

        }

        /// <summary>
        /// Builds one Row element for dtSerials. The lineNum parameter receives the caller's
        /// entryNumber, not a document line number.
        /// </summary>
        private static string GetDataTableRowXml(IPickReceiptPickedItems serialNumbers, bool enableBin, string defaultBinCode, int defaultBinAbsEntry, int lineNum, IPickReceiptBinAllocations bin, IEnumerable<Tuple<string, string, string>> revisionCodes)
        {
            StringBuilder serBuilder = new StringBuilder(@"<Row>");

            serBuilder.Append(GetDataTableCellXml("IntSerial",
                !string.IsNullOrEmpty(serialNumbers.U_SnDistNumber)
                    ? serialNumbers.U_SnDistNumber
                    : ""));
            serBuilder.Append(GetDataTableCellXml("BatchId",
                !string.IsNullOrEmpty(serialNumbers.U_SnLotNumber) ? serialNumbers.U_SnLotNumber : ""));
            serBuilder.Append(GetDataTableCellXml("ManSerial",
                !string.IsNullOrEmpty(serialNumbers.U_SnMnfNumber) ? serialNumbers.U_SnMnfNumber : ""));
            // BinAbs always takes the warehouse default entry, while BinCode prefers the code from
            // the matched allocation and falls back to the default code. Both are empty or 0 when
            // bins are disabled.
            serBuilder.Append(GetDataTableCellXml("BinAbs", enableBin ? (object) defaultBinAbsEntry : 0));
            serBuilder.Append(GetDataTableCellXml("BinCode", enableBin ? bin?.BinCode ?? defaultBinCode : ""));
            serBuilder.Append(GetDataTableCellXml("RevCode",
                !string.IsNullOrEmpty(serialNumbers.U_Revision) ? serialNumbers.U_Revision : ""));
            serBuilder.Append(GetDataTableCellXml("RevName",
                !string.IsNullOrEmpty(serialNumbers.U_Revision) ? ItemUtils.GetRevisionName(revisionCodes,serialNumbers.U_ItemCode, serialNumbers.U_Revision) : ""));
            // A date equal to DateTime.MinValue is treated as unset, and its cell is left out of
            // the row XML entirely.
            if (serialNumbers.U_BnExpDate != DateTime.MinValue)
                serBuilder.Append(GetDataTableCellXml("ExpDate", DateAndTimeConversionsToolClass.GetDateStringFromDateTimeObject(serialNumbers.U_BnExpDate)));
            serBuilder.Append(GetDataTableCellXml("Location",
                !string.IsNullOrEmpty(serialNumbers.U_Location) ? serialNumbers.U_Location : ""));
            if (serialNumbers.U_BnMnfDate != DateTime.MinValue)
                serBuilder.Append(GetDataTableCellXml("ManDate", DateAndTimeConversionsToolClass.GetDateStringFromDateTimeObject(serialNumbers.U_BnMnfDate)));
            serBuilder.Append(GetDataTableCellXml("Notes",
                !string.IsNullOrEmpty(serialNumbers.U_BnNotes) ? serialNumbers.U_BnNotes : ""));
            if (serialNumbers.U_BnInDate != DateTime.MinValue)
                serBuilder.Append(GetDataTableCellXml("RecDate", DateAndTimeConversionsToolClass.GetDateStringFromDateTimeObject(serialNumbers.U_BnInDate)));
            if (serialNumbers.U_BnWConsDate != DateTime.MinValue)
                serBuilder.Append(GetDataTableCellXml("WarSDate", DateAndTimeConversionsToolClass.GetDateStringFromDateTimeObject(serialNumbers.U_BnWConsDate)));
            if (serialNumbers.U_BnWExpDate != DateTime.MinValue)
                serBuilder.Append(GetDataTableCellXml("WarEDate", DateAndTimeConversionsToolClass.GetDateStringFromDateTimeObject(serialNumbers.U_BnWExpDate)));
            serBuilder.Append(GetDataTableCellXml("LineNum", lineNum));
            serBuilder.Append(GetDataTableCellXml("Receipted", serialNumbers.U_Receipted));


            // Each user-defined field becomes a cell named after the field; a field that throws
            // when read is silently omitted.
            foreach (var udfName in serialNumbers.UDFItems.getUDFNames())
            {
                try
                {
                    serBuilder.Append(GetDataTableCellXml(udfName, serialNumbers.UDFItems.Item(udfName).Value));
                }
                catch { }
            }
            
            serBuilder.Append("</Row>");

            return serBuilder.ToString();
        }

        private static string GetDataTableCellXml(string id, dynamic value)
        {
            // Convert.ToString turns a null value into an empty string. SecurityElement.Escape
            // encodes XML special characters such as ampersands and angle brackets, so free text
            // like notes cannot break the row XML.
            string text = Convert.ToString((object)value);
            return string.Format(CellTemplate, id.ToString(), SecurityElement.Escape(text));
        }


    }
}
