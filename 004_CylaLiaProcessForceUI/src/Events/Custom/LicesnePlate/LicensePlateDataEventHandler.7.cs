/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_LicPlate". Before an add, it builds
 * a licence plate object from the active form, and that object's result decides whether the add
 * goes ahead. After the add, the form is reset to a new object in add mode. On load, the warehouse
 * code is stored per form UniqueID in two shared dictionaries. Before an update, those entries are
 * compared and the warehouse is moved when they differ, so a load must have run for the form
 * first.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicesnePlate
{
    [ExtremelyLogged]
    internal class LicensePlateDataEventHandler : ApplicationDataEvent
    {
        public LicensePlateDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _cForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // The object is kept in the licplateobject field so that OnFormDataAddAfter can
                // call AfterAdd on this same instance.
                licplateobject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlate) as ILicencePlate;

                (licplateobject as UIUDOBean).LoadFromForm(_cForm);

                // The bool returned by LoadToFormBeforeAdd goes to SetBubbleEvent, so a false
                // result refuses the add.
                SetBubbleEvent((licplateobject as UIUDOBean).LoadToFormBeforeAdd(_cForm));
            }
            catch (UDOException udoException)
            {
                (licplateobject as UIUDOBean).LoadFromForm(_cForm);
                // On a UDO error, the form data is read into the object again before the add is
                // refused with the error message.
                SetBubbleEvent(false, udoException.Message);
            }
            catch (Exception exception)
            {
                (licplateobject as UIUDOBean).AfterAdd(false);
                // Any other error reports a failed add to the object and refuses the add with the
                // message.
                SetBubbleEvent(false, exception.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            (licplateobject as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

            Form currentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // A fresh, empty object is loaded onto the form so that it is ready for the next
            // entry.
            ILicencePlate newLicencePlate = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlate) as ILicencePlate;
            (newLicencePlate as UIUDOBean).LoadToForm(currentForm);

            // focus to whse
            (currentForm.Items.Item("lplWhsCode").Specific as EditText).Active = true;
            currentForm.Mode = BoFormMode.fm_ADD_MODE;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both codes are keyed by form UID and are filled by OnFormDataLoadAfter. The move
                // runs only when they differ, for example original "01" and current "02".
                if (LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] != LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID])
                {
                    Form frm = businessObjectInfo.CurrentForm;
                    ILicencePlate licencePlate = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlate) as ILicencePlate;
                    (licencePlate as UIUDOBean).LoadFromForm(frm);

                    // The old warehouse code is passed with false first, then the new one with
                    // true, in that order.
                    licencePlate.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID], false);
                    licencePlate.ChangeWarehouseCode(LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID], true);
                    // Both entries are set to the object's U_WhsCode, so a later update with no
                    // edit does not repeat the move.
                    LicensePlateJournalEventStorage.WarehouseOriginalCode[businessObjectInfo.FormUID] = licencePlate.U_WhsCode;
                    LicensePlateJournalEventStorage.WarehouseCurrentCode[businessObjectInfo.FormUID] = licencePlate.U_WhsCode;
                }
            }
            catch (UDOException udoEx)
            {
                // A failure in the lookup or the move refuses the update with its message.
                SetBubbleEvent(false, udoEx.Message);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // In OK mode, the batch and serial number tables are emptied, and the warehouse
            // tracking below is skipped.
            if (form.Mode == BoFormMode.fm_OK_MODE)
            {
                DataTable batchNumbers = form.DataSources.DataTables.Item("BatchNumbers");
                if (batchNumbers.Rows.Count > 0)
                    batchNumbers.Rows.Clear();
                DataTable serialNumbers = form.DataSources.DataTables.Item("SerialNumbers");
                if (serialNumbers.Rows.Count > 0)
                    serialNumbers.Rows.Clear();
            }

            if (form.Mode != BoFormMode.fm_OK_MODE)
            {
                ILicencePlate licencePlate = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlate) as ILicencePlate;
                (licencePlate as UIUDOBean).LoadFromForm(form);
                // The entry is overwritten or added, so a reload of the same form does not fail on
                // an existing key. Original and current both start equal, which means no move
                // until the current code changes.
                if (LicensePlateJournalEventStorage.WarehouseOriginalCode.ContainsKey(form.UniqueID)) LicensePlateJournalEventStorage.WarehouseOriginalCode[form.UniqueID] = licencePlate.U_WhsCode; else LicensePlateJournalEventStorage.WarehouseOriginalCode.Add(form.UniqueID, licencePlate.U_WhsCode);
                if (LicensePlateJournalEventStorage.WarehouseCurrentCode.ContainsKey(form.UniqueID)) LicensePlateJournalEventStorage.WarehouseCurrentCode[form.UniqueID] = licencePlate.U_WhsCode; else LicensePlateJournalEventStorage.WarehouseCurrentCode.Add(form.UniqueID, licencePlate.U_WhsCode);
                (licencePlate as UIUDOBean).LoadToForm(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only this form type is routed to the handler. string.Equals is an exact,
            // case-sensitive match.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_LicPlate");
        }
    }
}
