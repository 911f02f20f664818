/*
 * Handles item events for forms of type "DORBEFEN_LicPlate". A click in column "col_f" of the
 * "Items" matrix loads the license plate document from the form and selects the clicked line. If
 * that line has an item code, the plate has a code and the line number is nonzero, it refills the
 * batch or serial data table from the matching rows of the form's child DB data sources. On form
 * load a RectangleResizer is built from the form XML's default size. Later resize events resize
 * "resRect", except the first one after construction or load, which isFormResizedForInitialization
 * skips.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using SAPbouiCOM;
using System;

using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    class LicensePlateEventHandler : ApplicationItemEvent
    {
        public LicensePlateEventHandler()
        {
            // Starts true so the first resize after construction is ignored; OnFormResizeAfter
            // sets it back to false.
            isFormResizedForInitialization = true;
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("Items"))
            {
                if (itemEvent.ColUID.Equals("col_f"))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while the data tables are refilled; the finally
                        // block unfreezes on every early return or exception.
                        form.Freeze(true);
                        // The document is created with an empty key and then filled by
                        // LoadFromForm from this form, so it reflects the form's current contents.
                        ILicencePlate licencePlate = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.LicensePlate) as ILicencePlate;
                        (licencePlate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        int row = itemEvent.Row;
                        if (row > 0)
                        {
                            licencePlate.Items.SetCurrentLine(row - 1);
                            // Each early return here leaves both data tables exactly as they were.
                            if (string.IsNullOrEmpty(licencePlate.Items.U_ItemCode)) return;
                            string code = licencePlate.U_LplCode;
                            if (string.IsNullOrEmpty(code)) return;
                            int lineNr = licencePlate.Items.U_LplItmsCode;
                            if (lineNr == 0) return;
                            string type = licencePlate.Items.U_MngType;
                            RetrieveItemData(form, code, lineNr, type);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width come from the same XML file and key prefix. A zero from either
                // one, or any exception, falls back to 700 by 690, given in the same (height,
                // width) order.
                var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\LicensePlate\\DORBEFEN_LicensePlateForm.xml", "DORBEFEN_LicPlate_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\LicensePlate\\DORBEFEN_LicensePlateForm.xml", "DORBEFEN_LicPlate_");
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(700, 690);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }

            }
            catch (Exception ae)
            {
                rectangleResizer = new RectangleResizer(700, 690);
            }


            // Re-armed so the resize event that follows loading does not run the resizer.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction)
            {
                if (!isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new[] {
                        "resRect"
                    });
                }
            }
            // This runs for before-action events too, so a before-action resize also clears the
            // flag without resizing.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of this type are routed to this handler.
            var res = itemEvent.FormTypeEx.Equals("DORBEFEN_LicPlate");
            return res;
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        private void RetrieveItemData(Form form, string lplCode, int lplItmsCode, string manageType)
        {
            // For "None" neither table is cleared, so the previous contents stay visible.
            if (manageType == "None") return;
            var itemBatch = form.Items.Item("batchNum");
            var itemSerial = form.Items.Item("serialNum");
            var dataTableBatch = form.DataSources.DataTables.Item("BatchNumbers");
            // Both tables are cleared for any other type, so moving from a batch line to a serial
            // line empties the batch grid. An unrecognized type leaves both tables empty.
            dataTableBatch.Rows.Clear();
            var dataTableSerial = form.DataSources.DataTables.Item("SerialNumbers");
            dataTableSerial.Rows.Clear();
            if (manageType == "BatchNumbers")
            {
                var db = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL2");
                GetBatchData(lplCode, lplItmsCode, dataTableBatch, db);
                // GetBatchData returns without adding rows when the data source is empty, so this
                // guarantees one blank row. Otherwise GetBatchData has already added a trailing
                // row.
                if (dataTableBatch.Rows.Count == 0) dataTableBatch.Rows.Add(1);
            }
            if (manageType == "SerialNumbers")
            {
                var db = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL3");
                GetSerialData(lplCode, lplItmsCode, dataTableSerial, db);
                if (dataTableSerial.Rows.Count == 0) dataTableSerial.Rows.Add(1);
            }
        }

        /// <summary>
        /// Scans every row of the serial data source and copies rows whose plate code and line
        /// number match into consecutive table rows 0, 1, and so on. After the loop it adds one
        /// blank row, so two matches give three rows.
        /// </summary>
        private void GetSerialData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            var myLicPlatesCount = db.Size;
            if (myLicPlatesCount == 0) return;
            int l = 0;
            for (int i = 0; i < myLicPlatesCount; i++)
            {
                string licPlate = db.GetValue("U_LplCode", i);
                // Convert.ToInt32 throws FormatException on a non-numeric string. The exception
                // passes out through OnClickAfter after its finally block unfreezes the form.
                var rowNumber = Convert.ToInt32(db.GetValue("U_LplItmsCode", i));
                if (licPlate == lplCode && rowNumber == lplItmsCode)
                {
                    dataTable.Rows.Add(1);
                    dataTable.SetValue("U_LplCode", l, licPlate);
                    dataTable.SetValue("U_LplItmsCode", l, rowNumber);
                    var batchCode = db.GetValue("U_LplSerialNumCode", i);
                    dataTable.SetValue("U_LplSerialNumCode", l, batchCode);
                    var sysNumber = db.GetValue("U_SnSysNumber", i);
                    dataTable.SetValue("U_SnSysNumber", l, sysNumber);
                    var snLotNumber = db.GetValue("U_SnLotNumber", i);
                    // Lot, distribution and manufacturer serial numbers are written only when
                    // non-empty, so those cells keep the table's default otherwise.
                    if (!string.IsNullOrEmpty(snLotNumber))
                    {
                        dataTable.SetValue("U_SnLotNumber", l, snLotNumber);
                    }
                    var distrNumber = db.GetValue("U_SnDistNumber", i);
                    if (!string.IsNullOrEmpty(distrNumber))
                    {
                        dataTable.SetValue("U_SnDistNumber", l, distrNumber);
                    }
                    var manSerial = db.GetValue("U_SnMnfSerial", i);
                    if (!string.IsNullOrEmpty(manSerial))
                    {
                        dataTable.SetValue("U_SnMnfSerial", l, manSerial);
                    }
                    l += 1;
                }
            }
            dataTable.Rows.Add(1);
        }

        /// <summary>
        /// Same matching as GetSerialData but over the batch data source, copying batch code,
        /// distribution number and quantity without empty checks, then appending one blank row.
        /// </summary>
        private void GetBatchData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            var myLicPlatesCount = db.Size;
            if (myLicPlatesCount == 0) return;
            int l = 0;
            for (int i = 0; i < myLicPlatesCount; i++)
            {
                string licPlate = db.GetValue("U_LplCode", i);
                var rowNumber = Convert.ToInt32(db.GetValue("U_LplItmsCode", i));
                if (licPlate == lplCode && rowNumber == lplItmsCode)
                {
                    dataTable.Rows.Add(1);
                    dataTable.SetValue("U_LplCode", l, licPlate);
                    dataTable.SetValue("U_LplItmsCode", l, rowNumber);
                    var batchCode = db.GetValue("U_LplBatchNumCode", i);
                    dataTable.SetValue("U_LplBatchNumCode", l, batchCode);
                    var distrNumber = db.GetValue("U_BnDistNumber", i);
                    dataTable.SetValue("U_BnDistNumber", l, distrNumber);
                    var batchQty = db.GetValue("U_Qty", i);
                    dataTable.SetValue("U_Qty", l, batchQty);

                    l += 1;
                }
            }
            dataTable.Rows.Add(1);
        }
    }
}
