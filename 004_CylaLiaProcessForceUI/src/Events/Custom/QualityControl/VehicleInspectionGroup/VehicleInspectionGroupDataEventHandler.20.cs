/*
 * Runs the data events of the "DORBEFEN_VehInspGrp" form through a vehicle inspection group
 * document built by the factory. Each handler creates a fresh document and fills it from the form
 * before acting. Before an add or update, the document's boolean answer decides whether the
 * operation continues, and an exception cancels it. Before a delete, the document's CanDelete
 * check can veto it. After a load, the document writes back to the form.
 */
using System;

using PostSharp.Patterns.Diagnostics;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Framework;
using CylaLia.Core.UI.Framework.Enum;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;

using CT = CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Security;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.Database;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// HandleEvent matches the same form type string that EnableEvent names.
    /// </summary>
    [EnableExtremeTracer]

    [EnableEvent("DORBEFEN_VehInspGrp")]

    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler() : base() { }

        /// <summary>
        /// LoadFromForm runs outside the try, so only exceptions from LoadToFormBeforeAdd are
        /// turned into a status bar message here.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var vehicleInspectionGroup = CT.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.DORBEFEN_OVIG) as IVehicleInspectionGroup;
            
            (vehicleInspectionGroup as UIUDOBean).LoadFromForm(form);

            try
            {
                // A false result from LoadToFormBeforeAdd stops the add through SetBubbleEvent.
                SetBubbleEvent((vehicleInspectionGroup as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                // An exception shows a status bar message and cancels the add.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Follows the add handler, using LoadToFormBeforeUpdate and the update error message key.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var vehicleInspectionGroup = CT.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OVIG) as IVehicleInspectionGroup;

            (vehicleInspectionGroup as UIUDOBean).LoadFromForm(form);

            try
            {
                SetBubbleEvent((vehicleInspectionGroup as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reads the application's active form instead of businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IVehicleInspectionGroup vig;
            vig = CT.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OVIG);

            try
            {
                // The finally block unfreezes the form again, so redrawing resumes even when
                // loading or CanDelete throws.
                form.Freeze(true);
                (vig as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, the delete is cancelled with a translated message.
                if (!vig.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception exc)
            {
                // Any exception also cancels the delete and passes its own message as the reason.
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Fills the form from the loaded record, then writes the document's derived values back
        /// through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var vehicleInspectionGroup = CT.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OVIG) as IVehicleInspectionGroup;

            (vehicleInspectionGroup as UIUDOBean).LoadFromForm(form);
            (vehicleInspectionGroup as UIUDOBean).LoadToFormAfterLoad(form);

            // A form left in any mode but view is set to OK mode. For example, update mode becomes
            // OK mode, while view mode stays as it is.
            if (form.Mode != BoFormMode.fm_VIEW_MODE) {
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
