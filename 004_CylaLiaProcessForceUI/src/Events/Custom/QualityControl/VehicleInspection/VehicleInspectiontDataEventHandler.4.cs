/*
 * Handles SAP Business One form data events for vehicle-inspection forms by building a
 * vehicle-inspection document from the form and letting it validate or refresh the form. Each
 * handler creates the document through the factory and fills it with LoadFromForm. It then either
 * checks the document or writes values back to the form. Calling SetBubbleEvent(false, …) cancels
 * the add, update or delete in the client. The update handlers share state: OnFormDataUpdateBefore
 * stores the form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so
 * the before event must come first.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.UDO;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using SAPbouiCOM;
using CoreFactory = CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    [ExtremelyVerbose(Include = true)]
    internal partial class VehicleInspectiontDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectiontDataEventHandler() : base()
        {

        }

        /// <summary>
        /// Runs before an add is committed. If the document rejects the pre-add load, its
        /// ErrorDescription is shown and the add is cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while values are read and written, and the finally block
                // unfreezes the form even after an exception.
                currentForm.Freeze(true);
                IVehicleInspection udo = CoreFactory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                (udo as UIUDOBean).LoadFromForm(currentForm, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, so a failed check never lets the add go
                // through.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                // The form reference taken from businessObjectInfo is released on every path,
                // including after an exception.
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields rather than locals because OnFormDataUpdateAfter
                // needs the same form and document once the update is written. For that reason the
                // form is not released here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CoreFactory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// First reloads the stored document into the stored form. Then, only when the update
        /// succeeded, it switches the form to OK mode and sets the "Load" user data source.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen in both the success and the catch path, so an error from
                // LoadToForm does not leave it frozen.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when the "Load" data source does not yet exist on the form.
                        // The catch then adds it as a short number of size 5 and sets the same
                        // value.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
                // tempForm is released and cleared here, so the next update starts from fresh
                // state.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IVehicleInspection udo = CoreFactory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                (udo as UIUDOBean).LoadFromForm(currentForm, true);
                // Deletion is blocked when the document reports that it cannot be deleted, and the
                // message shown carries no further details.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            // The document is created outside the try, so a factory failure here escapes this
            // handler's catch and finally.
            IVehicleInspection udo = CoreFactory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
            try
            {
                currentForm.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(currentForm, true);
                // An empty or whitespace object type is replaced with "20" before the document is
                // written back to the form.
                if (string.IsNullOrWhiteSpace(udo.U_ObjType))
                    udo.U_ObjType = "20";
                (udo as UIUDOBean).LoadToFormAfterLoad(currentForm);
                // A form in view mode stays read-only. Any other mode becomes OK mode, so the
                // freshly loaded record does not count as edited.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Handles only events from forms of type "DORBEFEN_VehInsp".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInsp";
        }


    }
}
