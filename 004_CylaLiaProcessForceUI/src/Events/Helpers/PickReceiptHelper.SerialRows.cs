/*
 * Copies serial and batch details from rows of a serial-number data table onto a pick receipt's
 * picked items, and opens the bill of materials for a selected pick line.
 * SerialNumberIsRowFilledAndNotReceipted decides whether a row holds anything to process.
 * SetValuesForSerialNumber copies one row's dates, location, notes and revision onto a picked item
 * and, when a bin is given, ties a bin allocation to that item's line number. OpenBom works from
 * the pick receipt object stored for the form under "pOrderUdo".
 */
using System;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI.DBDatasource;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Forms.Menus;
using CylaLia.ProcessForce.API.UI.ChooseForms;
using CylaLia.ProcessForce.API.UI.Forms.PickReceiptResultForms;
using CylaLia.ProcessForce.API.UI.ActionManagers.PickList;
using PostSharp.Patterns.Diagnostics;
using DataTable = SAPbouiCOM.DataTable;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickReceiptHelper
    {
        private static bool
            SerialNumberIsRowFilledAndNotReceipted(DataTable dtSerials,
                                                   int rowIndex) // a row counts when any serial number field is filled
        {
            // A row marked "Y" in Receipted is rejected even when its serial fields are filled;
            // for example, Receipted "N", BatchId empty and ManSerial "A1" gives true.
            if (dtSerials.GetValue("Receipted", rowIndex) == "Y") return false;
            string BatchSerialNumber = dtSerials.GetValue("BatchId", rowIndex);
            string ManualSerialNumber = dtSerials.GetValue("ManSerial", rowIndex);
            string InternalSerialNumber = dtSerials.GetValue("IntSerial", rowIndex);

            return !string.IsNullOrEmpty(BatchSerialNumber) || !string.IsNullOrEmpty(ManualSerialNumber) ||
                   !string.IsNullOrEmpty(InternalSerialNumber);
        }

        private static void SetValuesForSerialNumber(IPickReceiptPickedItems PickedItem, DataTable dtSerials,
                                                     int rowIndex, IPickReceipt pickReceipt)
        {
            string BatchSerialNumber = dtSerials.GetValue("BatchId", rowIndex);
            string ManualSerialNumber = dtSerials.GetValue("ManSerial", rowIndex);
            string InternalSerialNumber = dtSerials.GetValue("IntSerial", rowIndex);

            // This is the same emptiness test as the row check, but Receipted is not looked at
            // here; with all three fields empty, neither the picked item nor the bin allocations
            // are touched.
            if (string.IsNullOrEmpty(BatchSerialNumber) && string.IsNullOrEmpty(ManualSerialNumber) &&
                string.IsNullOrEmpty(InternalSerialNumber))
            {
                return;
            }

            object BatchExpiryDate = dtSerials.GetValue("ExpDate", rowIndex);
            string BatchLocation = dtSerials.GetValue("Location", rowIndex);
            object BatchManufacturerSerialNumber = dtSerials.GetValue("ManDate", rowIndex);
            string BatchNotes = dtSerials.GetValue("Notes", rowIndex);
            object BatchReceptionDate = dtSerials.GetValue("RecDate", rowIndex);
            object BatchWarEndDate = dtSerials.GetValue("WarEDate", rowIndex);
            object BatchWarStartDate = dtSerials.GetValue("WarSDate", rowIndex);
            dynamic BatchBinAbsEntry = dtSerials.GetValue("BinAbs", rowIndex);
            string BatchRevisionCode = dtSerials.GetValue("RevCode", rowIndex);

            // Date cells are read as object and copied only when they hold a DateTime, so a cell
            // with no date leaves the picked item's current date unchanged.
            if (BatchExpiryDate is DateTime)
                PickedItem.U_BnExpDate = (DateTime)BatchExpiryDate;
            if (BatchManufacturerSerialNumber is DateTime)
                PickedItem.U_BnMnfDate = (DateTime)BatchManufacturerSerialNumber;
            if (BatchReceptionDate is DateTime)
                PickedItem.U_BnInDate = (DateTime)BatchReceptionDate;
            if (BatchWarEndDate is DateTime)
                PickedItem.U_BnWExpDate = (DateTime)BatchWarEndDate;
            if (BatchWarStartDate is DateTime)
                PickedItem.U_BnWConsDate = (DateTime)BatchWarStartDate;
            // Unlike the dates, these text fields are assigned whatever the table returned, so an
            // empty cell overwrites an existing value.
            PickedItem.U_SnLotNumber = BatchSerialNumber;
            PickedItem.U_SnDistNumber = InternalSerialNumber;
            PickedItem.U_Location = BatchLocation;
            PickedItem.U_SnMnfNumber = ManualSerialNumber;
            PickedItem.U_BnNotes = BatchNotes;
            PickedItem.U_Revision = BatchRevisionCode;
            // BinAbs is read as dynamic, so this comparison is resolved at runtime; a value of
            // zero or less skips the bin step entirely.
            if (BatchBinAbsEntry > 0)
            {
                // Allocations are matched to the picked item through U_SnAndBnLine equal to its
                // U_LineNum, and only the first match is updated.
                IPickReceiptBinAllocations BinAllocation = pickReceipt.BinAllocations.Where(b => b.U_SnAndBnLine == PickedItem.U_LineNum).FirstOrDefault();
                if (BinAllocation == null)
                {
                    // The cursor moves to the last allocation line, and a new line is added first
                    // if that one is filled, so the new values go to an empty line instead of
                    // overwriting an existing allocation; each new allocation gets quantity 1.
                    pickReceipt.BinAllocations.SetCurrentLine(pickReceipt.BinAllocations.Count - 1);
                    if (((PickReceiptBinAllocations)pickReceipt.BinAllocations).IsRowFilled())
                        pickReceipt.BinAllocations.Add();
                    pickReceipt.BinAllocations.U_BinAbsEntry = BatchBinAbsEntry;
                    pickReceipt.BinAllocations.U_Quantity = 1;
                    pickReceipt.BinAllocations.U_SnAndBnLine = PickedItem.U_LineNum;
                    pickReceipt.BinAllocations.Add();
                }
                else
                {
                    BinAllocation.U_BinAbsEntry = BatchBinAbsEntry;
                }
            }
        }

        /// <summary>
        /// Returns true only when a required item with the selected row's LineNum exists and a bill
        /// of materials exists for its item code and revision, and the bill of materials is opened
        /// only then.
        /// </summary>
        public static bool OpenBom(Form frm, int selectedRow)
        {
            bool result = false;
            DataTable dtPick = frm.DataSources.DataTables.Item("dtPickItms");
            // The grid row index is turned into a LineNum, which is the key that links pick rows
            // to required items.
            int lineNum = dtPick.GetValue("LineNum", selectedRow);
            IPickReceipt pickReceipt = (IPickReceipt)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
            IPickReceiptRequiredItems ri = pickReceipt.RequiredItems.Where(r => r.U_LineNum == lineNum).FirstOrDefault();
            if (ri != null)
            {
                result = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.BillOfMaterialExists(string.Empty, ri.U_ItemCode, ri.U_RevisionCode, false);
                if (result)
                {
                    FormOpener.OpenBillOfMaterials(ri.U_ItemCode, ri.U_RevisionCode, false);
                }
            }
            return result;
        }
    }
}
