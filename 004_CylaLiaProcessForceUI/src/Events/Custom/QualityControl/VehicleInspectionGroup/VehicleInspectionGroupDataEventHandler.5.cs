/*
 * Handles data events for the vehicle inspection group form in SAP Business One. Before an add or
 * an update, it builds a fresh document through the factory, fills it from the form, and uses that
 * document's result to decide whether the event continues. Before a delete, it asks the document
 * whether deletion is allowed. After a load, it writes back to the form and resets the mode. Each
 * handler creates its own document, so no state is kept between events.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler() 
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Only the LoadToFormBeforeAdd call sits inside the try, so an exception from creating
            // or filling the document reaches the caller instead of the status bar.
            IVehicleInspectionGroup target = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OVEHINSPGRP) as IVehicleInspectionGroup;
            ((UIUDOBean)target).LoadFromForm(form);
            try
            {
                // The boolean from LoadToFormBeforeAdd becomes the bubble flag, so false stops the
                // add.
                SetBubbleEvent(((UIUDOBean)target).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // The failure is reported on the status bar, but SetBubbleEvent is not called, so
                // the bubble flag is left unchanged.
                ConnectionHolder.Application.StatusBar.SetText(string.Concat(Translation.GetTranslatedMessage("DORBEFEN_AddError"), ": ", ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup target = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OVEHINSPGRP) as IVehicleInspectionGroup;
            ((UIUDOBean)target).LoadFromForm(form);
            try
            {
                // As with add, false from LoadToFormBeforeUpdate stops the update.
                SetBubbleEvent(((UIUDOBean)target).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Concat(Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ": ", ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the application's active form, not businessObjectInfo.CurrentForm as the other
            // handlers do.
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            IVehicleInspectionGroup target = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OVEHINSPGRP);
            try
            {
                // Freeze is inside the try so that the finally block unfreezes the form even when
                // the check throws.
                activeForm.Freeze(true);
                ((UIUDOBean)target).LoadFromForm(activeForm);
                if (!((IUDOBean)target).CanDelete())
                {
                    // A refusal from CanDelete cancels the delete and shows a translated message.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the delete, showing the exception's own text.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup vehicleInspectionGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OVEHINSPGRP) as IVehicleInspectionGroup;
            ((UIUDOBean)vehicleInspectionGroup).LoadFromForm(form);
            ((UIUDOBean)vehicleInspectionGroup).LoadToFormAfterLoad(form);
            // Forms outside view mode are put in OK mode, so the values written by
            // LoadToFormAfterLoad do not leave the form marked as changed.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal, case-sensitive match against the same form type named in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
