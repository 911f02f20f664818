/*
 * Handles the add, update and load events of license plate forms through an ILicencePlate document
 * from UdoFactoryClass, which is moved between the form and the document with LoadFromForm and
 * LoadToForm. On load, the plate's warehouse code is stored per form as both the original and the
 * current value in LicensePlateJournalEventStorage. Before an update, a difference between those
 * two values triggers a warehouse change on the document. Adding shares the licplateobject field,
 * so OnFormDataAddBefore must run before OnFormDataAddAfter for the same add.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicesnePlate
{
    partial class LicensePlateDataEventHandler : ApplicationDataEvent
    {
        public LicensePlateDataEventHandler() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The document goes into licplateobject rather than a local, so OnFormDataAddAfter
                // can report the outcome to this same object.
                licplateobject = UdoFactoryClass.CreateDocument("", ObjectTypes.TrackingForm) as ILicencePlate;
                (licplateobject as UIUDOBean).LoadFromForm(form);
                // The result of LoadToFormBeforeAdd decides whether the add goes ahead; false
                // cancels it.
                SetBubbleEvent((licplateobject as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (UDOException er)
            {
                (licplateobject as UIUDOBean).LoadFromForm(form);
                // The document is reloaded from the form, then the add is cancelled and the
                // exception message is shown.
                SetBubbleEvent(false, er.Message );
            }
            catch(Exception ex)
            {
                (licplateobject as UIUDOBean).AfterAdd(false);
                // For any other failure, the document is told the add did not succeed before the
                // add is cancelled.
                SetBubbleEvent(false, ex.Message  );
            }
            
        }

        /// <summary>
        /// Reports success or failure to the document from OnFormDataAddBefore, then loads a new
        /// document into the form, focuses the warehouse field and returns to add mode for another
        /// entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            (licplateobject as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            (UdoFactoryClass.CreateDocument("", ObjectTypes.TrackingForm) as ILicencePlate as UIUDOBean).LoadToForm(form);

            (form.Items.Item("lplWhsCode").Specific as SAPbouiCOM.EditText).Active = true;
            form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {


            try
            {
                // Both codes are equal right after a load, so this branch runs only when the
                // current code for this form has changed since then, for example from original W1
                // to current W2.
                if (LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] != LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID])
                {

                    SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                    ILicencePlate lp = UdoFactoryClass.CreateDocument("", ObjectTypes.TrackingForm) as ILicencePlate;


                    (lp as UIUDOBean).LoadFromForm(form);
                    // The old code is passed with false and then the new code with true, in that
                    // order.
                    lp.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID], false);
                    lp.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID], true);


                    // Both entries are reset to the document's resulting warehouse code, so a
                    // later update without a new change does not repeat the move.
                    LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] = lp.U_WhsCode;
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID] = lp.U_WhsCode;
                }
            }
            catch (CylaLia.ProcessForce.API.Core.UDOException er)
            {
                SetBubbleEvent(false, er.Message );
            }
            catch(Exception ex)
            {
                // Any failure cancels the update and shows its message.
                SetBubbleEvent(false, ex.Message );
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // In OK mode the batch and serial number tables are emptied; the Count checks skip
            // tables that are already empty.
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                SAPbouiCOM.DataTable dtBatchNumbers = form.DataSources.DataTables.Item("BatchNumbers");
                if (dtBatchNumbers.Rows.Count > 0)
                {
                    dtBatchNumbers.Rows.Clear();
                }
                SAPbouiCOM.DataTable dtSerialNumbers = form.DataSources.DataTables.Item("SerialNumbers");
                if (dtSerialNumbers.Rows.Count > 0)
                {
                    dtSerialNumbers.Rows.Clear();
                }
            }
            // In any other mode, the plate's warehouse code is stored as both the original and the
            // current value for this form, overwriting values from an earlier load.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {

                ILicencePlate lp = UdoFactoryClass.CreateDocument("", ObjectTypes.TrackingForm) as ILicencePlate;

                (lp as UIUDOBean).LoadFromForm(form);

                if (LicensePlateJournalEventStorage.WarehouseOriginalCode.ContainsKey(form.UniqueID))
                {
                    LicensePlateJournalEventStorage.WarehouseOriginalCode[form.UniqueID] = lp.U_WhsCode;
                }
                else
                {
                    LicensePlateJournalEventStorage.WarehouseOriginalCode.Add(form.UniqueID, lp.U_WhsCode);
                }

                if (LicensePlateJournalEventStorage.WarehouseCurrentCode.ContainsKey(form.UniqueID))
                {
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[form.UniqueID] = lp.U_WhsCode;
                }
                else
                {
                    LicensePlateJournalEventStorage.WarehouseCurrentCode.Add(form.UniqueID, lp.U_WhsCode);
                }

                (lp as UIUDOBean).LoadToForm(form);
            }



        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly DORBEFEN_LicPlate, compared case-sensitively,
            // are handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_LicPlate");
        }

    }
}
