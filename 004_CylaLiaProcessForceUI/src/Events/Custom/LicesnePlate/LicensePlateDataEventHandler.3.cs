/*
 * Handles form data events for license plate forms of one form type, keeping a license plate
 * document object in step with the form. Before an add, it reads the form into a new plate and
 * lets that object decide whether the add goes ahead. After the add, it reports the outcome to the
 * same object and resets the form for the next entry. Loading records each form's warehouse code
 * as both an original and a current entry in LicensePlateJournalEventStorage, and an update moves
 * the plate between warehouses when those two differ. The add steps share licplateobject, so
 * OnFormDataAddAfter depends on OnFormDataAddBefore having run first.
 */
using System;

using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicesnePlate
{
    using CylaLia.ProcessForce.UI.Events.Helpers;
    internal partial class LicensePlateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public LicensePlateDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // A fresh plate is built on each add attempt and kept in licplateobject so the
                // after-add handler reports to this same instance.
                licplateobject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptLicencePlate) as API.Documents.LicencePlate.ILicencePlate;
                ((API.Core.UIUDOBean)licplateobject).LoadFromForm(form);
                // The bool returned by LoadToFormBeforeAdd becomes the bubble flag, so a false
                // result stops the add.
                this.SetBubbleEvent(((API.Core.UIUDOBean)licplateobject).LoadToFormBeforeAdd(form));
            }
            catch (API.Core.UDOException ex)
            {
                ((API.Core.UIUDOBean)licplateobject).LoadFromForm(form);
                // A UDO failure reloads the form values into the plate before cancelling the add
                // with the exception's message, while any other failure instead tells the plate
                // the add did not succeed.
                this.SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                ((API.Core.UIUDOBean)licplateobject).AfterAdd(false);
                this.SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// ActionSuccess is passed on first so the plate learns whether the add was saved.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            ((API.Core.UIUDOBean)licplateobject).AfterAdd(businessObjectInfo.ActionSuccess);
            // A new, empty plate is loaded into the form, the warehouse field gets focus and the
            // form is put back into add mode for the next plate.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            ((API.Core.UIUDOBean)(API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptLicencePlate) as API.Documents.LicencePlate.ILicencePlate))
                .LoadToForm(form);
            ((SAPbouiCOM.EditText)form.Items.Item("lplWhsCode").Specific).Active = true;
            form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both entries for this form are read by indexer, so they must already have been
                // stored by OnFormDataLoadAfter; any exception here cancels the update with its
                // message.
                if (LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] != LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID])
                {                    
                    SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                    var licPlate = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptLicencePlate) as API.Documents.LicencePlate.ILicencePlate;
                    (licPlate as API.Core.UIUDOBean).LoadFromForm(form);
                    // The plate is first taken out of the original warehouse (false) and then
                    // placed in the current one (true). Both entries are then set to the plate's
                    // warehouse code, so a repeat update with no change skips this block.
                    licPlate.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID], false);
                    licPlate.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID], true);

                    LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] = licPlate.U_WhsCode;
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID] = licPlate.U_WhsCode;
                }
            }
            catch (API.Core.UDOException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            // In OK mode the batch and serial number tables are emptied, so the loaded record
            // shows no batch or serial rows.
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                SAPbouiCOM.DataTable batchData = form.DataSources.DataTables.Item("BatchNumbers");
                if (batchData.Rows.Count > 0)
                {
                    batchData.Rows.Clear();
                }

                SAPbouiCOM.DataTable serialData = form.DataSources.DataTables.Item("SerialNumbers");
                if (serialData.Rows.Count > 0)
                {
                    serialData.Rows.Clear();
                }
            }

            // In every other mode the plate's warehouse code becomes both entries for this form,
            // overwritten if present so each load resets them, and the plate is then written back
            // to the form.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                API.Documents.LicencePlate.ILicencePlate licPlate = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptLicencePlate) as API.Documents.LicencePlate.ILicencePlate;
                (licPlate as API.Core.UIUDOBean).LoadFromForm(form);
                if (LicensePlateJournalEventStorage.WarehouseOriginalCode.ContainsKey(form.UniqueID))
                {
                    LicensePlateJournalEventStorage.WarehouseOriginalCode[form.UniqueID] = licPlate.U_WhsCode;
                }
                else
                {
                    LicensePlateJournalEventStorage.WarehouseOriginalCode.Add(form.UniqueID, licPlate.U_WhsCode);
                }
                if (LicensePlateJournalEventStorage.WarehouseCurrentCode.ContainsKey(form.UniqueID))
                {
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[form.UniqueID] = licPlate.U_WhsCode;
                }
                else
                {
                    LicensePlateJournalEventStorage.WarehouseCurrentCode.Add(form.UniqueID, licPlate.U_WhsCode);
                }

                (licPlate as API.Core.UIUDOBean).LoadToForm(form);
            }
        }


        /// <summary>
        /// Only forms of type DORBEFEN_LicPlate are routed to this handler.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals here is ordinal and case-sensitive, so only an exact type match
            // returns true.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_LicPlate");
        }

    }
}
