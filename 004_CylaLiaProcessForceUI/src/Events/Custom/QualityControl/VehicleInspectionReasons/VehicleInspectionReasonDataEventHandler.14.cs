/*
 * Runs SAP Business One form data events for the vehicle inspection reason form, which the
 * EnableEvent attribute and HandleEvent both tie to the same form type string. The before-add,
 * before-update, before-delete and after-load handlers each build a vehicle inspection reason UDO
 * through UdoFactoryClass and fill it from the form with LoadFromForm. Each then checks the UDO or
 * writes values back to the form. A failed check or an exception in a before event cancels the
 * action through SetBubbleEvent with a translated message. Update is split across two events:
 * OnFormDataUpdateBefore stores the form and UDO in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reads them, so the before handler must run first for the same form.
 * Handlers freeze the form while working and release COM objects in finally blocks.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Messaging;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_VehInspRsn")]
    class VehicleInspectionReasonDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public VehicleInspectionReasonDataEventHandler()
        {

        }

        /// <summary>
        /// Checks the form contents before SAP adds the record, and cancels the add if the UDO
        /// rejects them.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons.IVehicleInspectionReason udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DcVehInspRsn);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);

                // A false result cancels the add, and the message carries the UDO's
                // ErrorDescription.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // Any exception while building or checking the UDO also cancels the add, so the
                // record is never saved unchecked.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on success, rejection and exception alike, so the form is never left
                // frozen.
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a successful add, clears the group name and group task class user data sources so
        /// the next entry starts blank.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.Items items = form.Items;

            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource txt_GroupName = userDataSources.Item("CviGNmDs");
            SAPbouiCOM.UserDataSource cbx_GroupTaskClass = userDataSources.Item("CviGTCDs");

            // This handler has no catch, so an exception still passes through the finally block
            // and then leaves the method.
            try
            {
                form.Freeze(true);

                txt_GroupName.ValueEx = "";
                cbx_GroupTaskClass.ValueEx = "";
            }
            finally
            {
                // COM objects are released in reverse order of how they were fetched, ending with
                // the form.
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(cbx_GroupTaskClass);
                Core.DI.Tools.Memory.ReleaseComObject(txt_GroupName);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                Core.DI.Tools.Memory.ReleaseComObject(items);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// tempForm is not frozen or released here, because OnFormDataUpdateAfter reads it again.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DcVehInspRsn);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update and shows the UDO's ErrorDescription.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as API.Core.UIUDOBean).ErrorDescription));
                }

            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Writes the UDO prepared in OnFormDataUpdateBefore back onto tempForm once the update has
        /// been saved.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // This is an after event, so errors go to the status bar instead of cancelling
                // through SetBubbleEvent.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Blocks the delete when the UDO reports it cannot be deleted, and otherwise clears the
        /// two group user data sources before SAP deletes the record.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons.IVehicleInspectionReason udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DcVehInspRsn);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!udo.CanDelete())
                {
                    // No detail is passed with this message, unlike the add and update errors.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Returning from inside the try still runs the outer finally, which unfreezes
                    // and releases the form.
                    return;
                }

                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;

                SAPbouiCOM.UserDataSource txt_GroupName = userDataSources.Item("CviGNmDs");
                SAPbouiCOM.UserDataSource cbx_GroupTaskClass = userDataSources.Item("CviGTCDs");

                // The inner finally releases the data source objects even if clearing fails. That
                // exception then reaches the outer catch and cancels the delete.
                try
                {
                    txt_GroupName.ValueEx = "";
                    cbx_GroupTaskClass.ValueEx = "";
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(cbx_GroupTaskClass);
                    Core.DI.Tools.Memory.ReleaseComObject(txt_GroupName);
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record is loaded, the rebuilt UDO writes its values onto the form through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons.IVehicleInspectionReason udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DcVehInspRsn);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                // Writing values can make the form look edited, so the form is reset to OK mode. A
                // form in view mode is left unchanged, so it does not become editable.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // A load error is only reported. The loaded data stays on the form, since nothing
                // cancels here.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);


                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Only forms of type DORBEFEN_VehInspRsn are handled, which matches the form type in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";
        }
    }
}
