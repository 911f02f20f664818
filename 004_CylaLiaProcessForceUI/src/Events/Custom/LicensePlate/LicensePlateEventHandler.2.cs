/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_LicPlate". A click
 * in column "col_f" of the "Items" matrix loads the license plate document from the form. For the
 * chosen line, it then fills either the batch or the serial number data table by filtering the
 * form's line DB data sources on plate code and item line code. On form load it reads a default
 * size from the form XML and builds a resizer. A flag shared by the constructor, the load handler
 * and the resize handler makes the first resize after each of them skip moving "resRect".
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    [LogExceptions]
    [LogLevel(LogLevel.Debug)]
    class LicensePlateEventHandler : ApplicationItemEvent
    {
        public LicensePlateEventHandler()
        {
            // Starts true so the first OnFormResizeAfter call after construction does not resize.
            isFormResizedForInitialization = true;
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only clicks in column col_f of the Items matrix react; every other item or
                // column does nothing.
                if ((itemEvent.ItemUID.Equals("Items")) && (itemEvent.ColUID.Equals("col_f")))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing holds redraws while the tables are rebuilt; the finally block
                        // thaws the form even if loading or filling throws.
                        form.Freeze(true);
                        // Builds an empty license plate object and fills it from the form's
                        // current values, so header and line fields are read from the screen
                        // rather than from the database.
                        var LpUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicensePlate) as ILicencePlate;
                        (LpUDO as UIUDOBean).LoadFromForm(form);
                        var currentLine = itemEvent.Row;
                        // itemEvent.Row is one-based while SetCurrentLine is zero-based, so row 3
                        // selects line index 2; row 0 or lower is ignored.
                        if (currentLine > 0)
                        {
                            LpUDO.Items.SetCurrentLine(currentLine - 1);
                            // Grids are filled only when the line has an item code, the header has
                            // a plate code and the line code is nonzero, so a line whose
                            // U_LplItmsCode is 0 is skipped.
                            if (!string.IsNullOrEmpty(LpUDO.Items.U_ItemCode))
                            {
                                string lplCode = LpUDO.U_LplCode;
                                if (!string.IsNullOrEmpty(lplCode))
                                {
                                    int lplItmsCode = LpUDO.Items.U_LplItmsCode;
                                    if (lplItmsCode != 0)
                                    {
                                        var manageType = LpUDO.Items.U_MngType;
                                        RetrieveItemData(form, lplCode, lplItmsCode, manageType);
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
            catch (Exception ex)
            {
                // A bare throw passes the exception on with its stack trace unchanged.
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
            }
            catch (Exception ex)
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
                    // Both dimensions come from the same form XML under the working directory,
                    // looked up with the prefix "DORBEFEN_LicPlate_".
                    int height = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight((System.Environment.CurrentDirectory + @"\UI\Forms\Custom\LicensePlate\DORBEFEN_LicensePlateForm.xml"), "DORBEFEN_LicPlate_");
                    int width = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth((System.Environment.CurrentDirectory + @"\UI\Forms\Custom\LicensePlate\DORBEFEN_LicensePlateForm.xml"), "DORBEFEN_LicPlate_");
                    // A zero in either dimension, or any exception while reading, falls back to
                    // 700 and 690, passed in the same order as the values read.
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new Helpers.RectangleResizer(700, 690);
                    }
                    else
                    {
                        rectangleResizer = new Helpers.RectangleResizer(height, width);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new Helpers.RectangleResizer(700, 690);
                }
                // Set again so the resize event that follows the load is skipped as well.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!itemEvent.BeforeAction)
                {
                    if (!isFormResizedForInitialization)
                    {
                        Form form = itemEvent.CurrentForm;
                        rectangleResizer.Resize(form, new string[] { "resRect"});
                    }
                }
                // Cleared on every call, including before-action calls, so exactly one call is
                // skipped after construction or load.
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Routes only forms whose FormTypeEx equals "DORBEFEN_LicPlate" exactly; the
            // comparison is case sensitive.
            bool HandleEvent = itemEvent.FormTypeEx.Equals("DORBEFEN_LicPlate");
            return HandleEvent;
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void RetrieveItemData(Form form, string lplCode, int lplItmsCode, string manageType)
        {
            // Returns before the tables are cleared, so rows from a previously selected line stay
            // visible.
            if (manageType == "None")
            {
                return;
            }

            var batchNumGrid = form.Items.Item("batchNum");
            var serialNumGrid = form.Items.Item("serialNum");

            DataTable batchNumbers = form.DataSources.DataTables.Item("BatchNumbers");
            // Both tables are emptied so that only the grid matching the manage type shows rows
            // for this line.
            batchNumbers.Rows.Clear();

            DataTable serialNumbers = form.DataSources.DataTables.Item("SerialNumbers");
            serialNumbers.Rows.Clear();

            if (manageType == "BatchNumbers")
            {
                // This source holds batch rows for every item line of the plate; GetBatchData
                // keeps only those for the selected line.
                DBDataSource batchNum_DS = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL2");

                GetBatchData(lplCode, lplItmsCode, batchNumbers, batchNum_DS);
                // An empty source makes GetBatchData return without adding rows, so one blank row
                // is added here.
                if (batchNumbers.Rows.Count == 0)
                {
                    batchNumbers.Rows.Add();
                }
            }

            if (manageType == "SerialNumbers")
            {
                DBDataSource serialNum_DS = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL3");

                GetSerialData(lplCode, lplItmsCode, serialNumbers, serialNum_DS);
                if (serialNumbers.Rows.Count == 0)
                {
                    serialNumbers.Rows.Add();
                }
            }
        }

        private void GetSerialData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            // An empty source adds nothing and leaves the blank row to the caller.
            var dataCount = db.Size;
            if (dataCount == 0)
            {
                return;
            }

            // i counts rows written to the table, separately from the source index n. With matches
            // at source rows 0 and 2, they land in table rows 0 and 1.
            int i = 0;
            for (int n = 0; n < dataCount; n++)
            {
                //condition to filter DBdata source with the referencing licencePlate code
                var lplCodeDB = db.GetValue("U_LplCode", n);
                // A non-numeric value here makes Convert.ToInt32 throw, which ends the whole click
                // handler.
                var lplItmsCodeDB = Convert.ToInt32(db.GetValue("U_LplItmsCode", n));

                if (lplCodeDB == lplCode && lplItmsCodeDB == lplItmsCode)
                {
                    // The row is added first because SetValue writes into the existing row at
                    // index i.
                    dataTable.Rows.Add();
                    dataTable.SetValue("U_LplCode", i, lplCodeDB);
                    dataTable.SetValue("U_LplItmsCode", i, lplItmsCodeDB);

                    var lpSeCode = db.GetValue("U_LplSerialNumCode", n);
                    dataTable.SetValue("U_LplSerialNumCode", i, lpSeCode);

                    var snSysNumber = db.GetValue("U_SnSysNumber", n);
                    dataTable.SetValue("U_SnSysNumber", i, snSysNumber);

                    var snLotNumber = db.GetValue("U_SnLotNumber", n);
                    // Optional columns are written only when non-empty; otherwise the table keeps
                    // its default for that cell.
                    if (!string.IsNullOrEmpty(snLotNumber))
                    {
                        dataTable.SetValue("U_SnLotNumber", i, snLotNumber);
                    }

                    var snDistNumber = db.GetValue("U_SnDistNumber", n);
                    if (!string.IsNullOrEmpty(snDistNumber))
                    {
                        dataTable.SetValue("U_SnDistNumber", i, snDistNumber);
                    }

                    var snMnfSerial = db.GetValue("U_SnMnfSerial", n);
                    if (!string.IsNullOrEmpty(snMnfSerial))
                    {
                        dataTable.SetValue("U_SnMnfSerial", i, snMnfSerial);
                    }

                    i++;
                }
            }
            // Appends a trailing blank row whenever the source had rows, even if none matched. In
            // that case it is the only row, and the caller adds no second one.
            dataTable.Rows.Add();
        }

        private void GetBatchData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            var dataCount = db.Size;
            if (dataCount == 0)
            {
                return;
            }

            int i = 0;
            for (int n = 0; n < dataCount; n++)
            {
                //condition to filter DBdata source with the referencing licencePlate code
                var lplCodeDB = db.GetValue("U_LplCode", n);
                var lplItmsCodeDB = Convert.ToInt32(db.GetValue("U_LplItmsCode", n));
                // Uses the same filter as GetSerialData, but every batch column is copied without
                // an emptiness check.
                if (lplCodeDB == lplCode && lplItmsCodeDB == lplItmsCode)
                {
                    dataTable.Rows.Add();
                    dataTable.SetValue("U_LplCode", i, lplCodeDB);
                    dataTable.SetValue("U_LplItmsCode", i, lplItmsCodeDB);

                    var lplBtcCode = db.GetValue("U_LplBatchNumCode", n);
                    dataTable.SetValue("U_LplBatchNumCode", i, lplBtcCode);

                    var bnDistNumber = db.GetValue("U_BnDistNumber", n);
                    dataTable.SetValue("U_BnDistNumber", i, bnDistNumber);

                    var Qty = db.GetValue("U_Qty", n);
                    dataTable.SetValue("U_Qty", i, Qty);
                   
                    i++;
                }
            }
            // The trailing blank row works as in GetSerialData.
            dataTable.Rows.Add();
        }
    }
}
