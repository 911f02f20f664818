/*
 * Handles data events for the vehicle inspection group form. Each handler builds a fresh document
 * object through the factory, fills it from the form, and lets it act on the form. For add and
 * update, the object's boolean result decides whether the event goes on; an exception cancels it
 * with a translated status-bar error. Delete is cancelled unless the document allows it. After a
 * load, the form is switched to OK mode unless it is in view mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace  CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// HandleEvent compares against this same form type string, so a rename must change both.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // A new document object is created on every event, so no document state carries over
            // between events or forms.
            API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup vehicleInspectionGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup;
            (vehicleInspectionGroup as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean from LoadToFormBeforeAdd becomes the bubble flag: true lets the add
                // proceed and false cancels it with no message from this handler.
                SetBubbleEvent((vehicleInspectionGroup as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            { //error translation
                // An exception shows a message here and cancels the add.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// No work is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //nothing to do here
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup vehicleInspectionGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup;
            (vehicleInspectionGroup as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The update path mirrors the add path, with LoadToFormBeforeUpdate's result
                // deciding whether the update proceeds.
                SetBubbleEvent((vehicleInspectionGroup as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception ex)
            {
                // As with add, an exception reports to the status bar and cancels the update.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// No work is done after a successful update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //nothing to do here
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Delete reads the application's active form instead of
            // businessObjectInfo.CurrentForm, unlike the other handlers.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup vehicleInspectionGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup);
            try
            {
                // The form is frozen while the document is loaded, and the finally block unfreezes
                // it even if loading or CanDelete throws.
                form.Freeze(true);

                (vehicleInspectionGroup as API.Core.UIUDOBean).LoadFromForm(form);
                if (!vehicleInspectionGroup.CanDelete())
                {
                    // When CanDelete returns false, the delete is cancelled with a translated
                    // message. Otherwise the bubble flag is left untouched.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                // Here the raw exception text is passed with the cancel, not a translated prefix
                // as in add and update.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // After a load, the object is filled from the form and then writes its values back
            // into the same form.
            API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup vehicleInspectionGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup;

            (vehicleInspectionGroup as API.Core.UIUDOBean).LoadFromForm(form);
            (vehicleInspectionGroup as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE; //warning: otherwise the formmode does not switch to OK and form is not normally visible - even if the LoadFromForm method Mode = SetOK() is called
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when the form type exactly equals this string, using ordinal,
            // case-sensitive string equality.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
            return result;
        }
    }
}
