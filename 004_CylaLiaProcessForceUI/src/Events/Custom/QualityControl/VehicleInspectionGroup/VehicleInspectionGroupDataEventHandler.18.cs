/*
 * Runs the business-object data events of forms of type "DORBEFEN_VehInspGrp" through a vehicle
 * inspection group document. Each handler builds a new document from the factory, fills it from
 * the form with LoadFromForm, then calls one of the document's form hooks, so nothing is kept
 * between events. Before add and before update, the hook's result goes to SetBubbleEvent, and
 * errors are shown on the status bar. Before delete, CanDelete decides whether the delete is
 * stopped.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;

    /// <summary>
    /// This form type string is repeated in HandleEvent, so the two must be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var DocumentObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (DocumentObject as UIUDOBean).LoadFromForm(form);
            try
            {
                // The hook's result is passed to SetBubbleEvent, which decides whether the add
                // goes on; the delete handler passes false to the same method to stop a delete.
                SetBubbleEvent((DocumentObject as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {
                // On this path SetBubbleEvent is not called; the user only sees a short error made
                // of the translated prefix and the exception text.
                Connection.ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var DocumentObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (DocumentObject as UIUDOBean).LoadFromForm(form);
            try
            {
                // This works like the add path, but calls the update hook.
                SetBubbleEvent((DocumentObject as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception ex)
            {
                Connection.ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }


        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This takes the application's active form rather than businessObjectInfo.CurrentForm.
            var form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IVehicleInspectionGroup DocumentObject = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup);
            try
            {
                // Freezing inside the try means the finally block always unfreezes the form, even
                // when loading or CanDelete throws.
                form.Freeze(true);

                (DocumentObject as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, the bubble value is left untouched and the delete
                // continues.
                if (!(DocumentObject as IUDOBean).CanDelete())
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }

            }
            catch (System.Exception ex)
            {
                // An exception also stops the delete, showing the raw exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var DocumentObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (DocumentObject as UIUDOBean).LoadFromForm(form);
            (DocumentObject as UIUDOBean).LoadToFormAfterLoad(form);
            // After loading, the form is set to OK mode, but a form in view mode keeps that mode.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }


        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The base class only routes events here when this returns true for the matching form
            // type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
