/*
 * Handles item events on forms of type "DORBEFEN_LicPlate". A click in column "col_f" of the
 * "Items" matrix loads the plate document from the form and finds the clicked line. For batch- or
 * serial-managed items, it then refills the "BatchNumbers" or "SerialNumbers" data table with the
 * matching rows from the "@DORBEFEN_LPL2" or "@DORBEFEN_LPL3" data source. Form load reads the
 * default size from the form's XML definition into a RectangleResizer, falling back to 700 by 690.
 * The isFormResizedForInitialization flag, set by the constructor and by form load, makes the next
 * resize event skip resizing, so only later resizes reposition the "resRect" rectangle.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using DataTable = SAPbouiCOM.DataTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    [LogDetails]
    internal class LicensePlateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Created in OnFormLoadAfter; OnFormResizeAfter relies on that having happened before it
        /// resizes.
        /// </summary>
        private RectangleResizer rectangleResizer;
        /// <summary>
        /// While true, the next resize event is treated as part of form creation and skipped;
        /// OnFormResizeAfter clears it on every call.
        /// </summary>
        private bool isFormResizedForInitialization;

        private void Application_LayoutKeyEvent(ref SAPbouiCOM.LayoutKeyInfo eventInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
            // Always answers a layout request with key "1" and lets the event continue.
            eventInfo.LayoutKey = "1";
        }
        public LicensePlateEventHandler() : base() { isFormResizedForInitialization = true; }
        
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

            if (itemEvent.ItemUID.Equals("Items") && itemEvent.ColUID.Equals("col_f"))
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    // Freezing stops repaints while the tables are rebuilt; the finally block
                    // unfreezes the form even if loading or the lookup throws.
                    form.Freeze(true);
                    // The document is created with an empty code and then loaded from the form's
                    // data before its lines are read.
                    var licensePlate = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicencePlate) as ILicencePlate;
                    licensePlate.LoadFromForm(form);
                    var currentRow = itemEvent.Row;
                    if (currentRow > 0)
                    {
                        licensePlate.Items.SetCurrentLine(currentRow - 1);
                        if (!string.IsNullOrEmpty(licensePlate.Items.U_ItemCode))
                        {
                            var lplCode = licensePlate.U_LplCode;
                            if (!string.IsNullOrEmpty(lplCode))
                            {
                                var lplItmCode = licensePlate.Items.U_LplItmsCode;
                                // Nothing is retrieved unless the line has an item code, the plate
                                // has a code and the line code is nonzero.
                                if (lplItmCode != 0)
                                {
                                    string manageType = licensePlate.Items.U_MngType;
                                    RetrieveItemData(form, lplCode, lplItmCode, manageType);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }

        }

        private void RetrieveItemData(Form form, string lplCode, int lplItmsCode, string manageType)
        {
            // "None" leaves both tables untouched; any other value clears both tables first, so a
            // value other than "BatchNumbers" or "SerialNumbers" leaves both grids empty.
            if (manageType == "None")
            {
                return;
            }

            var batchNumbersItem = form.Items.Item("batchNum");
            var serialNumbersItem = form.Items.Item("serialNum");
            DataTable batchNumberDataTable = form.DataSources.DataTables.Item("BatchNumbers");
            batchNumberDataTable.Rows.Clear();
            DataTable serialNumberDataTable = form.DataSources.DataTables.Item("SerialNumbers");
            serialNumberDataTable.Rows.Clear();

            if ( manageType == "BatchNumbers")
            {
                SAPbouiCOM.DBDataSource dbBatches = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL2");
                GetBatchData(lplCode, lplItmsCode, batchNumberDataTable, dbBatches);
                // GetBatchData adds no rows only when the data source is empty, so this blank row
                // keeps the grid from having zero rows; otherwise it already ends with one blank
                // row.
                if (batchNumberDataTable.Rows.Count == 0 )
                {
                    batchNumberDataTable.Rows.Add();
                }


            }
            if (manageType == "SerialNumbers")
            {
                SAPbouiCOM.DBDataSource dbSerials = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL3");
                GetSerialData(lplCode, lplItmsCode, serialNumberDataTable, dbSerials);
                if (serialNumberDataTable.Rows.Count == 0 )
                {
                    serialNumberDataTable.Rows.Add();
                }
            }
        }

        /// <summary>
        /// Scans every row of the given data source and copies those whose plate code and line code
        /// both match into consecutive table rows. The row index counts only copied rows: matches
        /// at source rows 0, 4 and 7 land in table rows 0, 1 and 2. Lot, distribution and
        /// manufacturer numbers are set only when non-empty.
        /// </summary>
        private void GetSerialData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            int dbSize = db.Size;
            if (dbSize == 0)
            {
                return;
            }

            int row = 0;
            for (int i = 0; i < dbSize; i++)
            {
                var dbLplCode = db.GetValue("U_LplCode", i);
                // A value that is not an integer string makes Convert.ToInt32 throw, which ends
                // the click handling after the form is unfrozen.
                var dbLplItmsCode = Convert.ToInt32(db.GetValue("U_LplItmsCode", i));
                if (dbLplCode == lplCode &&  dbLplItmsCode == lplItmsCode)
                {
                    dataTable.Rows.Add();
                    dataTable.SetValue("U_LplCode", row, dbLplCode);
                    dataTable.SetValue("U_LplItmsCode", row, dbLplItmsCode);
                    var lplSerialNumCode = db.GetValue("U_LplSerialNumCode", i);
                    dataTable.SetValue("U_LplSerialNumCode", row, lplSerialNumCode);
                    var snSysNumber = db.GetValue("U_SnSysNumber", i);
                    dataTable.SetValue("U_SnSysNumber", row, snSysNumber);
                    var snLotNumber = db.GetValue("U_SnLotNumber", i);
                    if (!string.IsNullOrEmpty(snLotNumber))
                    {
                        dataTable.SetValue("U_SnLotNumber", row, snLotNumber);
                    }
                    var snDistNumber = db.GetValue("U_SnDistNumber", i);
                    if (!string.IsNullOrEmpty(snDistNumber))
                    {
                        dataTable.SetValue("U_SnDistNumber", row, snDistNumber);
                    }
                    var snMnfSerial = db.GetValue("U_SnMnfSerial", i);
                    if (!string.IsNullOrEmpty(snMnfSerial))
                    {
                        dataTable.SetValue("U_SnMnfSerial", row, snMnfSerial);
                    }
                    row++;
                }
            }
            // A trailing blank row is appended after the matches even when none matched; two
            // matches give three rows.
            dataTable.Rows.Add();

        }

        /// <summary>
        /// Same scan and row numbering as GetSerialData, but it copies batch code, distribution
        /// number and quantity without checking for empty values, then appends one blank row.
        /// </summary>
        private void GetBatchData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            int dbSize = db.Size;
            if (dbSize == 0)
            {
                return;
            }

            int row = 0;
            for (int i = 0; i < dbSize; i++)
            {
                var dbLplCode = db.GetValue("U_LplCode", i);
                var dbLplItmsCode = Convert.ToInt32(db.GetValue("U_LplItmsCode", i));
                if (dbLplCode == lplCode && dbLplItmsCode == lplItmsCode)
                {
                    dataTable.Rows.Add();
                    dataTable.SetValue("U_LplCode", row, dbLplCode);
                    dataTable.SetValue("U_LplItmsCode", row, dbLplItmsCode);
                    var lplBatchNumCode = db.GetValue("U_LplBatchNumCode", i);
                    dataTable.SetValue("U_LplBatchNumCode", row, lplBatchNumCode);
                    var bnDistNumber = db.GetValue("U_BnDistNumber", i);
                    dataTable.SetValue("U_BnDistNumber", row, bnDistNumber);
                    var qty = db.GetValue("U_Qty", i);
                    dataTable.SetValue("U_Qty", row, qty);
                    row++;
                }
            }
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
                // Both size reads use the same XML file under the process's current directory and
                // the same form prefix.
                var defaultHeight = RectangleResizer.GetDefaultHeight($@"{Environment.CurrentDirectory}\UI\Forms\Custom\LicensePlate\DORBEFEN_LicensePlateForm.xml", "DORBEFEN_LicPlate_");
                var defaultWidth = RectangleResizer.GetDefaultWidth($@"{Environment.CurrentDirectory}\UI\Forms\Custom\LicensePlate\DORBEFEN_LicensePlateForm.xml", "DORBEFEN_LicPlate_");

                // A zero height or width, or any exception while reading, falls back to height 700
                // and width 690, in the same (height, width) order as the values read from the
                // file.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(700, 690);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(700, 690);
            }

            // Set again on each load so the resize raised while the new form opens is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events resize, and only once the flag is clear; because the flag
            // is cleared on every call, a before-action event arriving first would use up the
            // skip.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, "resRect");
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type "DORBEFEN_LicPlate" are handled; every other form type is passed
            // over.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_LicPlate");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
