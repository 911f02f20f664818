/*
 * Handles the data events of the vehicle inspection reason form. Before an add, update or delete,
 * it builds a new vehicle inspection reason object from the form's current contents and lets that
 * object check or adjust the form. If the object refuses or an exception is thrown, the event is
 * cancelled with a translated message. After an add, and during a permitted delete, it clears the
 * user data sources CviGNmDs and CviGTCDs. After a load, the object refills the form and the form
 * is set to OK mode unless it is in view mode. An update spans two calls that share tempForm and
 * tempUdo, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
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
        public VehicleInspectionReasonDataEventHandler()
        {
        }
        /// <summary>
        /// The form is frozen while the object reads from it and writes back to it, so the user
        /// does not see partial changes.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new object is created on every call, so nothing from an earlier event carries
                // over.
                IVehicleInspectionReason vehicleInspectionReason = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PF_VehicleInspectionReasons);
                (vehicleInspectionReason as UIUDOBean).LoadFromForm(form, true);
                // A false result from LoadToFormBeforeAdd cancels the add through
                // SetBubbleEvent(false, ...) and shows the object's ErrorDescription inside the
                // translated add-error message.
                if (!(vehicleInspectionReason as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", vehicleInspectionReason.ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a failure during checking never lets the
                // record be saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing in finally redraws the form even after an error; the COM reference to
                // the form is released only after that.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After a successful add, both user data sources are set to empty strings.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var items = form.Items;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var textIds = userDataSources.Item("CviGNmDs");
            var textTc = userDataSources.Item("CviGTCDs");
            try
            {
                form.Freeze(true);
                textIds.ValueEx = "";
                textTc.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // COM wrappers are released in reverse order of acquisition, each child before the
                // object it was taken from.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(textTc);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(textIds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// The form and the object are kept in tempForm and tempUdo rather than in locals, because
        /// OnFormDataUpdateAfter writes the same object back into the same form. Neither is
        /// released here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                this.tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PF_VehicleInspectionReasons);
                (this.tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeUpdate cancels the update and reports the
                // object's ErrorDescription.
                if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Uses the tempUdo and tempForm set by OnFormDataUpdateBefore and loads the object's
        /// values back into the form once the update has gone through.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(tempForm);
                //Important for refresh slowness
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                //Important for refresh slowness
                tempForm.Freeze(false);
                // The update has already happened at this point, so an error is only shown on the
                // status bar and registered; nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// The delete goes ahead only when CanDelete on the object built from the form returns
        /// true. Otherwise it is cancelled with a message that takes no argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IVehicleInspectionReason udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PF_VehicleInspectionReasons);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                { 
                    // For a permitted delete, both user data sources are emptied before the delete
                    // continues. These objects are released in their own finally, and the form is
                    // released by the outer one.
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var textIds = userDataSources.Item("CviGNmDs");
                    var textTc = userDataSources.Item("CviGTCDs");
                    try
                    {
                        textIds.ValueEx = "";
                        textTc.ValueEx = "";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(textTc);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(textIds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// The object first reads the loaded record from the form and then LoadToFormAfterLoad
        /// writes back into the form. It needs the form's values before it can adjust them.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IVehicleInspectionReason vehicleInspectionReason = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PF_VehicleInspectionReasons);
                (vehicleInspectionReason as UIUDOBean).LoadFromForm(form, true);
                (vehicleInspectionReason as UIUDOBean).LoadToFormAfterLoad(form);
                // OK mode marks the just-loaded record as having no unsaved changes. View mode is
                // left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load error is only reported, because after a load there is no event left to
                // cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result;

            // An exact, case-sensitive match against the same form type named in the EnableEvent
            // attribute.
            result = businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";

            return result;
        }
    }
}
