/*
 * Drives the license plate form: it limits which form events reach this handler, sizes the
 * resizable rectangle from the form's XML defaults, and fills the batch or serial grid for a line
 * when a cell in the Items matrix product code column is clicked. The click path loads the license
 * plate document from the form, picks the clicked line, and passes its plate code, line code and
 * management type to RetrieveItemData. RetrieveItemData clears both grids and copies the matching
 * rows from the form's batch or serial data source. The isFormResizedForInitialization flag is
 * shared by the constructor, load and resize handlers, and makes the first resize after setup skip
 * the rectangle resize.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.API.UDFs;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    [LogLevel(LogLevel.Trace)]
    partial class LicensePlateEventHandler : ApplicationItemEvent
    {
        public LicensePlateEventHandler()
        {
            // Starts true so the first resize event reaching OnFormResizeAfter does not call the
            // resizer; that method then resets it to false.
            isFormResizedForInitialization = true;
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only to clicks in the col_f column of the Items matrix; other clicks on the
            // form pass through untouched.
            if (itemEvent.ItemUID.Equals("Items") && itemEvent.ColUID.Equals("col_f"))//PRODUCT CODE COLUMN
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the grids are refilled; the finally
                    // block unfreezes it even on the early return below or on an exception.
                    form.Freeze(true);
                    // An empty license plate document is created and then filled from the form by
                    // LoadFromForm; the cast assumes the factory returns a UIUDOBean.
                    ILicencePlate licensePlate = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Udo_LicencePlate) as ILicencePlate;
                    (licensePlate as UIUDOBean).LoadFromForm(form);

                	var currentRow = itemEvent.Row;

                    if (currentRow > 0)
									  {
	                    licensePlate.Items.SetCurrentLine(currentRow - 1);
	                    // Without an item, a plate code and a nonzero line code, there is nothing
	                    // to match the batch and serial rows against, so the grids are left as
	                    // they were.
	                    if (string.IsNullOrEmpty(licensePlate.Items.U_ItemCode) || string.IsNullOrEmpty(licensePlate.U_LplCode) || licensePlate.Items.U_LplItmsCode == 0)
	                        return;

	                    var lplCode = licensePlate.U_LplCode;
	                    var lplItmsCode = licensePlate.Items.U_LplItmsCode;
	                    var manageType = licensePlate.Items.U_MngType;

	                    RetrieveItemData(form, lplCode, lplItmsCode, manageType);
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // RECT RESIZER
            try
            {
                // Both defaults come from the same form definition file under the working
                // directory; a zero from either, or any exception while reading, falls back to the
                // fixed size 700 and 690.
                var initialHeight = RectangleResizer.GetDefaultHeight($@"{Environment.CurrentDirectory}\UI\Forms\Custom\LicensePlate\DORBEFEN_LicensePlateForm.xml", "DORBEFEN_LicPlate_");
                var initialWidth = RectangleResizer.GetDefaultWidth($@"{Environment.CurrentDirectory}\UI\Forms\Custom\LicensePlate\DORBEFEN_LicensePlateForm.xml", "DORBEFEN_LicPlate_");

                if (initialWidth == 0 || initialHeight == 0)
                {
                    rectangleResizer = new RectangleResizer(700, 690);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(initialHeight, initialWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(700, 690);
            }
            // Set again so the resize that follows loading the form is skipped as well.
            isFormResizedForInitialization = true;
        }
		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resizes resize the rectangle, and only when the flag is clear; the
            // flag is cleared on every call, so exactly one resize event is skipped after setup.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "resRect" });
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the DORBEFEN_LicPlate form type are handled by this class.
            return (itemEvent.FormTypeEx.Equals("DORBEFEN_LicPlate"));
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
        private void RetrieveItemData(SAPbouiCOM.Form form, string lplCode, int lplItmsCode, string manageType)
        {

            // Items managed neither by batch nor by serial leave both grids untouched.
            if (manageType == "None")
                return;
                
            var batchItem = form.Items.Item("batchNum");
            var serialItem = form.Items.Item("serialNum");


            var batchDataTable = form.DataSources.DataTables.Item("BatchNumbers");
            // Both grids are emptied before filling, so rows from a previously clicked line never
            // remain, and the fill methods can write to row indexes starting at 0.
            batchDataTable.Rows.Clear();
            var serialDataTable = form.DataSources.DataTables.Item("SerialNumbers");
            serialDataTable.Rows.Clear();

            if (manageType == "BatchNumbers")
            {
                var batchDB = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL2");
                GetBatchData(lplCode, lplItmsCode, batchDataTable, batchDB);
                // The fill method returns without adding any row when the data source is empty, so
                // this adds the single blank line in that case.
                if (batchDataTable.Rows.Count == 0)
                {
                    batchDataTable.Rows.Add();//new empty line
                }

            }
            if (manageType == "SerialNumbers")
            {
                var serialDB = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL3");
                GetSerialData(lplCode, lplItmsCode, serialDataTable, serialDB);
                if (serialDataTable.Rows.Count == 0)
                {
                    serialDataTable.Rows.Add();//new empty line
                }
            }


        }

        
        private void GetSerialData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            var size = db.Size;
            if (size == 0)
                return;
            var rowNum = 0;

            // Each data source row whose plate code and line code both match is appended; for
            // example, 5 rows with 2 matches give table rows 0 and 1, then the blank line at index
            // 2.
            for (int i = 0; i < size; i++)
            {
                var rowLPLCode = db.GetValue("U_LplCode", i);
                // Convert.ToInt32 throws on a non-numeric value, so every row here must hold a
                // numeric line code.
                var rowLPLItmsCode = Convert.ToInt32(db.GetValue("U_LplItmsCode", i));

                if (rowLPLCode == lplCode && rowLPLItmsCode == lplItmsCode)
                {
                    // The new row's index equals rowNum because the table was cleared beforehand
                    // and rows are only added here.
                    dataTable.Rows.Add();
                    dataTable.SetValue("U_LplCode", rowNum, rowLPLCode);
                    dataTable.SetValue("U_LplItmsCode", rowNum, rowLPLItmsCode);


                    var LPlSerialNumCode = db.GetValue("U_LplSerialNumCode", i);
                    dataTable.SetValue("U_LplSerialNumCode", rowNum, LPlSerialNumCode);

                    var SnSysNumber = db.GetValue("U_SnSysNumber", i);
                    dataTable.SetValue("U_SnSysNumber", rowNum, SnSysNumber);

                    var SnLotNumber = db.GetValue("U_SnLotNumber", i);
                    // The three optional serial fields are written only when non-empty; otherwise
                    // the new row keeps its default value.
                    if (!string.IsNullOrEmpty(SnLotNumber))
                        dataTable.SetValue("U_SnLotNumber", rowNum, SnLotNumber);

                    var SnDistNumber = db.GetValue("U_SnDistNumber", i);
                    if (!string.IsNullOrEmpty(SnDistNumber))
                        dataTable.SetValue("U_SnDistNumber", rowNum, SnDistNumber);

                    var SnMnfSerial = db.GetValue("U_SnMnfSerial", i);
                    if (!string.IsNullOrEmpty(SnMnfSerial))
                        dataTable.SetValue("U_SnMnfSerial", rowNum, SnMnfSerial);

                    rowNum++;
                }
            }
            // A trailing blank line follows the matched rows, even when none matched.
            dataTable.Rows.Add();//new empty line
        }

        /// <summary>
        /// Works like GetSerialData, but copies the batch code, batch number and quantity, all
        /// written without an emptiness check.
        /// </summary>
        private void GetBatchData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            var size = db.Size;
            if (size == 0)
                return;
            var rowNum = 0;

            for (int i = 0; i < size; i++)
            {

                var rowLPLCode = db.GetValue("U_LplCode", i);
                var rowLPLItmsCode = Convert.ToInt32(db.GetValue("U_LplItmsCode", i));

                if (rowLPLCode == lplCode && rowLPLItmsCode == lplItmsCode)
                {
                    dataTable.Rows.Add();
                    dataTable.SetValue("U_LplCode", rowNum, rowLPLCode);
                    dataTable.SetValue("U_LplItmsCode", rowNum, rowLPLItmsCode);
                    var LPlBatchNumCode = db.GetValue("U_LplBatchNumCode", i);
                    dataTable.SetValue("U_LplBatchNumCode", rowNum, LPlBatchNumCode);

                    var BnDistNumber = db.GetValue("U_BnDistNumber", i);
                    dataTable.SetValue("U_BnDistNumber", rowNum, BnDistNumber);

                    var Qty = db.GetValue("U_Qty", i);
                    dataTable.SetValue("U_Qty", rowNum, Qty);
                    rowNum++;
                }
            }
            dataTable.Rows.Add();//new empty line
        }
    }
}
