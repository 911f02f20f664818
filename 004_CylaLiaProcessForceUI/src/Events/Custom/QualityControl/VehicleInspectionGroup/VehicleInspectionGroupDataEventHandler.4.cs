/*
 * Validates and adjusts vehicle inspection group records in the form's add, update, delete and
 * load events. In each handler, a document is created through the factory and filled from the
 * form. Its result then decides whether the SAP Business One event goes ahead. Add and update take
 * their answer from the document's before-add or before-update call. Delete asks the document
 * whether removal is allowed. Load writes document data back to the form. The handler keeps no
 * fields, and HandleEvent limits it to one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// The same form type string is checked in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public VehicleInspectionGroupDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup bean = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup);

            (bean as UIUDOBean).LoadFromForm(form);

            try
            {
                // The form is read into the bean first, so this check sees the values the user
                // entered; a false result cancels the add.
                SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // An exception here writes to the status bar and cancels the add.
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            IVehicleInspectionGroup bean = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup);

            (bean as UIUDOBean).LoadFromForm(form);

            try
            {
                // As with add, the bean's boolean becomes the bubble flag, so false stops the
                // update.
                SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                // The update is cancelled, and the translated error plus the exception text are
                // shown on the status bar.
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This takes the active form, not the form carried by businessObjectInfo.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

            IVehicleInspectionGroup bean = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup));

            try
            {
                // Freezing is undone in the finally block, so the form is unfrozen even if loading
                // or CanDelete throws.
                form.Freeze(true);

                (bean as UIUDOBean).LoadFromForm(form);

                // When the document refuses deletion, the event is cancelled with a translated
                // message.
                if (!bean.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the delete, reporting the exception's own message.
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

            IVehicleInspectionGroup bean = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup);

            (bean as UIUDOBean).LoadFromForm(form);
            (bean as UIUDOBean).LoadToFormAfterLoad(form);

            // A form in view mode keeps that mode; any other mode is set to OK after the load
            // writes values back.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the inspection group form type is handled; every other form is skipped.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
