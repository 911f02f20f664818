/*
 * Validates and refreshes vehicle inspection group records when the SAP Business One client adds,
 * updates, deletes or loads them on the "DORBEFEN_VehInspGrp" form. Each handler builds a fresh,
 * empty document from the factory, fills it from the form, and lets it decide or write back.
 * Nothing is shared between calls. The result is passed to SetBubbleEvent, so false cancels the
 * client's pending action.
 */
using System;
using CylaLia.Core.UI.Events;

using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// The string matches the form type checked in HandleEvent, so events from other forms are not
    /// handled here.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // LoadFromForm runs before the try, so only the LoadToFormBeforeAdd call is covered by
            // the catch below.
            IVehicleInspectionGroup document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean returned by LoadToFormBeforeAdd decides whether the add goes ahead.
                this.SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                // Exceptions cancel the add and are shown in the status bar, not rethrown.
                this.SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message),
                        SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // As with add, the returned boolean lets or cancels the update, and any exception
                // cancels it with a translated "update error" prefix in the status bar.
                this.SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message),
                        SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form instead of businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IVehicleInspectionGroup document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup);

            try
            {
                // Freezing stops repaints while the form is read, and the finally block unfreezes
                // it even when loading or CanDelete throws.
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);

                if (!document.CanDelete())
                {
                    // A false CanDelete cancels the delete and passes a translated message with
                    // the cancellation.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }

            }
            catch (Exception e)
            {
                // Any exception also cancels the delete, passing the exception's own message.
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            IVehicleInspectionGroup doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (doc as UIUDOBean).LoadFromForm(form);
            (doc as UIUDOBean).LoadToFormAfterLoad(form);
            // After the document writes back to the form, the form is set to OK mode; view mode is
            // kept as it is.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
                form.Mode = BoFormMode.fm_OK_MODE;
        }

        private bool ResorceGroupUsedInResource(String resourceGroupCode)
        {
            bool resourceGroupIsUsed = false;

            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_ORSC";
            queryManager.SetSimpleResultFields("Code");
            queryManager.SetSimpleWhereFields("U_RscGrpCode");

            using (CTRecordset recordset = queryManager.ExecuteSimpleParameters("", resourceGroupCode))
            {
                // Any matching row, one or more, counts as used; zero rows leave the result false.
                if (recordset.RecordCount >= 1)
                    resourceGroupIsUsed = true;
            }

            return resourceGroupIsUsed;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                // Returns true only for this exact form type string, with an ordinary
                // case-sensitive comparison.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
            }
        }
    }
}
