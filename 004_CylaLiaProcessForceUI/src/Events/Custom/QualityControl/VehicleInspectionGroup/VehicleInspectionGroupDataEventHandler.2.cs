/*
 * Handles the SAP Business One data events of the vehicle inspection group form by rebuilding a
 * fresh vehicle inspection group object from the form on each event. Before add and update, the
 * object writes back to the form, and its boolean result decides whether the operation goes ahead.
 * Before delete, it blocks removal when CanDelete fails. After load, it refreshes the form and
 * sets it to OK mode unless it is in view mode.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventHandlers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// The string here matches the form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        {
        }

        [ExtremeDebug]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // A new object with an empty key is created on every event, so no state carries over
            // between events; its values come only from LoadFromForm.
            IVehicleInspectionGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (udo as UIUDOBean).LoadFromForm(form);

            try
            {
                // The result of LoadToFormBeforeAdd becomes the bubble flag, and false cancels the
                // add.
                this.SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                // An exception here shows the error in the status bar and sets the bubble event
                // to false.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        [ExtremeDebug]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [ExtremeDebug]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (udo as UIUDOBean).LoadFromForm(form);

            try
            {
                // As with add, a false result from LoadToFormBeforeUpdate cancels the update.
                this.SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception e)
            {
                // Same as add: an exception is reported and sets the bubble event to
                // false.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        [ExtremeDebug]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [ExtremeDebug]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Delete reads the application's active form, not the form carried in
            // businessObjectInfo.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IVehicleInspectionGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup);
            try
            {
              // The form is frozen while it is read, and the finally block unfreezes it even when
              // loading or CanDelete throws.
              form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                if(!udo.CanDelete())
                {
                    // Cancels the deletion and passes a translated reason along with the flag.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch(Exception e)
            {
                // Any exception also cancels the deletion, with the exception text as the reason.
                SetBubbleEvent(false, e.Message);
            } finally {
              form.Freeze(false);
            }
        }

        [ExtremeDebug]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (udo as UIUDOBean).LoadFromForm(form);
            (udo as UIUDOBean).LoadToFormAfterLoad(form);
            // A form in view mode is left unchanged, and any other mode becomes OK mode, so the
            // freshly loaded data does not count as pending changes.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        [ExtremeDebug]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for an exact, case-sensitive match of the form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
