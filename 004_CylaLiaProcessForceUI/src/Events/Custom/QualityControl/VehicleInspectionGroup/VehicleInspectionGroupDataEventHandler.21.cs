/*
 * Handles SAP Business One form data events for the vehicle inspection group form. Before an add
 * or update, it builds a fresh document from the form and lets it write defaults back. The
 * document's boolean result decides whether the event continues. Before a delete, it asks the
 * document whether removal is allowed. After a load, it refreshes defaults and resets the form
 * mode. Each handler creates its own document through the factory, so no state is shared between
 * events.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Handlers.Base;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// This form type string must match the one checked in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        {

        }

        /// <summary>
        /// The add continues only if LoadToFormBeforeAdd returns true. LoadFromForm runs outside
        /// the try block, so an exception there is not caught by this handler.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            //Create document
            IVehicleInspectionGroup oDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.boQcVehInspGr) as IVehicleInspectionGroup;

            //Try to load from form
            (oDoc as UIUDOBean).LoadFromForm(form);

            // Any exception from writing defaults cancels the add instead of letting a half-filled
            // record through.
            try
            {
                //Load defaults to form and bubble event
                base.SetBubbleEvent((oDoc as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception e)
            {
                // On an exception the add is cancelled and the error is reported in the status bar.
                base.SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",
                    Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Mirrors the add path, but uses LoadToFormBeforeUpdate and an update-specific message
        /// key.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            //Create document
            IVehicleInspectionGroup oDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.boQcVehInspGr) as IVehicleInspectionGroup;

            //Try to load from form
            (oDoc as UIUDOBean).LoadFromForm(form);

            try
            {
                //Load defaults to form and bubble event
                base.SetBubbleEvent((oDoc as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception e)
            {
                base.SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",
                    Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            // This handler reads the application's active form rather than
            // businessObjectInfo.CurrentForm, unlike the other handlers.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IVehicleInspectionGroup doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.boQcVehInspGr);
            try
            {
                // Screen updates are suspended while the document reads the form. The finally
                // block unfreezes it even when loading or CanDelete throws.
                form.Freeze(true);

                //try to load data
                (doc as UIUDOBean).LoadFromForm(form);

                //Check if document can be removed
                if (!doc.CanDelete())
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception ex)
            {
                //Set bubble event with error message
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// No bubble flag is set here, so an exception from loading or writing defaults is not
        /// caught in this handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            //Create document
            IVehicleInspectionGroup oDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.boQcVehInspGr) as IVehicleInspectionGroup;

            //Try to load from form
            (oDoc as UIUDOBean).LoadFromForm(form);

            //Load defaults to form 
            (oDoc as UIUDOBean).LoadToFormAfterLoad(form);

            // Add, update and other non-view modes become OK mode after defaults are written,
            // while view mode is left unchanged.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
                form.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match, so events from every other form type are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
