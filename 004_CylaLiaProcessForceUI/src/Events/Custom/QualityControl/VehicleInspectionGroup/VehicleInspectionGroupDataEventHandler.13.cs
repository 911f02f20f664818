/*
 * Runs validation and form-population logic for the vehicle inspection group form around SAP
 * Business One add, update, delete and load data events. Each handler builds a fresh document from
 * the factory, fills it from the form with LoadFromForm, then calls one of the document's
 * per-event methods. The before-add and before-update handlers pass that method's boolean result
 * to SetBubbleEvent. The before-delete handler passes false with a message when deletion is
 * refused. HandleEvent limits all of this to forms whose FormTypeEx matches the same key used in
 * the EnableEvent attribute.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// The attribute key and the string checked in HandleEvent are the same literal, so changing
    /// one without the other would stop the handlers from running.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            var currentDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_O_VehInspGrp) as IVehicleInspectionGroup;
            (currentDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
            try
            {
                // Whatever boolean LoadToFormBeforeAdd returns goes straight to SetBubbleEvent.
                SetBubbleEvent((currentDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm));
            }
            catch (System.Exception exc)
            {
                // On an exception SetBubbleEvent is not called here; only a translated status-bar
                // error is shown.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), exc.Message),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            var currentDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_O_VehInspGrp) as IVehicleInspectionGroup;
            (currentDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
            try
            {
                SetBubbleEvent((currentDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(currentForm));
            }
            catch (System.Exception exc)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exc.Message),
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This takes the active form rather than businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            IVehicleInspectionGroup currentDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_O_VehInspGrp);
            try
            {
                // The form stays frozen while the document reads from it, and the finally block
                // always unfreezes it, even after an exception.
                form.Freeze(true);
                (currentDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if (!currentDoc.CanDelete())
                {
                    // Deletion is blocked with a translated message when CanDelete returns false.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also blocks the deletion and shows its raw message.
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
            var currentDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_O_VehInspGrp) as IVehicleInspectionGroup;
            (currentDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            (currentDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            // After loading, any mode other than view is reset to OK mode.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
                form.Mode = BoFormMode.fm_OK_MODE;
        }

        /// <summary>
        /// Check if form is Correct
        /// </summary>
        /// <param name="businessObjectInfo">Business Object Info parameter</param>
        /// <returns>proper formtype</returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
