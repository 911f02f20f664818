/*
 * Handles SAP Business One form data events for forms of type "DORBEFEN_VehInspGrp", passing add,
 * update, delete and load through a vehicle inspection group object built from the form. Each
 * handler gets a fresh object from the factory and fills it from the form with LoadFromForm. The
 * object then either checks the data or writes back to the form, and its boolean result, passed to
 * SetBubbleEvent, decides whether the event goes on. An exception during add, update or delete
 * cancels that operation. HandleEvent limits all of this to the matching form type.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.SystemDiagnostics;
using PostSharp.Patterns.Diagnostics.Backends.NLog;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Configuration;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler: ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        {

        }
        /// <summary>
        /// Before an add, the result of LoadToFormBeforeAdd decides whether the add goes ahead, and
        /// false cancels it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup udoObj = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (udoObj as UIUDOBean).LoadFromForm(oForm);
            try
            {
                this.SetBubbleEvent((udoObj as UIUDOBean).LoadToFormBeforeAdd(oForm));
            }
            catch (Exception ex)
            {

                // An exception shows a status bar message and cancels the add.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",  Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        /// <summary>
        /// Follows the add path, with LoadToFormBeforeUpdate deciding whether the update goes
        /// ahead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup udoObj = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (udoObj as UIUDOBean).LoadFromForm(oForm);
            try
            {
                this.SetBubbleEvent((udoObj as UIUDOBean).LoadToFormBeforeUpdate(oForm));
            }
            catch (Exception ex)
            {

                // As with adding, an exception here is reported and cancels the update.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        /// <summary>
        /// Cancels the delete when the loaded object refuses it or when reading it fails.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike add and update, this handler takes the application's active form, not the
            // form from the event info.
            SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            IVehicleInspectionGroup udoObj = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup);
            try
            {
                // Freezing stops the form from redrawing while it is read. The finally block
                // unfreezes it even when LoadFromForm or CanDelete throws, so the form is never
                // left frozen.
                oForm.Freeze(true);
                (udoObj as UIUDOBean).LoadFromForm(oForm);
                // When CanDelete returns false, the delete is cancelled with a translated message.
                // Otherwise the bubble event is left as it was.
                if (!udoObj.CanDelete())
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                // Any exception cancels the delete and shows the exception's own message.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }





        /// <summary>
        /// After a record loads, the object is read from the form and LoadToFormAfterLoad writes
        /// back to it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup udoObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (udoObject as UIUDOBean).LoadFromForm(oForm);
            (udoObject as UIUDOBean).LoadToFormAfterLoad(oForm);
            // Any form not in view mode is then set to OK mode, whatever mode it was in after
            // loading.
            if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx exactly equals this string reach the handlers above,
            // and the comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
