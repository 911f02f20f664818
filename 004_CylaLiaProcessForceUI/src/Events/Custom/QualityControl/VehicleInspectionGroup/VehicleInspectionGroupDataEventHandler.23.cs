#pragma warning disable

using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UDT.Table;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// Typ formularza: DORBEFEN_VehInspGrp
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// constructor for the the event handler responsible for the Vehicle Inspection Group form
        /// </summary>
        public VehicleInspectionGroupDataEventHandler()
        {

        }


        /// <summary>
        /// event handler for the add before event
        /// </summary>
        /// <param name="businessObjectInfo">the information about the Business Object and Form event</param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form formSource = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup vehicleInspectionGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.boUDO_VehInspGroup) as CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup;
            (vehicleInspectionGroup as UIUDOBean).LoadFromForm(formSource);
            try
            {
                // The bean's add check decides whether the add goes on; its return value is passed
                // straight to SetBubbleEvent.
                SetBubbleEvent((vehicleInspectionGroup as UIUDOBean).LoadToFormBeforeAdd(formSource));
            }
            catch (System.Exception ex)
            {
                // An exception here is reported on the status bar and the add is cancelled.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }

        }

        /// <summary>
        /// handler for the AddAfter event
        /// </summary>
        /// <param name="businessObjectInfo">information about the business object and the event</param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }


        /// <summary>
        /// handler for the UpdateBefore event
        /// </summary>
        /// <param name="businessObjectInfo">the information about the business object and the event</param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form formSource = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup vehicleInspectionGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.boUDO_VehInspGroup) as CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup;
            (vehicleInspectionGroup as UIUDOBean).LoadFromForm(formSource);
            try
            {
                // The bean's update check decides whether the update goes on; its return value is
                // passed straight to SetBubbleEvent.
                SetBubbleEvent((vehicleInspectionGroup as UIUDOBean).LoadToFormBeforeUpdate(formSource));
            }
            catch (System.Exception ex)
            {
                // As in the add handler, an exception is shown on the status bar and the
                // update is cancelled.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// handler for the UpdateAfter event
        /// </summary>
        /// <param name="businessObjectInfo">the information about the business object and the event</param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// handler for the DeleteBefore event
        /// </summary>
        /// <param name="businessObjectInfo">the information about the business object and the event</param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one takes the active form rather than
            // businessObjectInfo.CurrentForm, so it assumes the group form is the active one when
            // a delete starts.
            var formSource = ConnectionHolder.Application.Forms.ActiveForm;
            CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup vehicleInspectionGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.boUDO_VehInspGroup);
            try
            {
                formSource.Freeze(true);

                (vehicleInspectionGroup as UIUDOBean).LoadFromForm(formSource);
                // The delete is cancelled only when CanDelete returns false, with a translated
                // message; when it returns true the event is left to go on.
                if (!((IUDOBean)vehicleInspectionGroup).CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                // Any failure while checking blocks the delete and shows the exception text, so a
                // group is never removed without a completed CanDelete check.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs on every path, so the form is unfrozen even when loading or the CanDelete
                // check throws; otherwise the form would stay frozen.
                formSource.Freeze(false);
            }
        }

        /// <summary>
        /// handler for the AfterLoad event
        /// </summary>
        /// <param name="businessObjectInfo">the information about the business object and the event</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form formSource = businessObjectInfo.CurrentForm;

            // A new empty document is built from the form's current values, then written back with
            // the after-load changes, so the form reflects what the bean computes for a loaded
            // record.
            CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup vehicleInspectionGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.boUDO_VehInspGroup) as CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup;
            (vehicleInspectionGroup as UIUDOBean).LoadFromForm(formSource);
            (vehicleInspectionGroup as UIUDOBean).LoadToFormAfterLoad(formSource);
            // A form in view mode keeps that mode. Any other mode is set to OK mode, so changes
            // made by LoadToFormAfterLoad do not leave the freshly loaded record marked as edited.
            if (formSource.Mode != BoFormMode.fm_VIEW_MODE)
            {
                formSource.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        /// <summary>
        /// handler for the HandleEvent event
        /// </summary>
        /// <param name="businessObjectInfo">the information about the business object and the event</param>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_VehInspGrp reach the handlers above; this must
            // match the type given in EnableEvent.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp");

        }
    }
}
