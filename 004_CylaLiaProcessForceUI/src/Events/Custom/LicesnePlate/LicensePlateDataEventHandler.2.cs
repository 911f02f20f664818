/*
 * Handles data events on license plate forms by moving their data between the form and a licence
 * plate document made by the UDO factory. An add is split into two steps that share
 * licplateobject: the before-add handler fills it from the form, and the after-add handler reports
 * the outcome to that same object, so the before-add must run first. A load records each form's
 * warehouse code twice in LicensePlateJournalEventStorage, as original and as current, keyed by
 * form UID. Before an update the two are compared, and if they differ the document's warehouse is
 * changed.
 */
using System;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;

using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicesnePlate
{
    internal partial class LicensePlateDataEventHandler : ApplicationDataEvent
    {
        public LicensePlateDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // licplateobject is replaced on every add and is read again by OnFormDataAddAfter.
                licplateobject = Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.udoLicPlate) as ILicencePlate;
                (licplateobject as UIUDOBean).LoadFromForm(form);
                // The result of LoadToFormBeforeAdd decides whether the add goes ahead; false
                // cancels it.
                SetBubbleEvent((licplateobject as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (UDOException exc)
            {
                (licplateobject as UIUDOBean).LoadFromForm(form);
                // A UDO error cancels the add and shows the exception's message.
                SetBubbleEvent(false, exc.Message);
            }
            catch (Exception exc)
            {
                (licplateobject as UIUDOBean).AfterAdd(false);
                // For any other error the object is told the add failed, and then the add is
                // cancelled.
                SetBubbleEvent(false, exc.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (licplateobject as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

                // Once the add has run, a new blank document is loaded into the active form, focus
                // moves to the warehouse field and the form goes back to add mode, ready for the
                // next plate.
                SAPbouiCOM.Form parentForm = ConnectionHolder.Application.Forms.ActiveForm;
                (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoLicPlate) as ILicencePlate as UIUDOBean).LoadToForm(parentForm);

                (parentForm.Items.Item("lplWhsCode").Specific as SAPbouiCOM.EditText).Active = true;
                parentForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both codes are set on load; they differ only if the current code has changed
                // since then.
                if (LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] != LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID])
                {
                    SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                    ILicencePlate doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoLicPlate) as ILicencePlate;
                    (doc as UIUDOBean).LoadFromForm(form);

                    // The original code is passed with false, then the current code with true. For
                    // example, original W1 and current W2 give ChangeWarehouseCode(W1, false)
                    // followed by ChangeWarehouseCode(W2, true).
                    doc.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID], false);
                    doc.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID], true);

                    // Both entries are reset to the document's code, so the next update makes no
                    // change until the warehouse changes again.
                    LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] = doc.U_WhsCode;
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID] = doc.U_WhsCode;
                }

            }
            catch (UDOException e)
            {
                SetBubbleEvent(false, e.Message);
            }
            catch (Exception e)
            {
                // Any failure during the update cancels it with the exception's message.
                SetBubbleEvent(false, e.Message);
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    // In OK mode both tables are emptied when they have rows.
                    SAPbouiCOM.DataTable oDataTable_1 = form.DataSources.DataTables.Item("BatchNumbers");
                    if (oDataTable_1.Rows.Count > 0)
                        oDataTable_1.Rows.Clear();

                    SAPbouiCOM.DataTable oDataTable_2 = form.DataSources.DataTables.Item("SerialNumbers");
                    if (oDataTable_2.Rows.Count > 0)
                        oDataTable_2.Rows.Clear();
                }

                // In any other mode, the loaded warehouse code becomes both the original and the
                // current value for this form.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    ILicencePlate doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoLicPlate) as ILicencePlate;
                    (doc as UIUDOBean).LoadFromForm(form);

                    // An existing entry is overwritten rather than added, so loading the same form
                    // again does not throw.
                    if (LicensePlateJournalEventStorage.WarehouseOriginalCode.ContainsKey(form.UniqueID))
                    {
                        LicensePlateJournalEventStorage.WarehouseOriginalCode[form.UniqueID] = doc.U_WhsCode;
                    }
                    else
                    {
                        LicensePlateJournalEventStorage.WarehouseOriginalCode.Add(form.UniqueID, doc.U_WhsCode);
                    }

                    if (LicensePlateJournalEventStorage.WarehouseCurrentCode.ContainsKey(form.UniqueID))
                    {
                        LicensePlateJournalEventStorage.WarehouseCurrentCode[form.UniqueID] = doc.U_WhsCode;
                    }
                    else
                    {
                        LicensePlateJournalEventStorage.WarehouseCurrentCode.Add(form.UniqueID, doc.U_WhsCode);
                    }

                    (doc as UIUDOBean).LoadToForm(form);
                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this type are handled here.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_LicPlate");
        }
    }
}
