/*
 * Guards add, update, delete and load on the vehicle inspection form by mirroring each data event
 * into an inspection object. Each handler creates the object through UdoFactoryClass and fills it
 * from the form with LoadFromForm. It then either validates the object, blocking the action
 * through SetBubbleEvent with a translated message, or writes it back to the form. Update spans
 * two events: the before handler keeps the form and object in tempForm and tempUdo, and the after
 * handler writes that object back, so the two must run in that order on one instance. HandleEvent
 * limits all of this to forms of type DORBEFEN_VehInsp.
 */
using System;

using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections;
using VehicleInspectionUDO = CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    class VehicleInspectiontDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectiontDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while it is read and validated. The finally block
                // unfreezes it and releases the COM reference even when validation fails or
                // throws.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MAIN) as VehicleInspectionUDO.IVehicleInspection;
                (udo as UIUDOBean).LoadFromForm(form, true);

                // When LoadToFormBeforeAdd returns false, the add is blocked and the object's
                // ErrorDescription is shown.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also blocks the add. It is registered with ExceptionHandler after
                // the message is set.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields rather than locals because OnFormDataUpdateAfter reuses them.
                // For the same reason, the form is not released here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MAIN) as VehicleInspectionUDO.IVehicleInspection;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the object kept by the before handler back to the form. If that fails, the
            // form is still unfrozen and the error goes to the status bar instead of cancelling
            // anything.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }


            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only a successful update puts the form back into OK mode and sets the Load user
                // data source.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;

                    try
                    {
                        // Item throws when the Load data source does not exist yet. The catch then
                        // adds it as a short number of size 5 and sets the same value, so both
                        // paths end with the value set.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch (Exception exc)
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MAIN) as VehicleInspectionUDO.IVehicleInspection;
                (udo as UIUDOBean).LoadFromForm(form, true);
                // When CanDelete returns false, the delete is blocked with a fixed message that
                // carries no detail.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("ObdaRoControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The object is created outside the try. A factory failure is therefore not caught
            // here, and the form has not been frozen yet.
            var udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MAIN) as VehicleInspectionUDO.IVehicleInspection;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // A blank or whitespace U_ObjType defaults to the integer value of
                // BoLinkedObject.lf_GoodsReceiptPO as text, set before the object is written back
                // to the form.
                if (string.IsNullOrWhiteSpace(udo.U_ObjType))
                {
                    udo.U_ObjType = ((int)BoLinkedObject.lf_GoodsReceiptPO).ToString();
                }

                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // View mode is left unchanged. The return still runs the finally block, so the
                // form is unfrozen and released on both paths.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only the vehicle inspection form type is handled here, and every other form type is
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInsp";
        }
    }
}
