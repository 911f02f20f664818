/*
 * Handles item events for forms of type DORBEFEN_LicPlate. When a cell in column col_f of the
 * Items matrix is clicked, it builds a licence plate document from the form and reads the clicked
 * line. By that line's manage type, it fills the BatchNumbers or SerialNumbers data table with
 * matching rows from the @DORBEFEN_LPL2 or @DORBEFEN_LPL3 data source. The resizer and the
 * isFormResizedForInitialization flag are shared by load and resize: load builds the resizer and
 * sets the flag, and the next resize event only clears the flag, so resizing starts with the
 * resize after that.
 */
using SAPbouiCOM;
using System;
using CylaLia.Core.Application;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UDOForm.Factories;
using CylaLia.Core.ApplicationLayer;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    internal class LicensePlateEventHandler : ApplicationItemEvent
    {
        public LicensePlateEventHandler()
        {
            // Starting true means the first resize event this handler receives is skipped rather
            // than passed to a resizer that may not exist yet.
            isFormResizedForInitialization = true;
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("Items") && itemEvent.ColUID.Equals("col_f"))
            {
                // The form is frozen while lines are read and tables refilled. The finally block
                // unfreezes it even when one of the early returns below is taken.
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // The document starts with an empty key and is filled by LoadFromForm from
                    // this form before any of its lines are read.
                    ILicencePlate lpl = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CylaLia_ProcessForce_LicencePlate) as ILicencePlate;
                    (lpl as UIUDOBean).LoadFromForm(form);

                    int currentRowIndex = itemEvent.Row;
                    if (currentRowIndex > 0)
                    {
                        lpl.Items.SetCurrentLine(currentRowIndex - 1);
                        // Each of the following checks ends the handler without touching the
                        // tables: an empty item code, an empty plate code, or a line code of 0.
                        if (string.IsNullOrEmpty(lpl.Items.U_ItemCode))
                            return;

                        string lplCode = lpl.U_LplCode;
                        if (string.IsNullOrEmpty(lplCode))
                            return;

                        int lplItmsCode = lpl.Items.U_LplItmsCode;
                        if (lplItmsCode == 0)
                            return;

                        string manageType = lpl.Items.U_MngType;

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
            Form form = itemEvent.CurrentForm;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var formHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\LicensePlate\\DORBEFEN_LicensePlateForm.xml", "DORBEFEN_LicPlate_");
                var formWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\LicensePlate\\DORBEFEN_LicensePlateForm.xml", "DORBEFEN_LicPlate_");
                // A zero height or width from the form XML, or any exception while reading it,
                // falls back to a 700 by 690 resizer.
                if (formHeight == 0 || formWidth == 0)
                    rectangleResizer = new RectangleResizer(700, 690);
                else
                    rectangleResizer = new RectangleResizer(formHeight, formWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(700, 690);
            }
            // Setting the flag here makes the resize that follows the load only clear the flag.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The rectangle is resized only after the action, and only when the flag was already
            // cleared. The flag is cleared either way.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "resRect");
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
    {
        // Only forms of type "DORBEFEN_LicPlate" are routed to this handler.
        return itemEvent.FormTypeEx.Equals("DORBEFEN_LicPlate");
    }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        private void RetrieveItemData(Form form, string lplCode, int lplItmsCode, string manageType)
        {
            // With "None", both tables keep whatever rows they already held.
            if (manageType == "None")
                return;

            Item batchNumItem = form.Items.Item("batchNum");
            Item serialNumItem = form.Items.Item("serialNum");

            DataTable batchDataTable = form.DataSources.DataTables.Item("BatchNumbers");
            // Both tables are cleared before either is filled, so the table for the other manage
            // type is left empty. A manage type that matches neither branch leaves both tables
            // empty.
            batchDataTable.Rows.Clear();

            DataTable serialDataTable = form.DataSources.DataTables.Item("SerialNumbers");
            serialDataTable.Rows.Clear();

            if (manageType == "BatchNumbers")
            {
                DBDataSource addressesDB = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL2");
                GetBatchData(lplCode, lplItmsCode, batchDataTable, addressesDB);

                // This only adds a row when the data source is empty, because a non-empty source
                // always adds a trailing row, even with no matches.
                if (batchDataTable.Rows.Count == 0)
                    batchDataTable.Rows.Add();
            }

            if (manageType == "SerialNumbers")
            {
                DBDataSource serialDB = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL3");
                GetSerialData(lplCode, lplItmsCode, serialDataTable, serialDB);

                if (serialDataTable.Rows.Count == 0)
                    serialDataTable.Rows.Add();
            }
        }

        private void GetSerialData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {

            var u_Size = db.Size;
            // An empty source returns here without adding the trailing blank row at the end.
            if (u_Size == 0)
                return;

            // j counts matched rows separately from i, because matches can be scattered through
            // the source. For example, if rows 0 and 2 of three match, they fill table rows 0 and
            // 1.
            int j = 0;
            for (int i = 0; i < u_Size; i++)
            {
                string u_LplCode = db.GetValue("U_LplCode", i);
                // U_LplItmsCode must parse as an integer, because Convert.ToInt32 throws on empty
                // or non-numeric text.
                int u_LplItmsCode = Convert.ToInt32(db.GetValue("U_LplItmsCode", i));
                if (u_LplCode == lplCode && u_LplItmsCode == lplItmsCode)
                {
                    dataTable.Rows.Add();
                    dataTable.SetValue("U_LplCode", j, u_LplCode);
                    dataTable.SetValue("U_LplItmsCode", j, u_LplItmsCode);

                    string u_LplBatchCode = db.GetValue("U_LplSerialNumCode", i);
                    dataTable.SetValue("U_LplSerialNumCode", j, u_LplBatchCode);

                    string u_BnDistNumber = db.GetValue("U_SnSysNumber", i);
                    dataTable.SetValue("U_SnSysNumber", j, u_BnDistNumber);

                    string u_Qty = db.GetValue("U_SnLotNumber", i);
                    // These three columns are written only when non-empty, so empty source values
                    // leave the new row's cell at its default.
                    if (!string.IsNullOrEmpty(u_Qty))
                        dataTable.SetValue("U_SnLotNumber", j, u_Qty);

                    string u_LineNum = db.GetValue("U_SnDistNumber", i);
                    if (!string.IsNullOrEmpty(u_LineNum))
                        dataTable.SetValue("U_SnDistNumber", j, u_LineNum);

                    string u_SerialNumber = db.GetValue("U_SnMnfSerial", i);
                    if(!string.IsNullOrEmpty(u_SerialNumber))
                        dataTable.SetValue("U_SnMnfSerial", j, u_SerialNumber);

                    j++;
                }
            }
            // One blank row always follows the matches. With two matches the table holds three
            // rows.
            dataTable.Rows.Add();
        }

        /// <summary>
        /// Works like GetSerialData but copies batch columns, and it writes every value, including
        /// U_Qty, without checking for empty text.
        /// </summary>
        private void GetBatchData(string lplCode, int lplItmsCode, DataTable dataTable, DBDataSource db)
        {

            var u_Size = db.Size;
            if (u_Size == 0)
                return;

            int j = 0;
            for (int i = 0; i < u_Size; i++)
            {
                string u_LplCode = db.GetValue("U_LplCode", i);
                int u_LplItmsCode = Convert.ToInt32(db.GetValue("U_LplItmsCode", i));
                if (u_LplCode == lplCode && u_LplItmsCode == lplItmsCode)
                {
                    dataTable.Rows.Add();
                    dataTable.SetValue("U_LplCode", j, u_LplCode);
                    dataTable.SetValue("U_LplItmsCode", j, u_LplItmsCode);

                    string u_LplBatchCode = db.GetValue("U_LplBatchNumCode", i);
                    dataTable.SetValue("U_LplBatchNumCode", j, u_LplBatchCode);

                    string u_BnDistNumber = db.GetValue("U_BnDistNumber", i);
                    dataTable.SetValue("U_BnDistNumber", j, u_BnDistNumber);

                    string u_Qty = db.GetValue("U_Qty", i);
                    dataTable.SetValue("U_Qty", j, u_Qty);

                    j++;
                }
            }
            // As in GetSerialData, a blank row is always appended after the matched rows.
            dataTable.Rows.Add();
        }
    }
}
