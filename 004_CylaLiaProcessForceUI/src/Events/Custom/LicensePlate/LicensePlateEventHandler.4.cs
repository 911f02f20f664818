/*
 * Handles events on the licence plate form. A click in the "col_f" column of the "Items" matrix
 * loads the plate document from the form and reads the clicked item line. For batch- or
 * serial-managed items, it copies the matching rows of the @DORBEFEN_LPL2 or @DORBEFEN_LPL3 data
 * source into the BatchNumbers or SerialNumbers data table. Form load reads a default size from
 * the form's XML definition and builds a RectangleResizer, which later resize events apply to
 * "resRect". The isFormResizedForInitialization flag is shared by the constructor, the load
 * handler and the resize handler, so the first resize after load is not acted on.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;
using UDO = CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    class LicensePlateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Prefix passed to RectangleResizer when it reads the default height and width from the
        /// form XML.
        /// </summary>
        const string resizedItemsPrefix = "DORBEFEN_LicPlate_";

        public LicensePlateEventHandler()
        {
            // Starts true so that OnFormResizeAfter ignores the first resize event it receives.
            isFormResizedForInitialization = true;
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("Items") && itemEvent.ColUID.Equals("col_f"))
            {

                Form businessForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the tables are refilled; the finally
                    // block unfreezes it even when the lookup throws.
                    businessForm.Freeze(true);
                    // An empty licence plate document is created and loaded from the open form, so
                    // the header and item line values read below come from that form.
                    var lplForm = UDO.Factory.UdoFactoryClass.CreateDocument(string.Empty, UDO.ObjectTypes.LicencePlate) as ILicencePlate;
                    (lplForm as UDO.UIUDOBean).LoadFromForm(businessForm);

                    int line = itemEvent.Row;
                    if (line > 0)
                    {
                        lplForm.Items.SetCurrentLine(line - 1);
                        // Retrieval runs only when the line has an item code, the header has a
                        // plate code and the line's U_LplItmsCode is non-zero.
                        if (!string.IsNullOrEmpty(lplForm.Items.U_ItemCode))
                        {
                            var lplCode = lplForm.U_LplCode;
                            if (!string.IsNullOrEmpty(lplCode))
                            {
                                var lplItmsCode = lplForm.Items.U_LplItmsCode;
                                if (lplItmsCode != 0)
                                {
                                    var manageType = lplForm.Items.U_MngType;
                                    RetrieveItemData(businessForm, lplCode, lplItmsCode, manageType);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    businessForm.Freeze(false);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form businessForm = itemEvent.CurrentForm;
            return;
        }

        private void RetrieveItemData(Form form, string lplCode, int lplItmsCode, string manageType)
        {
            // "None" returns before the tables are cleared, so they keep whatever they held
            // before; all manage type comparisons here are exact and case-sensitive.
            if(manageType == "None")
            {
                return;
            }
            var batchNumberMatrix = form.Items.Item("batchNum");
            var serialNumberMatrix = form.Items.Item("serialNum");
            var batchDataTable = form.DataSources.DataTables.Item("BatchNumbers");
            // Both tables are cleared first, which GetBatchData and GetSerialData rely on, since
            // they write rows by index starting at 0.
            batchDataTable.Rows.Clear();
            var serialDataTable = form.DataSources.DataTables.Item("SerialNumbers");
            serialDataTable.Rows.Clear();

            if (manageType == "BatchNumbers")
            {
                DBDataSource batchDB = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL2");
                GetBatchData(lplCode, lplItmsCode, batchDataTable, batchDB);
                // When the data source is empty the helper adds nothing, so one blank row is added
                // here; otherwise the helper has already ended the table with a blank row.
                if (batchDataTable.Rows.Count == 0)
                {
                    batchDataTable.Rows.Add(1);
                }
            }

            if (manageType == "SerialNumbers")
            {
                DBDataSource serialDB = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL3");
                GetSerialData(lplCode, lplItmsCode, serialDataTable, serialDB);
                if (serialDataTable.Rows.Count == 0)
                {
                    serialDataTable.Rows.Add(1);
                }
            }
        }

        private void GetSerialData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {
            // Scans every row of the data source and copies those whose U_LplCode and
            // U_LplItmsCode both match the clicked line; rows counts copied rows and is the index
            // of the row just appended. With 3 source rows of which 2 match, rows 0 and 1 are
            // filled and the final Add makes a third, blank row.
            var rowsCount = db.Size;
            if (rowsCount == 0)
            {
                return;
            }
            var rows = 0;
            for (int i = 0; i < rowsCount; i++)
            {
                string value;
                value = db.GetValue("U_LplCode", i);
                int value2;
                // Convert.ToInt32 throws on a non-numeric value; the exception reaches
                // OnClickAfter, whose finally block still unfreezes the form.
                value2 = Convert.ToInt32(db.GetValue("U_LplItmsCode", i));
                if (value == lplCode && value2 == lplItmsCode)
                {
                    dataTable.Rows.Add(1);
                    dataTable.SetValue("U_LplCode", rows, value);
                    dataTable.SetValue("U_LplItmsCode", rows, value2);
                    var value3 = db.GetValue("U_LplSerialNumCode", i);
                    dataTable.SetValue("U_LplSerialNumCode", rows, value3);
                    var value4 = db.GetValue("U_SnSysNumber", i);
                    dataTable.SetValue("U_SnSysNumber", rows, value4);
                    var value5 = db.GetValue("U_SnLotNumber", i);
                    // The lot, distribution and manufacturer serial fields are optional: empty
                    // values are not written, so the new row keeps its default.
                    if (!string.IsNullOrEmpty(value5))
                    {
                        dataTable.SetValue("U_SnLotNumber", rows, value5);
                    }
                    var value6 = db.GetValue("U_SnDistNumber", i);
                    if (!string.IsNullOrEmpty(value6))
                    {
                        dataTable.SetValue("U_SnDistNumber", rows, value6);
                    }
                    var value7 = db.GetValue("U_SnMnfSerial", i);
                    if (!string.IsNullOrEmpty(value7))
                    {
                        dataTable.SetValue("U_SnMnfSerial", rows, value7);
                    }
                    rows++;
                }
            }
            dataTable.Rows.Add(1);
        }

        private void GetBatchData(string lplCode, int lplItmsCode, SAPbouiCOM.DataTable dataTable, SAPbouiCOM.DBDataSource db)
        {
            // Runs the same scan as GetSerialData, but copies the batch code, distribution number
            // and quantity of each matching row, then appends a blank row.
            var rowsCount = db.Size;
            if (rowsCount == 0)
            {
                return;
            }
            var rows = 0;
            for (int i = 0; i < rowsCount; i++)
            {
                string value;
                value = db.GetValue("U_LplCode", i);
                int value2;
                value2 = Convert.ToInt32(db.GetValue("U_LplItmsCode", i));
                if (value == lplCode && value2 == lplItmsCode)
                {
                    dataTable.Rows.Add(1);
                    dataTable.SetValue("U_LplCode", rows, value);
                    dataTable.SetValue("U_LplItmsCode", rows, value2);
                    var value3 = db.GetValue("U_LplBatchNumCode", i);
                    dataTable.SetValue("U_LplBatchNumCode", rows, value3);
                    var value4 = db.GetValue("U_BnDistNumber", i);
                    dataTable.SetValue("U_BnDistNumber", rows, value4);
                    var value5 = db.GetValue("U_Qty", i);
                    dataTable.SetValue("U_Qty", rows, value5);
                    rows++;
                }
            }
            dataTable.Rows.Add(1);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // Both sizes come from the same XML file under the process's current directory. A
                // zero result or any exception falls back to a height of 700 and a width of 690.
                int defaultHeight = RectangleResizer.GetDefaultHeight(string.Concat(Environment.CurrentDirectory, @"\UI\Forms\Custom\LicensePlate\DORBEFEN_LicensePlateForm.xml"), resizedItemsPrefix);
                int defaultWidth = RectangleResizer.GetDefaultWidth(string.Concat(Environment.CurrentDirectory, @"\UI\Forms\Custom\LicensePlate\DORBEFEN_LicensePlateForm.xml"), resizedItemsPrefix);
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
            // Setting the flag again makes OnFormResizeAfter skip the next resize event.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only on after-action events once the initialization flag is clear. The flag
            // is cleared on every call, including before-action ones, so only the first resize
            // event of either kind after load is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "resRect");
            }
            isFormResizedForInitialization = false;
        }

        /// <summary>
        /// This handler only takes events from forms of type DORBEFEN_LicPlate.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
            => itemEvent.FormTypeEx.Equals("DORBEFEN_LicPlate");

        /// <summary>
        /// Does no work for the catch-all event, leaving all handling to the specific overrides
        /// above.
        /// </summary>
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

    }
}
