/*
 * Runs the data events of vehicle inspection group forms: each handler builds a new vehicle
 * inspection group document from the factory, fills it from the form, and lets it decide whether
 * the add, update or delete may go on. Before add and update, the document's result becomes the
 * bubble flag, and any exception inside the try blocks the action and shows a translated error in
 * the status bar. Before delete, the form is frozen while CanDelete is checked. After a load, the
 * document writes back to the form and the form mode is reset.
 */
using System;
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
    [EnableEvent("DORBEFEN_VehInspGrp")]

    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        #region Handle User Interface Events
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A fresh document is built for every event, so no state is kept between events; it is
            // filled from the form before any check runs.
            IVehicleInspectionGroup vig = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            vig.LoadFromForm(form);

            try
            {
                // The returned bool is passed straight on as the bubble flag, so a false from the
                // document cancels the add.
                SetBubbleEvent(vig.LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // If it throws, the error is shown and the bubble flag is cleared, so
                // the add is blocked by this catch.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar
                .SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// No work is done once the add has finished.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup vig = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            vig.LoadFromForm(form);

            try
            {
                // The update goes ahead only if LoadToFormBeforeUpdate returns true; a throw shows
                // the error and blocks the update.
                SetBubbleEvent(vig.LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar
                .SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// No work is done once the update has finished.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one takes the application's active form rather than
            // businessObjectInfo.CurrentForm.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            IVehicleInspectionGroup vih = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup);

            try
            {
                // The freeze is inside the try, so the finally block unfreezes the form even if
                // loading or CanDelete throws.
                form.Freeze(true);
                vih.LoadFromForm(form);
                // When CanDelete returns true, the bubble flag is left as it was.
                if (!vih.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                // Here the exception text goes to SetBubbleEvent rather than to the status bar.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup vih = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            vih.LoadFromForm(form);
            vih.LoadToFormAfterLoad(form);
            // A form in view mode keeps that mode; any other mode, for example add, is set to OK
            // mode after the document writes its values back.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
                form.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_VehInspGrp reach the handlers above.
            bool handleEvent = (businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp");

            return handleEvent;
        }

        #endregion

    }
}
