/*
 * Handles the data events of forms whose type is "DORBEFEN_VehInspGrp" by passing the form data
 * through a vehicle inspection group document. Each handler asks the factory for a new, empty
 * document of that object type and fills it from the form with LoadFromForm. The handler then
 * calls the step that matches the event. Before add and before update, the boolean that step
 * returns decides whether the event goes on. Before delete, the CanDelete check decides. After
 * load, the document writes back to the form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Logic;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler  : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before the record is added. LoadToFormBeforeAdd both writes to the form and returns
        /// the value given to SetBubbleEvent, so a false result stops the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var vehicleInspectionGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.QC_VehicleInspectionGroup) as IVehicleInspectionGroup;
            (vehicleInspectionGroup as API.Core.UIUDOBean).LoadFromForm(form);
            
            try
            {
                SetBubbleEvent((vehicleInspectionGroup as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception e)
            {
                // An exception is only shown on the status bar as a short error. SetBubbleEvent is
                // not called here, unlike the delete handler, which cancels with the message.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var vehicleInspectionGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.QC_VehicleInspectionGroup) as IVehicleInspectionGroup;
            (vehicleInspectionGroup as API.Core.UIUDOBean).LoadFromForm(form);

            try
            {
                // Same flow as add: the returned boolean from LoadToFormBeforeUpdate controls
                // whether the update continues.
                SetBubbleEvent((vehicleInspectionGroup as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the application's active form, not businessObjectInfo.CurrentForm as the other
            // handlers do.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IVehicleInspectionGroup vehicleInspectionGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.QC_VehicleInspectionGroup);

            try
            {
                // The freeze is undone in finally, so the form is unfrozen again even if loading
                // or CanDelete throws.
                form.Freeze(true);
                (vehicleInspectionGroup as API.Core.UIUDOBean).LoadFromForm(form);
                if (!vehicleInspectionGroup.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception e)
            {
                // Any failure cancels the delete and shows the exception text.
                SetBubbleEvent(false, e.Message);
            }
            finally 
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var vehicleInspectionGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.QC_VehicleInspectionGroup) as IVehicleInspectionGroup;
            (vehicleInspectionGroup as API.Core.UIUDOBean).LoadFromForm(form);

            (vehicleInspectionGroup as API.Core.UIUDOBean).LoadToFormAfterLoad(form);

            // Once the document has written back to the form, the mode is set to OK, except in
            // view mode, which is left as it is.
            if(form.Mode != BoFormMode.fm_VIEW_MODE)
                form.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to the form type named in the EnableEvent attribute; events from
            // other forms are not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
