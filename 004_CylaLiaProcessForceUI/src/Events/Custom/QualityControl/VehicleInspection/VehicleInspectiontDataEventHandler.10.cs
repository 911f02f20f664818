/*
 * Handles the vehicle inspection form's data events: before add, before and after update, before
 * delete and after load. Each handler builds a vehicle inspection document through the UDO factory
 * and fills it from the form with LoadFromForm, then either checks it or writes values back to the
 * form. When a check or step fails before an add, update or delete, SetBubbleEvent(false, ...)
 * stops the action and shows a translated message, while load and after-update failures go to the
 * status bar. The update pair shares the tempForm and tempUdo fields, so OnFormDataUpdateAfter
 * depends on OnFormDataUpdateBefore having run first for the same form.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_VehInsp")]
    internal partial class VehicleInspectiontDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Event handler for the vehicle inspection form's data events. It is scoped to the
        /// "DORBEFEN_VehInsp" form type by the attribute and by HandleEvent.
        /// </summary>
        public VehicleInspectiontDataEventHandler()
        {
        }

        /// <summary>
        /// Checks a new inspection before it is saved by copying the form into a fresh document and
        /// asking LoadToFormBeforeAdd whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while data is copied. The finally block
                // unfreezes it and releases the COM reference even when an exception is thrown.
                oForm.Freeze(true);
                IVehicleInspection VehicleInspection = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.at_VehInsp);

                (VehicleInspection as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm, true);
                // A false result stops the add, and the document's ErrorDescription supplies the
                // reason shown in the message.
                if (!(VehicleInspection as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", VehicleInspection.ErrorDescription));
                }
            }
            catch (Exception Ex)
            {
                // Any exception also stops the add, so a check that throws never lets the record
                // through.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                oForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Keeps the form and document in fields instead of locals because OnFormDataUpdateAfter
        /// reuses both. The form is not released here; tempForm is released at the end of the
        /// after-update handler.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.at_VehInsp);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription));
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
        }

        /// <summary>
        /// Works in two phases. First it writes the stored tempUdo back into tempForm. Then, if the
        /// update succeeded, it puts the current form in OK mode and sets the "Load" user data
        /// source to "4".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = null;

            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called in both the try and the catch, so tempForm is unfrozen
                // whether LoadToForm succeeds or throws.
                tempForm.Freeze(false);
            }
            catch (Exception Ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }

            // The second phase works on the event's current form rather than on tempForm.
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                if (businessObjectInfo.ActionSuccess)
                {
                    // Form mode = Ok
                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    try
                    {
                        // If this form has no "Load" user data source yet, Item throws. The catch
                        // then adds the source as a short number of size 5 and sets the same
                        // value.
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        oForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                // Releases both the current form and the tempForm stored by
                // OnFormDataUpdateBefore.
                oForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Stops a delete when the document built from the form reports that it cannot be deleted,
        /// or when that check throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IVehicleInspection VehicleInspection = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.at_VehInsp);
                (VehicleInspection as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm, true);
                if (!VehicleInspection.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                oForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form, fills in a default, then writes the
        /// values back through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            IVehicleInspection VehicleInspection = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.at_VehInsp);
            try
            {
                oForm.Freeze(true);
                (VehicleInspection as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm, true);

                // A blank or whitespace U_ObjType, such as "" or " ", becomes "20" before the
                // write-back; any other value is kept.
                if (string.IsNullOrWhiteSpace(VehicleInspection.U_ObjType))
                {
                    VehicleInspection.U_ObjType = "20";
                }
                (VehicleInspection as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(oForm);
                // Switches to OK mode only when the form is not in view mode, so a read-only form
                // stays read-only.
                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception Ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                oForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx exactly matches "DORBEFEN_VehInsp", using an ordinal,
        /// case-sensitive compare, and false for any other form type.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInsp";
        }
    }
}
