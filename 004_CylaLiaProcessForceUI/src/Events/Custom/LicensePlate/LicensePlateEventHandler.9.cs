/*
 * Handles item events on the license plate form. Clicking a cell in the col_f column of the Items
 * matrix fills the BatchNumbers or SerialNumbers data table from the LPL2 or LPL3 rows that match
 * the plate and its line. Form load builds a RectangleResizer from the default size in the form's
 * XML file, falling back to 700 by 690. Later resizes reposition resRect. The
 * isFormResizedForInitialization flag makes the handler skip the first after-resize event
 * following construction or load.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    internal partial class LicensePlateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starting with the flag set means the first resize event is skipped.
        /// </summary>
        public LicensePlateEventHandler()
        {
            this.isFormResizedForInitialization = true;
        }

        private void Application_LayoutKeyEvent(
        ref LayoutKeyInfo eventInfo,
        out bool BubbleEvent)
        {
            BubbleEvent = true;
            eventInfo.LayoutKey = "1";
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only clicks in the col_f column of the Items matrix go further.
            if (!itemEvent.ItemUID.Equals("Items") || !itemEvent.ColUID.Equals("col_f"))
                return;
            Form currentForm = itemEvent.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                ILicencePlate Doc = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.LicencePlate) as ILicencePlate;
                (Doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                int num = itemEvent.Row;
                if (num <= 0)
                    return;
                Doc.Items.SetCurrentLine(num - 1);
                // Returns when the line has no item code, the plate has no code, or the line's
                // items code is 0. Each return still runs finally, which unfreezes the form.
                if (string.IsNullOrEmpty(Doc.Items.U_ItemCode))
                    return;
                string linkedObjectKey = Doc.U_LplCode;
                if (string.IsNullOrEmpty(linkedObjectKey))
                    return;
                int itmsCode = Doc.Items.U_LplItmsCode;
                if (itmsCode == 0)
                    return;
                string mngType = Doc.Items.U_MngType;
                this.RetrieveItemData(currentForm, linkedObjectKey, itmsCode, mngType);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both sizes are read from the same XML file under the current directory with the
                // DORBEFEN_LicPlate_ prefix.
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\LicensePlate\\DORBEFEN_LicensePlateForm.xml", "DORBEFEN_LicPlate_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\LicensePlate\\DORBEFEN_LicensePlateForm.xml", "DORBEFEN_LicPlate_");
                // A zero height or width, or any exception while reading, gives a resizer of
                // height 700 and width 690.
                if (defaultHeight == 0 || defaultWidth == 0)
                    this.rectangleResizer = new RectangleResizer(700, 690);
                else
                    this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(700, 690);
            }
            // Set again so the resize that follows a load is skipped.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only in the after phase and when the flag is clear. The flag is then cleared
            // in every case, so only one event is skipped.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                Form currentForm = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(currentForm, "resRect");
            }
            this.isFormResizedForInitialization = false;
        }

        /// <summary>
        /// Only events from the DORBEFEN_LicPlate form type reach this handler's methods.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx.Equals("DORBEFEN_LicPlate");

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        private void RetrieveItemData(
      Form form,
      string lplCode,
      int lplItmsCode,
      string manageType)
        {
            // For manage type None both tables keep their rows. Any other value clears both
            // tables, and only BatchNumbers or SerialNumbers fills one.
            if (manageType == "None")
                return;
            form.Items.Item("batchNum");
            form.Items.Item("serialNum");
            DataTable dataTable1 = form.DataSources.DataTables.Item("BatchNumbers");
            dataTable1.Rows.Clear();
            DataTable dataTable2 = form.DataSources.DataTables.Item("SerialNumbers");
            dataTable2.Rows.Clear();
            if (manageType == "BatchNumbers")
            {
                DBDataSource db = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL2");
                this.GetBatchData(lplCode, lplItmsCode, dataTable1, db);
                // GetBatchData returns early when the source has no rows, so this adds one row to
                // the empty table. Otherwise GetBatchData has already appended a trailing row.
                if (dataTable1.Rows.Count == 0)
                    dataTable1.Rows.Add(1);
            }
            if (!(manageType == "SerialNumbers"))
                return;
            DBDataSource db1 = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL3");
            this.GetSerialData(lplCode, lplItmsCode, dataTable2, db1);
            if (dataTable2.Rows.Count != 0)
                return;
            dataTable2.Rows.Add(1);
        }

        /// <summary>
        /// Scans every source row and copies the rows that match both the plate code and the items
        /// code. The output index counts copied rows separately, so matches at source rows 0 and 2
        /// land in table rows 0 and 1. Lot, distribution and manufacturer serial values are written
        /// only when they are not empty. One more empty row is added after the loop.
        /// Convert.ToInt32 throws on text that is not a number.
        /// </summary>
        private void GetSerialData(
          string lplCode,
          int lplItmsCode,
          DataTable dataTable,
          DBDataSource db)
        {
            int size = db.Size;
            if (size == 0)
                return;
            int index = 0;
            for (int index1 = 0; index1 < size; ++index1)
            {
                string str = db.GetValue("U_LplCode", index1);
                int num = Convert.ToInt32(db.GetValue("U_LplItmsCode", index1));
                if (str == lplCode && num == lplItmsCode)
                {
                    dataTable.Rows.Add(1);
                    dataTable.SetValue("U_LplCode", index, (object)str);
                    dataTable.SetValue("U_LplItmsCode", index, (object)num);
                    string Val1 = db.GetValue("U_LplSerialNumCode", index1);
                    dataTable.SetValue("U_LplSerialNumCode", index, (object)Val1);
                    string Val2 = db.GetValue("U_SnSysNumber", index1);
                    dataTable.SetValue("U_SnSysNumber", index, (object)Val2);
                    string Val3 = db.GetValue("U_SnLotNumber", index1);
                    if (!string.IsNullOrEmpty(Val3))
                        dataTable.SetValue("U_SnLotNumber", index, (object)Val3);
                    string Val4 = db.GetValue("U_SnDistNumber", index1);
                    if (!string.IsNullOrEmpty(Val4))
                        dataTable.SetValue("U_SnDistNumber", index, (object)Val4);
                    string Val5 = db.GetValue("U_SnMnfSerial", index1);
                    if (!string.IsNullOrEmpty(Val5))
                        dataTable.SetValue("U_SnMnfSerial", index, (object)Val5);
                    ++index;
                }
            }
            // Added even when no row matched.
            dataTable.Rows.Add(1);
        }

        /// <summary>
        /// Uses the same matching and output indexing as GetSerialData but copies the batch
        /// columns, which are always written. It also adds one empty row after the loop.
        /// </summary>
        private void GetBatchData(
          string lplCode,
          int lplItmsCode,
          DataTable dataTable,
          DBDataSource db)
        {
            int size = db.Size;
            if (size == 0)
                return;
            int index = 0;
            for (int index1 = 0; index1 < size; ++index1)
            {
                string str = db.GetValue("U_LplCode", index1);
                int num = Convert.ToInt32(db.GetValue("U_LplItmsCode", index1));
                if (str == lplCode && num == lplItmsCode)
                {
                    dataTable.Rows.Add(1);
                    dataTable.SetValue("U_LplCode", index, (object)str);
                    dataTable.SetValue("U_LplItmsCode", index, (object)num);
                    string Val1 = db.GetValue("U_LplBatchNumCode", index1);
                    dataTable.SetValue("U_LplBatchNumCode", index, (object)Val1);
                    string Val2 = db.GetValue("U_BnDistNumber", index1);
                    dataTable.SetValue("U_BnDistNumber", index, (object)Val2);
                    string Val3 = db.GetValue("U_Qty", index1);
                    dataTable.SetValue("U_Qty", index, (object)Val3);
                    ++index;
                }
            }
            dataTable.Rows.Add(1);
        }
    }
}
