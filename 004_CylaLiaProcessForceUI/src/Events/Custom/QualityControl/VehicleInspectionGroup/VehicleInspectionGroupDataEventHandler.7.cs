/*
 * Handles data events for the vehicle inspection group form. Each event builds a fresh
 * IVehicleInspectionGroup document from the factory and fills it from the form with LoadFromForm.
 * Before an add or update, the boolean result of LoadToFormBeforeAdd or LoadToFormBeforeUpdate is
 * passed to SetBubbleEvent, and an exception is shown as a translated status bar error. Before a
 * delete, CanDelete decides whether a translated refusal is raised. After a load,
 * LoadToFormAfterLoad writes back to the form, and HandleEvent limits all of this to forms whose
 * FormTypeEx matches.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Each event builds its own document object, so this handler keeps no state between
            // calls.
            var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_VehInspGrp) as IVehicleInspectionGroup;
            (udo as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // Only this call is inside the try, so an exception here shows the error but
                // SetBubbleEvent is not called.
                base.SetBubbleEvent((udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_VehInspGrp) as IVehicleInspectionGroup;
            (udo as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                base.SetBubbleEvent((udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var app = ConnectionHolder.Application;
            // Takes the active form rather than businessObjectInfo.CurrentForm, unlike the other
            // handlers.
            Form form = app.Forms.ActiveForm;
            IVehicleInspectionGroup udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_VehInspGrp);
            try
            {
                // Freezing stops redraws while data is read, and the finally block unfreezes the
                // form even when LoadFromForm or CanDelete throws.
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception e)
            {
                // Any exception, including one from LoadFromForm, also refuses the delete and
                // passes on the exception's message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_VehInspGrp) as IVehicleInspectionGroup;
            (udo as API.Core.UIUDOBean).LoadFromForm(form);
            (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);

            // LoadToFormAfterLoad writes to the form, which can move it out of OK mode. Resetting
            // to OK mode, except in view mode, shows the loaded record as unchanged.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for the exact, case-sensitive FormTypeEx "DORBEFEN_VehInspGrp".
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp");
        }
    }
}
