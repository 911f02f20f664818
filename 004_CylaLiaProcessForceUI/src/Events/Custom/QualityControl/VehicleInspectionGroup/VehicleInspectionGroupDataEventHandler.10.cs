/*
 * Handles the data events of forms whose type is "DORBEFEN_VehInspGrp". Each handler builds its
 * own vehicle inspection group document from the factory and fills it from the form, so no state
 * is shared between events. Before an add or an update, the document's before-step result decides
 * through SetBubbleEvent whether the operation goes ahead. Before a delete, the document's
 * CanDelete check can cancel it with a translated message. After a load, the document's after-load
 * step runs and the form mode is reset.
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
    /// The attribute string is the same one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                // A fresh document object is made for every event and filled from the form's
                // current values before any check runs.
                var documentObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.tVehicleInspecionGroup) as IVehicleInspectionGroup;
                (documentObject as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The result of the before-add step decides whether the add goes ahead. If it
                    // throws, the error is shown on the status bar and the add is cancelled.
                    SetBubbleEvent((documentObject as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception ex)
                {
                    // The status bar text is the translated add-error message, a colon and the
                    // exception text, e.g. "<translated DORBEFEN_AddError>: Group code missing".
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                                                                   BoMessageTime.bmt_Short,
                                                                   BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                // The outer catch rethrows unchanged. Failures in reading the form or creating the
                // document are not turned into a cancelled add here, unlike failures in the
                // before-add step.
                throw;
            }
        }


        /// <summary>
        /// No work is done after an add; the empty try only rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // This follows the same steps as the add path but calls the before-update step
                // instead.
                var documentObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.tVehicleInspecionGroup) as IVehicleInspectionGroup;
                (documentObject as UIUDOBean).LoadFromForm(form);
                try
                {
                    // Same rule as for add: the before-update result decides whether the update
                    // goes ahead, and an exception is reported on the status bar and cancels it.
                    SetBubbleEvent((documentObject as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                                                                   BoMessageTime.bmt_Short,
                                                                   BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {

                // As with add, only errors from the before-update step are caught and reported;
                // others propagate.
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // Unlike the other handlers, this one takes the application's active form rather
                // than businessObjectInfo.CurrentForm.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // The factory result is assigned directly here, without the as-cast used
                // elsewhere.
                IVehicleInspectionGroup documentObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.tVehicleInspecionGroup);
                try
                {
                    // The freeze sits inside the inner try, so the finally always unfreezes the
                    // form, even when loading or CanDelete throws.
                    form.Freeze(true);
                    (documentObject as UIUDOBean).LoadFromForm(form);
                    // When the check fails, the delete is cancelled and the translated reason goes
                    // with the cancellation.
                    if (!documentObject.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (System.Exception ex)
                {
                    // Here the exception text itself becomes the cancellation message; the status
                    // bar is not used as it is for add and update.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                var documentObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.tVehicleInspecionGroup) as IVehicleInspectionGroup;
                (documentObject as UIUDOBean).LoadFromForm(form);
                (documentObject as UIUDOBean).LoadToFormAfterLoad(form);
                // After loading, any mode other than view is set to OK, so the record shows as
                // unchanged. View mode is kept, so a read-only form stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this exact form type string are handled. The comparison is ordinal
            // and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
