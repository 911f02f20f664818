/*
 * Handles data events for licence plate forms in the SAP Business One UI, working through a
 * licence plate document built from the form. Before an add, the document is read from the active
 * form, and the result of LoadToFormBeforeAdd decides whether the add goes ahead. After the add,
 * the form is reset to a fresh document in add mode. On load and before update, two per-form
 * warehouse code entries in LicensePlateJournalEventStorage, keyed by form unique ID, track
 * whether the plate's warehouse changed. The licplateobject field set before an add is read again
 * after it, so the two add handlers must run as a pair.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicesnePlate
{
    partial class LicensePlateDataEventHandler : ApplicationDataEvent
    {
        public LicensePlateDataEventHandler() : base()
        {

        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The document kept here is the one OnFormDataAddAfter later passes the add
                // outcome to.
                licplateobject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_LicencePlate) as ILicencePlate;

                (licplateobject as UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeAdd cancels the add.
                SetBubbleEvent((licplateobject as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (UDOException err)
            {
                (licplateobject as UIUDOBean).LoadFromForm(form);
                // The document is read from the form again before the add is cancelled with the
                // exception's message.
                SetBubbleEvent(false, err.Message);
            }
            catch (Exception er)
            {
                (licplateobject as UIUDOBean).AfterAdd(false);
                // Any other failure reports a failed add to the document, then cancels with the
                // message.
                SetBubbleEvent(false, er.Message);
            }
        }

        /// <summary>
        /// Reports the add's real outcome to the document before clearing the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            (licplateobject as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            Form form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
            (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_LicencePlate) as ILicencePlate as UIUDOBean).LoadToForm(form);
            (form.Items.Item("lplWhsCode").Specific as EditText).Active = true;
            // Leaves the form ready for another entry, with focus on the warehouse field.
            form.Mode = BoFormMode.fm_ADD_MODE;
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Runs the transfer only when the warehouse set at load differs from the current
                // one.
                if (LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] != LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID])
                {
                    var form = businessObjectInfo.CurrentForm;
                    var licensePlate = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_LicencePlate) as ILicencePlate;
                    (licensePlate as UIUDOBean).LoadFromForm(form);
                    // The code first calls ChangeWarehouseCode with the original code and false,
                    // then with the current code and true.
                    licensePlate.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID], false);
                    licensePlate.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID], true);
                    // Both entries are set to the plate's resulting warehouse, so a later update
                    // with no new change skips this block.
                    LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] = licensePlate.U_WhsCode;
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID] = licensePlate.U_WhsCode;
                }
            }
            catch (UDOException err)
            {
                // Cancels the update and shows the message.
                SetBubbleEvent(false, err.Message);
            }
            catch (Exception er)
            {
                SetBubbleEvent(false, er.Message);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // In OK mode, leftover rows in the batch and serial number tables are cleared. The row
            // count checks skip empty tables.
            if(form.Mode == BoFormMode.fm_OK_MODE)
            {
                var dtBatchNums = form.DataSources.DataTables.Item("BatchNumbers");
                if(dtBatchNums.Rows.Count>0)
                    dtBatchNums.Rows.Clear();
                var dtSerialNums = form.DataSources.DataTables.Item("SerialNumbers");
                if (dtSerialNums.Rows.Count > 0)
                    dtSerialNums.Rows.Clear();
            }
            // Outside OK mode, the loaded warehouse becomes both the original and the current
            // value, so the two match until the user changes it.
            if (form.Mode != BoFormMode.fm_OK_MODE)
            {
                var licensePlate = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_LicencePlate) as ILicencePlate;
                (licensePlate as UIUDOBean).LoadFromForm(form);
                // The entry is overwritten if present and added otherwise, so loading the same
                // form again is handled without a duplicate key.
                if (LicensePlateJournalEventStorage.WarehouseOriginalCode.ContainsKey(form.UniqueID))
                {
                    LicensePlateJournalEventStorage.WarehouseOriginalCode[form.UniqueID] = licensePlate.U_WhsCode;
                }
                else
                {
                    LicensePlateJournalEventStorage.WarehouseOriginalCode.Add(form.UniqueID, licensePlate.U_WhsCode);
                }
                if (LicensePlateJournalEventStorage.WarehouseCurrentCode.ContainsKey(form.UniqueID))
                {
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[form.UniqueID] = licensePlate.U_WhsCode;
                }
                else
                {
                    LicensePlateJournalEventStorage.WarehouseCurrentCode.Add(form.UniqueID, licensePlate.U_WhsCode);
                }                
                (licensePlate as UIUDOBean).LoadToForm(form);
            }
        }


        /// <summary>
        /// The match is exact and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_LicPlate are handled by this class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_LicPlate");
        }
    }
}
