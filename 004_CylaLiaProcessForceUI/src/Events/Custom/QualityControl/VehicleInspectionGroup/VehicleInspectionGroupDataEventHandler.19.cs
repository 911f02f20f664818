/*
 * Handles SAP Business One data events for the vehicle inspection group form. Before an add or
 * update, it builds a new vehicle inspection group document from the form and lets that document
 * decide whether the event goes on. Before a delete, it asks the document whether deletion is
 * allowed. After a load, it lets the document write back to the form and resets the form mode.
 * Each handler creates its own document, and the class keeps no fields, so no state carries over
 * between events.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    [EnableEvent("DORBEFEN_VehInspGrp")]
    [Log]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                // The document starts with an empty key and gets its values only from
                // LoadFromForm, so that call must come before LoadToFormBeforeAdd.
                IVehicleInspectionGroup vehicleInspectionGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eVehicleInspectionGroup) as IVehicleInspectionGroup;
                (vehicleInspectionGroup as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The boolean from LoadToFormBeforeAdd becomes the bubble flag, and false
                    // cancels the add.
                    this.SetBubbleEvent((vehicleInspectionGroup as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // A failure here is shown as a short error on the status bar rather than
                    // rethrown, and SetBubbleEvent is not called on this path.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {
                // Errors from reading the form, from the factory or from LoadFromForm reach the
                // caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// No work is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                IVehicleInspectionGroup vehicleInspectionGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eVehicleInspectionGroup) as IVehicleInspectionGroup;
                (vehicleInspectionGroup as UIUDOBean).LoadFromForm(form);
                try
                {
                    // Works the same as the add path, but the update check decides the bubble
                    // flag.
                    this.SetBubbleEvent((vehicleInspectionGroup as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike add and update, the delete path reads the application's active form, not
                // businessObjectInfo.CurrentForm.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IVehicleInspectionGroup vehicleInspectionGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eVehicleInspectionGroup);
                try
                {
                    // Redraw stays suspended while the document reads the form, and the finally
                    // block always ends it, even on failure.
                    form.Freeze(true);

                    (vehicleInspectionGroup as UIUDOBean).LoadFromForm(form);

                    // The delete goes ahead only when CanDelete returns true; otherwise it is
                    // cancelled with a translated message.
                    if (!vehicleInspectionGroup.CanDelete())
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));

                }
                catch (Exception ex)
                {
                    // Any exception cancels the delete and passes its message on, whereas add and
                    // update only write to the status bar.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                IVehicleInspectionGroup vehicleInspectionGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.eVehicleInspectionGroup) as IVehicleInspectionGroup;
                (vehicleInspectionGroup as UIUDOBean).LoadFromForm(form);
                (vehicleInspectionGroup as UIUDOBean).LoadToFormAfterLoad(form);

                // LoadToFormAfterLoad may write values into the form, so a form not in view mode
                // is set to OK mode to show it as unchanged; a form in view mode stays in view
                // mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try { 
                // Only forms whose FormTypeEx is exactly "DORBEFEN_VehInspGrp" reach the handlers
                // below; keep this string in step with the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
