/*
 * Handles data events for the vehicle inspection group form. Each handler creates a new document
 * object through the UDO factory, loads it from the form, and then lets it validate or rewrite
 * form values. Before add and update, the result of that step decides whether the event goes on.
 * Before delete, CanDelete decides. After load, the object writes values back to the form. No
 * state is kept between calls, and HandleEvent limits all of this to forms whose FormTypeEx
 * matches the attribute's form type.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // LoadFromForm runs outside the try, so an exception while reading the form is not
            // caught here.
            IVehicleInspectionGroup vehInspGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ODOCVIG) as IVehicleInspectionGroup;
            (vehInspGroup as UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean from LoadToFormBeforeAdd becomes the bubble flag, so false cancels
                // the add.
                SetBubbleEvent((vehInspGroup as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception er)
            {
                // An exception here is only reported on the status bar, and SetBubbleEvent is not
                // called in this path.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), er.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup vehInspGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ODOCVIG) as IVehicleInspectionGroup;
            (vehInspGroup as UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((vehInspGroup as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception er)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), er.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This takes the application's active form rather than businessObjectInfo.CurrentForm.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IVehicleInspectionGroup vehInspGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ODOCVIG);
            try
            {
                // The form is frozen while it is read, and the finally block unfreezes it even if
                // loading or CanDelete throws.
                form.Freeze(true);
                (vehInspGroup as UIUDOBean).LoadFromForm(form);
                if (!vehInspGroup.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception er)
            {
                // Unlike add and update, a failure here cancels the delete and shows the exception
                // message.
                SetBubbleEvent(false, er.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup dbVehicleInspector = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ODOCVIG) as IVehicleInspectionGroup;
            (dbVehicleInspector as UIUDOBean).LoadFromForm(form);
            (dbVehicleInspector as UIUDOBean).LoadToFormAfterLoad(form);
            // After LoadToFormAfterLoad writes values, the form is set to OK mode unless it is in
            // view mode, which stays as it is.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
                form.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this type are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
