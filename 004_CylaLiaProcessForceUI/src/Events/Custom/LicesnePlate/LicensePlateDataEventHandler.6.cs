/*
 * Runs the data events of the licence plate form that HandleEvent accepts. Before an add, it
 * builds a licence plate document from the form and lets that document decide whether the add goes
 * ahead. After the add, it reports the result and resets the form to an empty document in add
 * mode. The licplateobject field carries the document from the before-add handler to the after-add
 * handler, so the two must run as a pair. When a record loads outside OK mode, the form's
 * warehouse code is stored by form ID in the two LicensePlateJournalEventStorage dictionaries, and
 * the update handler compares those entries.
 */
using System;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Data;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicesnePlate
{
    partial class LicensePlateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public LicensePlateDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Each add creates a new document and replaces whatever the previous add left in
                // licplateobject.
                licplateobject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_LicencePlate) as ILicencePlate;

                (licplateobject as API.Core.UIUDOBean).LoadFromForm(form);
            
                // LoadToFormBeforeAdd returns the flag that decides whether the add proceeds;
                // false cancels it.
                SetBubbleEvent((licplateobject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (UDOException ex)
            {
                (licplateobject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                (licplateobject as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(false);
                // For exceptions other than UDOException, the document gets AfterAdd(false)
                // instead of a reload before the add is cancelled.
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// This uses the document that OnFormDataAddBefore stored and passes it whether the add
        /// succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            (licplateobject as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            // A new empty document is loaded into the form, focus goes to lplWhsCode, and add mode
            // is restored so the next plate can be entered.
            var form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
            (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_LicencePlate) as ILicencePlate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            (form.Items.Item("lplWhsCode").Specific as SAPbouiCOM.EditText).Active = true;
            form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both dictionaries are indexed by form ID without a key check, so a form with no
                // entry throws here and the catch below cancels the update with that message.
                if (LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] != LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID])
                {
                    SAPbouiCOM.Form form = businessObjectInfo.CurrentForm; 
                    ILicencePlate licencePlateDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_LicencePlate) as ILicencePlate;
                    (licencePlateDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // For example, with original W1 and current W2, ChangeWarehouseCode runs with
                    // W1 and false, then with W2 and true, in that order.
                    licencePlateDocument.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID], false);
                    licencePlateDocument.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID], true);
                    // Both entries are reset to the document's U_WhsCode, so the next update finds
                    // no difference unless the code changes again.
                    LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] = licencePlateDocument.U_WhsCode;
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID] = licencePlateDocument.U_WhsCode;
                }
            }
            catch (UDOException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
        }
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            // In OK mode the BatchNumbers and SerialNumbers tables are emptied, and the count
            // checks skip Clear on tables that are already empty.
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


            // In any other mode, the loaded warehouse code becomes both the original and the
            // current code for this form.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                ILicencePlate licencePlateDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_LicencePlate) as ILicencePlate;
                (licencePlateDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // An existing key is overwritten rather than added, because calling Add again for
                // the same form ID on a later load would throw.
                if (LicensePlateJournalEventStorage.WarehouseOriginalCode.ContainsKey(form.UniqueID))
                {
                    LicensePlateJournalEventStorage.WarehouseOriginalCode[form.UniqueID] = licencePlateDocument.U_WhsCode;
                }
                else
                {
                    LicensePlateJournalEventStorage.WarehouseOriginalCode.Add(form.UniqueID, licencePlateDocument.U_WhsCode);
                }

                if (LicensePlateJournalEventStorage.WarehouseCurrentCode.ContainsKey(form.UniqueID))
                {
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[form.UniqueID] = licencePlateDocument.U_WhsCode;
                }
                else
                {
                    LicensePlateJournalEventStorage.WarehouseCurrentCode.Add(form.UniqueID, licencePlateDocument.U_WhsCode);
                }
                (licencePlateDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            }
        }
        /// <summary>
        /// Only forms whose FormTypeEx exactly equals this string reach the handlers above.
        /// </summary>
        public override bool  HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_LicPlate");
        }
    }
}
