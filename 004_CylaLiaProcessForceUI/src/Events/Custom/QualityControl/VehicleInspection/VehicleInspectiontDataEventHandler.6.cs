/*
 * Handles the data events of the vehicle inspection form: before add, before update, after update,
 * before delete and after load. Each handler gets a vehicle inspection document from the factory,
 * fills it from the form with LoadFromForm, then runs a check or writes it back to the form. In
 * the before handlers, a failed check or any exception calls SetBubbleEvent(false, message) with a
 * translated message, which cancels the action. OnFormDataUpdateBefore stores the form and the
 * document in the tempForm and tempUdo fields, and OnFormDataUpdateAfter reuses them, so the two
 * must run in that order.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    internal partial class VehicleInspectiontDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectiontDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, and puts the document's
        /// ErrorDescription in the message.
        /// </summary>
        [Log()]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken before the try block so that the finally block can always unfreeze
            // it and release the COM reference.
            Form currentform = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document writes back to it. The
                // Freeze(false) in the finally block undoes it.
                currentform.Freeze(true);
                IVehicleInspection UDO = UdoFactoryClass.CreateDocument(ObjectTypes.HeadOfVehicleInspections);
                (UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm((currentform));
                if(!(UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd((currentform)))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", UDO.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, so an add whose check threw does not go
                // ahead.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentform.Freeze(false);
                // The form is released only after it is unfrozen, because that is its last use in
                // this handler.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentform);
            }
        }

        /// <summary>
        /// Unlike the add handler, this one does not freeze or release the form. It keeps the form
        /// and document in fields because OnFormDataUpdateAfter needs them.
        /// </summary>
        [Log()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Each update overwrites these fields, so they always hold the latest update's
                // form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(ObjectTypes.HeadOfVehicleInspections);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm((tempForm));
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate((tempForm)))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// First writes the document stored by the update-before handler back to the form. Then, if
        /// the update succeeded, puts the event's form into OK mode and sets the user data source
        /// "Load" to "4".
        /// </summary>
        [Log()]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) runs in both the success and the error branch, so the form is
                // unfrozen either way.
                tempForm.Freeze(false);
            }
            catch (System.Exception _e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", _e.Message);
                ExceptionHandler.RegisterError(_e.Message, true, _e);
            }

            // From here on the handler uses the event's current form, not tempForm, and does not
            // release it.
            Form currentform = businessObjectInfo.CurrentForm;
            try
            {
                currentform.Freeze(true);
                if (businessObjectInfo.ActionSuccess)
                {
                    currentform.Mode = BoFormMode.fm_OK_MODE;
                    // Item throws when the "Load" data source does not exist yet. The catch then
                    // adds it as a short number and sets the value. Later updates only set it.
                    try
                    { currentform.DataSources.UserDataSources.Item("Load").Value = "4"; }
                    catch
                    {
                        currentform.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER);
                        currentform.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                currentform.Freeze(false);
            }
        }

        /// <summary>
        /// Blocks the delete when CanDelete returns false. That message carries no detail, while
        /// exceptions report their own message.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentform = businessObjectInfo.CurrentForm;
            try
            {
                currentform.Freeze(true);
                IVehicleInspection UDO = UdoFactoryClass.CreateDocument(ObjectTypes.HeadOfVehicleInspections);
                (UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm((currentform));
                if (!UDO.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentform.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentform);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentform = businessObjectInfo.CurrentForm;
            // The document is created before the try block, so an exception from the factory is
            // not caught or shown by this handler.
            IVehicleInspection UDO = UdoFactoryClass.CreateDocument(ObjectTypes.HeadOfVehicleInspections);
            try
            {
                currentform.Freeze(true);
                (UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm((currentform));
                // A null, empty or whitespace U_ObjType is set to "20" before the document writes
                // back to the form.
                if (string.IsNullOrWhiteSpace(UDO.U_ObjType))
                    UDO.U_ObjType = "20";
                (UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(currentform);
                // View mode is kept. Any other mode becomes OK mode after a load.
                if (currentform.Mode != BoFormMode.fm_VIEW_MODE)
                    currentform.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception _e)
            {
                // A load error is shown on the status bar instead of being passed to
                // SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", _e.Message);
                ExceptionHandler.RegisterError(_e.Message, true, _e);
            }
            finally
            {
                currentform.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentform);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_VehInsp reach the handlers above. The value matches the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInsp";
        }
    }
}
