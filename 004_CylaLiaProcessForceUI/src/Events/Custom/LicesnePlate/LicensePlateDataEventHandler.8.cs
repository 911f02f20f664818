/*
 * Moves values between the SAP Business One licence plate form and a licence plate document
 * created through UdoFactoryClass whenever the form's data events fire. The add-before step keeps
 * its document in the licplateobject field, and the add-after step reuses that same object, so the
 * two must run in that order for one add. Loading a record stores the document's warehouse code
 * under the form's unique ID, as both the original and the current code, in
 * LicensePlateJournalEventStorage. The update-before step compares those two codes and applies the
 * change only when they differ. Failures cancel the event through SetBubbleEvent with the
 * exception's message.
 */
using CylaLia.Core;
using CylaLia.Core.Application;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicesnePlate
{
    internal partial class LicensePlateDataEventHandler : ApplicationDataEvent
    {
        public LicensePlateDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Builds a fresh document from the form, then passes the result of LoadToFormBeforeAdd to
        /// SetBubbleEvent, so a false result stops the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                licplateobject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as ILicencePlate;
                (licplateobject as UIUDOBean).LoadFromForm(oForm);
                SetBubbleEvent((licplateobject as UIUDOBean).LoadToFormBeforeAdd(oForm));
            }
            catch (UDOException ex)
            {
                (licplateobject as UIUDOBean).LoadFromForm(oForm);
                // On a UDOException the document is loaded from the form again before the add is
                // cancelled.
                SetBubbleEvent(false, ex.Message);
            }
            catch (System.Exception ex)
            {
                (licplateobject as UIUDOBean).AfterAdd(false);
                // Any other exception first reports a failed add to the stored document through
                // AfterAdd(false), then cancels.
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Passes the add's outcome to the document kept by the add-before step. It then loads a
        /// newly created document into the form, focuses lplWhsCode and returns the form to add
        /// mode for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            (licplateobject as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as ILicencePlate as UIUDOBean).LoadToForm(oForm);
            (oForm.Items.Item("lplWhsCode").Specific as EditText).Active = true;
            oForm.Mode = BoFormMode.fm_ADD_MODE;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reads both storage entries for this form, which the load step creates. Only a
                // changed code runs the block. Example: original 01 and current 02 calls
                // ChangeWarehouseCode with 01 and false, then with 02 and true.
                if (LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] != LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID])
                {
                    Form oForm = businessObjectInfo.CurrentForm;
                    var oLicencePlate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as ILicencePlate;

                    (oLicencePlate as UIUDOBean).LoadFromForm(oForm);
                    oLicencePlate.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID], false);
                    oLicencePlate.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID],true);

                    // Both entries take the document's resulting warehouse code, so a later update
                    // with no new change skips the block.
                    LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] = oLicencePlate.U_WhsCode;
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID] =  oLicencePlate.U_WhsCode;
                }
            }
            catch (UDOException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            // In OK mode the BatchNumbers and SerialNumbers data tables are cleared, but only when
            // they hold rows.
            if (oForm.Mode == BoFormMode.fm_OK_MODE)
            {
                DataTable oUDO_BatchNumbers = oForm.DataSources.DataTables.Item("BatchNumbers");
                if (oUDO_BatchNumbers.Rows.Count > 0)
                {
                    oUDO_BatchNumbers.Rows.Clear();
                }

                DataTable oUDO_SerialNumbers = oForm.DataSources.DataTables.Item("SerialNumbers");
                if (oUDO_SerialNumbers.Rows.Count > 0)
                {
                    oUDO_SerialNumbers.Rows.Clear();
                }
            }

            // In any other mode the warehouse code read from the form becomes both the original
            // and the current code for this form ID. An existing entry is overwritten, otherwise a
            // new one is added. The document is then written back to the form.
            if (oForm.Mode != BoFormMode.fm_OK_MODE)
            {
                var oLicencePlate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as ILicencePlate;
                (oLicencePlate as UIUDOBean).LoadFromForm(oForm);

                if (LicensePlateJournalEventStorage.WarehouseOriginalCode.ContainsKey(oForm.UniqueID))
                {
                    LicensePlateJournalEventStorage.WarehouseOriginalCode[oForm.UniqueID] = oLicencePlate.U_WhsCode;
                }
                else
                {
                    LicensePlateJournalEventStorage.WarehouseOriginalCode.Add(oForm.UniqueID, oLicencePlate.U_WhsCode);
                }

                if (LicensePlateJournalEventStorage.WarehouseCurrentCode.ContainsKey(oForm.UniqueID))
                {
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[oForm.UniqueID] = oLicencePlate.U_WhsCode;
                }
                else
                {
                    LicensePlateJournalEventStorage.WarehouseCurrentCode.Add(oForm.UniqueID, oLicencePlate.U_WhsCode);
                }

                (oLicencePlate as UIUDOBean).LoadToForm(oForm);
            }
        }

        /// <summary>
        /// The comparison is ordinal and case sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Handles only forms of type DORBEFEN_LicPlate.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_LicPlate");
        }
    }
}
