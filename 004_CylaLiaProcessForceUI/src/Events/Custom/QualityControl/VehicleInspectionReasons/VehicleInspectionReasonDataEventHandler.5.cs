/*
 * Handles the SAP Business One data events of the vehicle inspection reason form, running each
 * through a UDO filled from the form's current contents. Before add, update and delete, a fresh
 * UDO reads the form and validates it, and the event is cancelled with a translated message when
 * validation fails or an exception is thrown. Update spans two events: the before-handler stores
 * the form and UDO in the tempForm and tempUdo fields, and the after-handler reads them back, so
 * those calls must come in that order. After add and before an allowed delete, the user data
 * sources CviGNmDs and CviGTCDs are blanked, and after load the UDO rewrites the form and sets it
 * to OK mode unless it is in view mode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    [EnableEvent("DORBEFEN_VehInspRsn")]
    internal partial class VehicleInspectionReasonDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionReasonDataEventHandler() { }

        /// <summary>
        /// Freezing first stops the form redrawing while the UDO reads and writes it; the finally
        /// block unfreezes and releases the form whether validation passes, fails or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IVehicleInspectionReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // LoadToFormBeforeAdd returns false when the UDO rejects the data; its
                // ErrorDescription becomes the message, and bubbling false stops the add.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and besides being shown the error is
                // registered with the exception handler.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs once the record has been added and blanks the two user data sources on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.Items tempItems = form.Items;
            SAPbouiCOM.DataSources tempDS = form.DataSources;
            SAPbouiCOM.UserDataSources tempUDS = tempDS.UserDataSources;
            SAPbouiCOM.UserDataSource tmp = tempUDS.Item("CviGNmDs");
            SAPbouiCOM.UserDataSource tmp1 = tempUDS.Item("CviGTCDs");
            try
            {
                form.Freeze(true);
                tmp.ValueEx = "";
                tmp1.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // COM wrappers are released child first, in reverse of the order they were
                // obtained, ending with the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tmp1);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tmp);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempUDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempItems);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and UDO go into fields instead of locals because OnFormDataUpdateAfter
                // reuses them; unlike add, the form is neither frozen nor released here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // On a false result the update is cancelled, with the UDO's ErrorDescription as
                // the message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reuses the UDO and form stored by OnFormDataUpdateBefore, writing the UDO back to
            // the form; the form is unfrozen on both the success and error paths.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already been carried out, so an error here is only shown on the
                // status bar instead of cancelling the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IVehicleInspectionReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // When CanDelete refuses, the delete is cancelled and the return skips the
                // clearing below, while the outer finally still unfreezes and releases the form.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                // The two user data sources are blanked only once the delete is allowed; the inner
                // finally releases these wrappers child first even if an assignment throws.
                SAPbouiCOM.DataSources tempDS = form.DataSources;
                SAPbouiCOM.UserDataSources tempUDS = tempDS.UserDataSources;
                SAPbouiCOM.UserDataSource tmp = tempUDS.Item("CviGNmDs");
                SAPbouiCOM.UserDataSource tmp1 = tempUDS.Item("CviGTCDs");
                try
                {
                    tmp.ValueEx = "";
                    tmp1.ValueEx = "";
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tmp1);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tmp);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempUDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempDS);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IVehicleInspectionReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in any mode other than view is put into OK mode after the UDO has written
                // to it; view mode is left unchanged.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load failure cannot be cancelled from an after-event, so it is only reported
                // and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the form type DORBEFEN_VehInspRsn is handled; events from any other form are
            // passed over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";
        }
    }
}
