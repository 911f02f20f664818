/*
 * Runs the SAP Business One form data events for the vehicle inspection group form. Each handler
 * builds a new vehicle inspection group document through the UDO factory, fills it from the form
 * with LoadFromForm, and then calls the document's own before-add, before-update, can-delete or
 * after-load routine. In the before events, the value passed to SetBubbleEvent decides whether the
 * operation goes ahead, and false cancels it. No state is kept between handlers. HandleEvent
 * limits the handling to forms whose FormTypeEx matches the identifier also used in the class
 * attribute.
 */
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.AddOns;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using CylaLia.Core.Compatibility;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler() { }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup oDocument = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            ((UIUDOBean)oDocument).LoadFromForm(oForm);
            try
            {
                // The add goes ahead only if LoadToFormBeforeAdd returns true; a false result
                // cancels it without a message.
                this.SetBubbleEvent(((UIUDOBean)oDocument).LoadToFormBeforeAdd(oForm));
            }
            catch (Exception ex)
            {
                // On an exception the add is cancelled and the user sees a short status bar error.
                this.SetBubbleEvent(false);
                // The status bar text is the translated add-error prefix, a colon, then the
                // exception text, so an exception saying "Code missing" shows as "<prefix>: Code
                // missing".
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }

        }
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup oDocument = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            ((UIUDOBean)oDocument).LoadFromForm(oForm);
            try
            {
                // Works the same way as the add handler, but calls the document's before-update
                // routine.
                this.SetBubbleEvent(((UIUDOBean)oDocument).LoadToFormBeforeUpdate(oForm));
            }
            catch (Exception ex)
            {
                // As with add, an exception cancels the update and shows a status bar error.
                this.SetBubbleEvent(false);
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }

        }
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the application's active form, not businessObjectInfo.CurrentForm as the other
            // handlers do.
            Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IVehicleInspectionGroup oDocument = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionGroup);
            try
            {
                // Freezing stops the form from redrawing while it loads, and the finally block
                // unfreezes it on every path, including the early returns.
                oForm.Freeze(true);
                ((UIUDOBean)oDocument).LoadFromForm(oForm);
                // If CanDelete is true, the bubble flag is left unchanged and the delete goes
                // ahead.
                if (!((IUDOBean)oDocument).CanDelete())
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
            }
            catch (Exception ex)
            {
                // Unlike the add and update handlers, this shows the bare exception message
                // through the bubble event and not in the status bar.
                this.SetBubbleEvent(false, ex.Message);
                return;
            }
            finally { oForm.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            IVehicleInspectionGroup oDocument = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            ((UIUDOBean)oDocument).LoadFromForm(oForm);
            ((UIUDOBean)oDocument).LoadToFormAfterLoad(oForm);
            // After the document writes its values back to the form, the form is set to OK mode
            // unless it is in view mode, which is left as it is.
            if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                oForm.Mode = BoFormMode.fm_OK_MODE;
        }

        private bool ResorceGroupUsedInResource(string resourceGroupCode)
        {
            bool retVal = false;
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_ORSC";
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_RscGrpCode" });
            using (CTRecordset rs = qm.ExecuteSimpleParameters("", resourceGroupCode))
            {
                if (rs.RecordCount >= 1)
                    retVal = true;
            }
            return retVal;
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Forms of any other type return false, so these handlers do not act on them.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
