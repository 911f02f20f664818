/*
 * Checks data events on the vehicle inspection group form and decides whether each add, update and
 * delete may go ahead. Each handler makes its own bean through UdoFactoryClass and fills it from
 * the form. The bean's answer, or any exception, is then passed to SetBubbleEvent to allow or
 * cancel the operation. After a record loads, the bean writes back into the form and the form mode
 * is reset. HandleEvent limits these handlers to forms of type DORBEFEN_VehInspGrp, and the
 * handlers share no state between calls.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    [EnableEvent("DORBEFEN_VehInspGrp")]
    [ExtremelyVerbose(ForParameters = true)]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        {
        }

        /// <summary>
        /// LoadFromForm runs before the try, so only failures from LoadToFormBeforeAdd reach the
        /// catch below.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            
            IVehicleInspectionGroup vehicleInspection = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_VehInspGrp) as IVehicleInspectionGroup;

            (vehicleInspection as UIUDOBean).LoadFromForm(form);
            try
            {
                // The bean's result becomes the bubble event, so a false return cancels the add.
                // If it throws, the status bar message is shown and the add is cancelled.
                SetBubbleEvent((vehicleInspection as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch(Exception ex)
            {
                // The user sees the translated add-error prefix followed by the exception text,
                // shown briefly as an error.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// No work is needed once the add has gone through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Follows the same steps as the add handler, except that the bean runs its update checks.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            IVehicleInspectionGroup vehicleInspection = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_VehInspGrp) as IVehicleInspectionGroup;

            (vehicleInspection as UIUDOBean).LoadFromForm(form);
            try
            {
                // As on add, a false result cancels the update; an exception reports the error
                // and also cancels the update.
                SetBubbleEvent((vehicleInspection as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// No work is needed once the update has gone through.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
        }

        private bool ResorceGroupUsedInResource(string resourceGroupCode)
        {
            bool result = false;
            QueryManager query = new QueryManager();
            query.SimpleTableName = "@DORBEFEN_ORSC";
            query.SetSimpleResultFields(new string[] { "Code" });

            query.SetSimpleWhereFields(new string[] { "U_RscGrpCode" });

            using (CTRecordset rs = query.ExecuteSimpleParameters("", new object[] { resourceGroupCode }))
            {
                if (rs.RecordCount >= 1)
                {
                    result = true;
                }
            }
            return result;
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the application's active form rather than the event's CurrentForm.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            IVehicleInspectionGroup vehicleInspection = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_VehInspGrp);

            try
            {
                // Freezing stops the form from redrawing while the bean reads it, and the finally
                // block unfreezes it even when loading or CanDelete throws.
                form.Freeze(true);
                (vehicleInspection as UIUDOBean).LoadFromForm(form);
                // A false CanDelete cancels the delete and shows the translated message, while an
                // exception cancels it with the raw exception text.
                if(!vehicleInspection.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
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


            IVehicleInspectionGroup vehicleInspection = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_VehInspGrp) as IVehicleInspectionGroup;

            (vehicleInspection as UIUDOBean).LoadFromForm(form);
            (vehicleInspection as UIUDOBean).LoadToFormAfterLoad(form);

            // Any mode other than view is reset to OK, so the record just loaded and filled by the
            // bean counts as unchanged. View mode is left as it is.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match on the form type decides whether this handler
            // receives the event.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
