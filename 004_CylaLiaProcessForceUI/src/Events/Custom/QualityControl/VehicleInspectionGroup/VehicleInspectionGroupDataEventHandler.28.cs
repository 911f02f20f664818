/*
 * Gates the add, update and delete of vehicle inspection group records and refreshes the form
 * after a load. Each handler creates a new DORBEFEN_OVIG bean, fills it from the form with
 * LoadFromForm, and then lets the bean decide or write back, so no bean state carries over between
 * events. Cancellation goes through SetBubbleEvent: add and update errors also show a status bar
 * message, while delete passes its message as an argument. A helper checks whether a resource
 * group code appears in any resource record.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Data;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// Handles data events for inspection group forms; HandleEvent further limits them to the form
    /// type "DORBEFEN_VehInspGrp".
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler() : base()
        {

        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var bean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OVIG) as IVehicleInspectionGroup;
            ((bean as API.Core.UIUDOBean)).LoadFromForm(form);
            try
            {
                // The result of LoadToFormBeforeAdd decides whether the add goes ahead; an
                // exception shows a status bar error and cancels the add.
                SetBubbleEvent((bean as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));

            }
            catch (Exception e)
            {
                // The translated add-error text is put in front of the exception message and shown
                // briefly as an error.
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var bean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OVIG) as IVehicleInspectionGroup;
            ((bean as API.Core.UIUDOBean)).LoadFromForm(form);
            try
            {
                // Same pattern as for add: the bean's verdict gates the update, and an exception
                // is reported on the status bar and cancels the update.
                SetBubbleEvent((bean as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));

            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Delete reads from the application's active form, not from
            // businessObjectInfo.CurrentForm.
            SAPbouiCOM.Form mainForm = ConnectionHolder.Application.Forms.ActiveForm;
            var bean = (IVehicleInspectionGroup)(UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OVIG));
            try
            {
                // The form stays frozen while the bean loads. The finally block unfreezes it on
                // every path, including both returns and any exception.
                mainForm.Freeze(true);

                ((bean as API.Core.UIUDOBean)).LoadFromForm(mainForm);

                // When CanDelete returns false, the delete is cancelled with a translated message;
                // otherwise SetBubbleEvent is not called here.
                if (!bean.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));

                }

                return;
            }
            catch (Exception e)
            {
                // Any failure while loading or checking cancels the delete, with the exception
                // message given as the reason.
                SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                mainForm.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var bean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OVIG) as IVehicleInspectionGroup;
            ((bean as API.Core.UIUDOBean)).LoadFromForm(form);
            ((bean as API.Core.UIUDOBean)).LoadToFormAfterLoad(form);
            // A form in view mode keeps that mode. Any other mode is reset to OK after
            // LoadToFormAfterLoad has written to the form.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
        }

        private bool ResorceGroupUsedInResource(string resourceGroupCode)
        {
            bool resourceGroupIsUsedInResource = false;
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_ORSC";
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_RscGrpCode" });
            // The recordset is disposed when the using block ends, after RecordCount has been
            // read.
            using (var rs = queryManager.ExecuteSimpleParameters(String.Empty, resourceGroupCode))
            {
                if (rs.RecordCount > 0)
                {
                    resourceGroupIsUsedInResource = true;
                }
            }
            return resourceGroupIsUsedInResource;
        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp" ? true : false;
        }
    }
}
