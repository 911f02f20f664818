/*
 * Fills batch or serial number tables on the license plate form, and sizes the form's "resRect"
 * rectangle. A click after the event in column col_f of the Items matrix loads the plate document
 * from the form and picks the clicked line. The line's managing type then selects which data table
 * is refilled from the matching form DB data source, keeping only rows that carry the plate code
 * and line code. Form load builds a RectangleResizer from the form XML's default size, and later
 * resize events use it. The isFormResizedForInitialization flag is shared by the constructor, load
 * and resize handlers so that the first resize after each is skipped.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    [Log(AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.Custom.LicensePlate.*")]
    internal class LicensePlateEventHandler : ApplicationItemEvent
    {
        public LicensePlateEventHandler()
        {
            // Set here so the first resize event after construction does not resize;
            // OnFormResizeAfter clears it.
            isFormResizedForInitialization = true;
        }

       
        private void Application_LayoutKeyEvent(ref LayoutKeyInfo eventInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
            // Forces layout key "1" and leaves BubbleEvent true so default processing still runs.
            eventInfo.LayoutKey = "1";
        }


        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("Items") && itemEvent.ColUID.Equals("col_f"))
            {
                var form                    = itemEvent.CurrentForm;
                try
                {
                    // The finally block unfreezes the form on every exit, including the early
                    // returns and any exception from loading or reading values.
                    form.Freeze(true);
                    var licencePlate            = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.LicencePlateControl) as ILicencePlate;
                    licencePlate.LoadFromForm(form);
                    var row = itemEvent.Row;
                    // The clicked row maps to line row-1, so clicking row 3 selects line index 2;
                    // a row of 0 or less ends here.
                    if (row <= 0) return;
                    licencePlate.Items.SetCurrentLine(row-1);
                    // An empty item code, an empty plate code or a zero line code each stops
                    // processing before any data table is cleared.
                    if (string.IsNullOrEmpty(licencePlate.Items.U_ItemCode)) return;
                    var lplCode = licencePlate.U_LplCode;
                    if (string.IsNullOrEmpty(lplCode)) return;
                    var lplItmsCode = licencePlate.Items.U_LplItmsCode;
                    if (lplItmsCode == 0) return;
                    var manageType = licencePlate.Items.U_MngType;
                    RetrieveItemData(form, lplCode, lplItmsCode, manageType);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        private void RetrieveItemData(Form form, string lplCode, int lplItmsCode, string manageType)
        {
            // "None" returns before the tables are cleared, so rows already shown stay as they
            // were.
            if (manageType == "None") return;
            var batchNumber = form.Items.Item("batchNum");
            var serialNumber = form.Items.Item("serialNum");
            var batchDataTable = form.DataSources.DataTables.Item("BatchNumbers");
            // Both tables are cleared for any other type, so a type that is neither "BatchNumbers"
            // nor "SerialNumbers" leaves both empty.
            batchDataTable.Rows.Clear();
            var serialDataTable = form.DataSources.DataTables.Item("SerialNumbers");
            serialDataTable.Rows.Clear();
            if (manageType == "BatchNumbers")
            {
                var dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL2");
                GetBatchData(lplCode, lplItmsCode, batchDataTable, dbDataSource);
                // GetBatchData adds no rows only when the source is empty, so this keeps one blank
                // row in that case.
                if (batchDataTable.Rows.Count == 0)
                    batchDataTable.Rows.Add();
            }

            if (manageType == "SerialNumbers")
            {
                var dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL3");
                GetSerialData(lplCode, lplItmsCode, serialDataTable, dbDataSource);
                // Same guard as for batches: an empty source would otherwise leave the serial
                // table with no rows.
                if (serialDataTable.Rows.Count == 0)
                    serialDataTable.Rows.Add();
            }


        }

        private void GetSerialData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            // Scans every source row and copies matches to consecutive table rows via rowIdx. For
            // example, matches at source rows 1 and 3 land at table rows 0 and 1.
            var size = db.Size;
            if(size==0)
                return;
            var rowIdx = 0;
            for (var i = 0; i < size; i++)
            {
                var code = db.GetValue("U_LplCode", i);
                // Convert.ToInt32 throws FormatException on a non-numeric value, and that aborts
                // the whole fill.
                var itemsCode = Convert.ToInt32(db.GetValue("U_LplItmsCode", i));
                if (code == lplCode && itemsCode == lplItmsCode)
                {
                    dataTable.Rows.Add();
                    dataTable.SetValue("U_LplCode", rowIdx, code);
                    dataTable.SetValue("U_LplItmsCode", rowIdx, itemsCode);
                    var serial = db.GetValue("U_LplSerialNumCode", i);
                    dataTable.SetValue("U_LplSerialNumCode", rowIdx, serial);
                    var sysNum = db.GetValue("U_SnSysNumber", i);
                    dataTable.SetValue("U_SnSysNumber", rowIdx, sysNum);
                    var lot = db.GetValue("U_SnLotNumber", i);
                    // Lot, distribution and manufacturer values are written only when non-empty;
                    // otherwise the column keeps the new row's value.
                    if(!string.IsNullOrEmpty(lot))
                        dataTable.SetValue("U_SnLotNumber", rowIdx, lot);
                    var dist = db.GetValue("U_SnDistNumber", i);
                    if(!string.IsNullOrEmpty(dist))
                        dataTable.SetValue("U_SnDistNumber", rowIdx, dist);
                    var mfr = db.GetValue("U_SnMnfSerial", i);
                    if(!string.IsNullOrEmpty(mfr))
                        dataTable.SetValue("U_SnMnfSerial", rowIdx, mfr);
                    rowIdx++;
                }
            }

            // A trailing blank row follows whenever the source has rows, even if none matched, so
            // two matches give three table rows.
            dataTable.Rows.Add();
        }

        /// <summary>
        /// Uses the same filtering and row numbering as GetSerialData, but writes batch code,
        /// distribution number and quantity without checking for empty values.
        /// </summary>
        private void GetBatchData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            var size = db.Size;
            if(size==0)
                return;
            var rowIdx = 0;
            for (var i = 0; i < size; i++)
            {
                var code = db.GetValue("U_LplCode", i);
                var itemsCode = Convert.ToInt32(db.GetValue("U_LplItmsCode", i));
                if (code == lplCode && itemsCode == lplItmsCode)
                {
                    dataTable.Rows.Add();
                    dataTable.SetValue("U_LplCode", rowIdx, code);
                    dataTable.SetValue("U_LplItmsCode", rowIdx, itemsCode);
                    var number = db.GetValue("U_LplBatchNumCode", i);
                    dataTable.SetValue("U_LplBatchNumCode", rowIdx, number);
                    var dist = db.GetValue("U_BnDistNumber", i);
                    dataTable.SetValue("U_BnDistNumber", rowIdx, dist);
                    var qty = db.GetValue("U_Qty", i);
                    dataTable.SetValue("U_Qty", rowIdx, qty);
                    rowIdx++;
                }
            }

            // Adds the same trailing blank row as in the serial case.
            dataTable.Rows.Add();
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reads the default height and width for the "DORBEFEN_LicPlate_" prefix from the
                // form XML under the current working directory.
                var defHeigth = RectangleResizer.GetDefaultHeight(
                    Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\LicensePlate\\DORBEFEN_LicensePlateForm.xml","DORBEFEN_LicPlate_");
                var defWidth = RectangleResizer.GetDefaultWidth(
                    Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\LicensePlate\\DORBEFEN_LicensePlateForm.xml","DORBEFEN_LicPlate_");

                // A zero from either read, or any exception, falls back to 700 and 690, passed in
                // the same order as height and width.
                if (defHeigth == 0 || defWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(700, 690);
                }
            else {
                    rectangleResizer = new RectangleResizer(defHeigth, defWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(700, 690);
            }
            // Re-armed so that the resize event following the load is skipped.
            isFormResizedForInitialization = true;
        }

        /// <summary>
        /// obsluga zdarzenia zmiany rozmiaru formularza
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only in the after phase with the flag clear, and relies on OnFormLoadAfter
            // having created rectangleResizer.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "resRect");
            }

            // Cleared on every call, so only the one resize right after construction or load is
            // skipped.
            isFormResizedForInitialization = false;
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }



        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler only reacts to forms of type "DORBEFEN_LicPlate".
            var result = itemEvent.FormTypeEx.Equals("DORBEFEN_LicPlate");

            // string.Equals is ordinal and case-sensitive, so a differing case or a suffixed form
            // type is not handled.
            return result;
        }


    }
}
