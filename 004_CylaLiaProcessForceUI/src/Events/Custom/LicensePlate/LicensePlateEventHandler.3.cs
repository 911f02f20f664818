/*
 * Handles item events for forms of type DORBEFEN_LicPlate, the licence-plate form. Clicking the
 * col_f cell of a line in the Items grid loads the form into an ILicencePlate object. It then
 * selects that line and, for batch- or serial-managed items, copies the matching rows of the
 * @DORBEFEN_LPL2 or @DORBEFEN_LPL3 data source into the BatchNumbers or SerialNumbers data table.
 * The shared flag isFormResizedForInitialization makes OnFormResizeAfter skip one resize after
 * construction or form load. rectangleResizer, built in OnFormLoadAfter, is used by every later
 * resize.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    internal partial class LicensePlateEventHandler : ApplicationItemEvent
    {
        public LicensePlateEventHandler()
        {
            // Starts true so the first resize event after construction is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("Items"))
                {
                    if (itemEvent.ColUID.Equals("col_f"))
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        try
                        {
                            // The form stays frozen while the grids are rebuilt. The finally block
                            // unfreezes it even when one of the early returns below is taken or an
                            // exception is thrown.
                            form.Freeze(true);
                            // The object is filled through LoadFromForm before its Items lines are
                            // read, so the checks below use the form's current values.
                            var lplRdr =
                                (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                        API.Core.ObjectTypes.LicencePlate)
                                    as ILicencePlate);
                            
                            (lplRdr as UIUDOBean).LoadFromForm(form);

                            // Grid rows are 1-based and SetCurrentLine is 0-based, so clicking row
                            // 3 selects line index 2. A row value of zero or less selects nothing.
                            var row = itemEvent.Row;
                            if (row > 0)
                            {
                                lplRdr.Items.SetCurrentLine(row - 1);

                            	// Stops on a line with no item code, a form with no licence-plate
                            	// code, or a line whose U_LplItmsCode is 0. None of these can
                            	// match rows in the batch or serial sources.
                            	if (string.IsNullOrEmpty(lplRdr.Items.U_ItemCode)) return;
                            	string lplCode = lplRdr.U_LplCode;
                            	if (string.IsNullOrEmpty(lplCode)) return;
                            	int lplItmsCode = lplRdr.Items.U_LplItmsCode;
                            	if (lplItmsCode == 0) return;
                            	string manageType = lplRdr.Items.U_MngType;
                            	RetrieveItemData(form,lplCode, lplItmsCode, manageType);
 
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }

                    }
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                SAPbouiCOM.Form form = itemEvent.CurrentForm;

            }
            catch
            {
                throw;
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // The default size is read from the form's XML definition under the working
                    // directory, using the DORBEFEN_LicPlate_ prefix.
                    var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\LicensePlate\\DORBEFEN_LicensePlateForm.xml",
                        "DORBEFEN_LicPlate_");
                    var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\LicensePlate\\DORBEFEN_LicensePlateForm.xml",
                        "DORBEFEN_LicPlate_");

                    // A zero in either dimension is treated like a failed read. The resizer is
                    // then built with 700 as height and 690 as width, in the same argument order
                    // as the other branch.
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(700, 690);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(700, 690); // Fallback to default values
                }
                // Set again on every load, so the resize that follows the load is skipped as well.
                isFormResizedForInitialization = true;
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only in the after phase and only when the flag is clear. The flag is
                // cleared on every call, so exactly one resize is skipped after each load.
                if (itemEvent.BeforeAction == false && isFormResizedForInitialization == false)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "resRect");
                }
                isFormResizedForInitialization = false;
            }
            catch
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type DORBEFEN_LicPlate are routed to this handler.
                return itemEvent.FormTypeEx.Equals("DORBEFEN_LicPlate");
            }
            catch
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
        private void RetrieveItemData(SAPbouiCOM.Form form, string lplCode, int lplItmsCode, string manageType)
        {
            // Returns before the data tables are cleared, so for items with no batch or serial
            // management the grids keep whatever they showed before.
            if (manageType == "None")
            return ;
            
            var batchNumTables = form.Items.Item("batchNum");
            var serialNumTables = form.Items.Item("serialNum");
            
            // Both tables are emptied before either is refilled, so switching from a batch item to
            // a serial item leaves no stale rows in the other grid.
            SAPbouiCOM.DataTable dtBatchData = form.DataSources.DataTables.Item("BatchNumbers");
            dtBatchData.Rows.Clear();
            SAPbouiCOM.DataTable dtSerialData = form.DataSources.DataTables.Item("SerialNumbers");
            dtSerialData.Rows.Clear();

            if (manageType == "BatchNumbers")
            {
                var dbBatch = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL2");
                GetBatchData(lplCode,lplItmsCode,dtBatchData, dbBatch);
                // GetBatchData returns without adding rows when the data source is empty. This
                // single row then keeps the grid non-empty, as the trailing row does in the other
                // case.
                if (dtBatchData.Rows.Count == 0)
                {
                    dtBatchData.Rows.Add(1);
                }
            }

            if (manageType == "SerialNumbers")
            {
                var dbSerial = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL3");
                GetSerialData(lplCode, lplItmsCode, dtSerialData, dbSerial);
                if (dtSerialData.Rows.Count == 0)
                {
                    dtSerialData.Rows.Add(1);
                }
            }
        }

        /// <summary>
        /// Copies into dataTable each row of db whose U_LplCode and U_LplItmsCode equal the given
        /// values. j counts only matched rows, so matches at source rows 1 and 3 land in table rows
        /// 0 and 1.
        /// </summary>
        private void GetSerialData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            int rowCount = db.Size;

            if (rowCount == 0) return;
            int j = 0;

            for (int i = 0; i < rowCount; i++)
            {

                string lplCodeVal = db.GetValue("U_LplCode", i);

                int lplItmsCodeVal =
                    System.Convert.ToInt32(db.GetValue("U_LplItmsCode", i));

                // Codes are compared with ordinary string equality, and the item line code is
                // compared as an integer after conversion.
                if (lplCodeVal == lplCode && lplItmsCodeVal == lplItmsCode)
                {

                    dataTable.Rows.Add(1);
                    dataTable.SetValue("U_LplCode", j, lplCodeVal);
                    dataTable.SetValue("U_LplItmsCode", j, (Object)lplItmsCodeVal);

                    string lplSerialNumCode =
                        db.GetValue("U_LplSerialNumCode", i);

                    dataTable.SetValue("U_LplSerialNumCode", j, lplSerialNumCode);

                    string snSysNumber =
                        db.GetValue("U_SnSysNumber", i);

                    dataTable.SetValue("U_SnSysNumber", j, snSysNumber);

                    string snLotNumber =
                        db.GetValue("U_SnLotNumber", i);
                    
                    // Lot, distribution and manufacturer serial values are written only when
                    // non-empty, so the cells of a new row keep their initial values otherwise.
                    if (!string.IsNullOrEmpty(snLotNumber))
                    {
                        dataTable.SetValue("U_SnLotNumber", j, snLotNumber);
                    }

                    string snDistNumber =
                        db.GetValue("U_SnDistNumber", i);
                    if (!string.IsNullOrEmpty(snDistNumber))
                    { 
                        dataTable.SetValue("U_SnDistNumber", j, snDistNumber);
                    }

                    string snMnfSerial =
                        db.GetValue("U_SnMnfSerial", i);
                    if (!string.IsNullOrEmpty(snMnfSerial))
                    {
                        dataTable.SetValue("U_SnMnfSerial", j, snMnfSerial);
                    }

                    j++;
                }
            }
            // An extra row is appended after the matches. With two matches the table ends with 3
            // rows.
            dataTable.Rows.Add(1);

        }

        /// <summary>
        /// Same matching and row-indexing scheme as GetSerialData, for batch rows. Every copied
        /// field is written unconditionally, and the quantity is passed on as the string read from
        /// the data source.
        /// </summary>
        private void GetBatchData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            int rowCount = db.Size;

            if (rowCount == 0) return;
            int j = 0;
                        
            for (int i = 0; i < rowCount; i++)
            {

                string lplCodeVal = db.GetValue("U_LplCode", i);

                int lplItmsCodeVal =
                    System.Convert.ToInt32(db.GetValue("U_LplItmsCode", i));

                if (lplCodeVal == lplCode && lplItmsCodeVal == lplItmsCode)
                {

                    dataTable.Rows.Add(1);
                    dataTable.SetValue("U_LplCode", j, lplCodeVal);
                    dataTable.SetValue("U_LplItmsCode", j, (Object)lplItmsCodeVal);

                    string lplBatchNumCode =
                        db.GetValue("U_LplBatchNumCode", i);

                    dataTable.SetValue("U_LplBatchNumCode", j, lplBatchNumCode);

                    string bnDistNumber =
                        db.GetValue("U_BnDistNumber", i);

                    dataTable.SetValue("U_BnDistNumber", j, bnDistNumber);

                    string qty =
                        db.GetValue("U_Qty", i);

                    dataTable.SetValue("U_Qty", j, qty);

                    j++;
                }
            }
            // As in GetSerialData, one extra row follows the copied matches, and it is also added
            // when nothing matched.
            dataTable.Rows.Add(1);

        }
    }
}
