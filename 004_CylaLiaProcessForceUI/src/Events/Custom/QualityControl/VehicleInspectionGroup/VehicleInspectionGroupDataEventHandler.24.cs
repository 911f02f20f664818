/*
 * Runs the data events of the vehicle inspection group form, whose extended type is
 * "DORBEFEN_VehInspGrp". Before an add or update, each handler creates a new document through the
 * factory and fills it from the form. The document's before-add or before-update routine then
 * supplies the bubble flag, and any error it throws is shown on the status bar. Before a delete,
 * the document is read from the active form while the form is frozen, and the delete is cancelled
 * if the document refuses it. After a load, the document writes back to the form and the form mode
 * is adjusted.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.PostSharp;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        { }

        [ExtremeLog("businessObjectInfo")]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The document starts empty and takes the form's current values, so the routine
                // that follows works on what is on screen.
                var document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup;
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The boolean result of LoadToFormBeforeAdd is passed to SetBubbleEvent and
                    // decides whether the add continues.
                    SetBubbleEvent((document as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    // An exception here is only reported on the status bar with a translated
                    // prefix; SetBubbleEvent is not called on this path.
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {
                // Errors from creating or filling the document reach the caller unchanged.
                throw;
            }
        }

        [ExtremeLog("businessObjectInfo")]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        [ExtremeLog("businessObjectInfo")]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup;
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // Same pattern as the add: the result of LoadToFormBeforeUpdate sets the
                    // bubble flag for the update.
                    SetBubbleEvent((document as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception e)
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [ExtremeLog("businessObjectInfo")]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        [ExtremeLog("businessObjectInfo")]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form comes from the application's active form here, not from
                // businessObjectInfo.CurrentForm as in the other handlers.
                var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup);
                try
                {
                    // The finally block unfreezes the form on every path, including both early
                    // returns.
                    form.Freeze(true);
                    (document as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!document.CanDelete())
                    {
                        // A refusal from CanDelete cancels the delete and shows a translated
                        // message.
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                        return;
                    }
                }
                catch (Exception e)
                {
                    // Unlike add and update, any failure while loading or checking cancels the
                    // delete and passes on the exception's message.
                    SetBubbleEvent(false, e.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [ExtremeLog("businessObjectInfo")]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.VehicleInspectionGroup) as API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup.IVehicleInspectionGroup;
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                (document as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // View mode is left as it is. Any other mode becomes OK mode after the document
                // has written its values to the form.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private bool ResorceGroupUsedInResource(string resourceGroupCode)
        {
            var result = false;
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_ORSC";
            queryManager.SetSimpleResultFields("Code");
            queryManager.SetSimpleWhereFields("U_RscGrpCode");

            // The recordset is disposed when the using block ends.
            using (var rec = queryManager.ExecuteSimpleParameters(string.Empty, resourceGroupCode))
            {
                if (rec.RecordCount >= 1)
                {
                    result = true;
                }
            }
            return result;
        }

        [TraceIt]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match against the same form type named in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
