/*
 * Validates and prepares vehicle inspection group form data around add, update, delete and load
 * events. For add and update, a fresh document is built by the factory, filled from the form, and
 * its before-add or before-update step decides through SetBubbleEvent whether the operation goes
 * on; exceptions show a translated status bar error and cancel it. A delete is refused when the
 * document filled from the active form reports it cannot be deleted. After a load the document
 * writes back to the form, and the form is put in OK mode unless it is in view mode. HandleEvent
 * limits all of this to one form type.
 */
#pragma warning disable PS0014 // Type must be sealed

using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// The same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        {
        }
        
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Each event builds its own document, so no document state is carried from one event
            // to the next.
            IVehicleInspectionGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;

            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // The result decides whether the add goes on. If an exception is thrown, a
                // status bar error is shown and the add is cancelled.
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {
                // The translated prefix is followed by the exception text, shown briefly as an
                // error.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }       
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;

            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // As with add, the returned value decides whether the update proceeds.
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Nothing is done after a successful update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, delete reads the application's active form rather than
            // businessObjectInfo.CurrentForm.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IVehicleInspectionGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup);
            try
            {              
                // Freezing stops the form from redrawing while it is read, and the finally block
                // unfreezes it whether the delete is refused, allowed or fails.
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);
                if(!document.CanDelete())
                {
                    // The refusal carries a translated message along with cancelling the delete.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception cancels the delete and passes on its message.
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
            IVehicleInspectionGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;

            (document as UIUDOBean).LoadFromForm(form);
            (document as UIUDOBean).LoadToFormAfterLoad(form);
            // View mode is left as it is, and any other mode becomes OK mode after the reload.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        /// <summary>
        /// Without this check the handler would also run for forms of other types; only forms whose
        /// FormTypeEx is "DORBEFEN_VehInspGrp" are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive comparison, so a null or differently cased FormTypeEx
            // yields false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
#pragma warning restore PS0014 // Type must be sealed
