/*
 * Handles the data events of the vehicle inspection reason form. For each event it builds a
 * business object from the form's current values and lets that object check or adjust the form
 * around add, update, delete and load. The before-handlers cancel the operation with
 * SetBubbleEvent(false, ...) and a translated message when the check fails or throws. The update
 * pair shares state: OnFormDataUpdateBefore stores the form and the object in the fields tempForm
 * and tempUdo, and OnFormDataUpdateAfter reads them, so the after-handler depends on the
 * before-handler having run first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    [EnableEvent("DORBEFEN_VehInspRsn")]
    partial class VehicleInspectionReasonDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public VehicleInspectionReasonDataEventHandler() : base()
        {
        }
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // CreateDocument with an empty first argument gives a fresh object. LoadFromForm
                // fills it from the form, and the result of LoadToFormBeforeAdd decides whether
                // the add goes ahead; on false, the object's ErrorDescription is put into the
                // message.
                IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception E)
            {
                // An exception also cancels the add, and it is logged in addition to being shown.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", E.Message));
                ExceptionHandler.RegisterError(E.Message, true, E);
            }
            finally
            {
                // This runs in finally so the form is unfrozen and its COM reference released even
                // when loading or checking throws.
                tempForm.Freeze(false);
                Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// After a successful add, this clears the user data sources CviGNmDs and CviGTCDs.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.Items txtItems = tempForm.Items;
            SAPbouiCOM.DataSource dsDataSource = tempForm.DataSources;
            SAPbouiCOM.UserDataSources udsUserDataSource = dsDataSource.UserDataSources;
            SAPbouiCOM.UserDataSource uidsUserDataSource1 = udsUserDataSource.Item("CviGNmDs");
            SAPbouiCOM.UserDataSource uidsUserDataSource2 = udsUserDataSource.Item("CviGTCDs");
            try
            {
                tempForm.Freeze(true);

                uidsUserDataSource1.ValueEx = "";
                uidsUserDataSource2.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);
                // The COM objects are released in the reverse order of acquisition. txtItems is
                // only fetched here so it can be released.
                Tools.Memory.ReleaseComObject(uidsUserDataSource2);
                Tools.Memory.ReleaseComObject(uidsUserDataSource1);
                Tools.Memory.ReleaseComObject(udsUserDataSource);
                Tools.Memory.ReleaseComObject(dsDataSource);
                Tools.Memory.ReleaseComObject(txtItems);
                Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this neither freezes nor releases the form. The form
        /// and the object are kept in fields because OnFormDataUpdateAfter reuses them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // The object's ErrorDescription goes into the message when LoadToFormBeforeUpdate
                // returns false.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception E)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", E.Message));
                ExceptionHandler.RegisterError(E.Message, true, E);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This uses the object and form stored by OnFormDataUpdateBefore rather than
            // rebuilding them from the form.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception E)
            {
                tempForm.Freeze(false);
                // The update has already happened at this point, so an error cannot cancel it. It
                // is only shown on the status bar and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", E.Message);
                ExceptionHandler.RegisterError(E.Message, true, E);
            }
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // The deletion check goes through the IUDOBean interface. A refusal cancels the
                // delete with a message that carries no detail from the object.
                if (!(tempUdo as IUDOBean).CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    // The same two user data sources as after an add are cleared, but only when
                    // deletion is allowed to proceed.
                    SAPbouiCOM.DataSource dsDataSource = tempForm.DataSources;
                    SAPbouiCOM.UserDataSources udsUserDataSource = dsDataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource uidsUserDataSource1 = udsUserDataSource.Item("CviGNmDs");
                    SAPbouiCOM.UserDataSource uidsUserDataSource2 = udsUserDataSource.Item("CviGTCDs");
                    try
                    {
                        uidsUserDataSource1.ValueEx = "";
                        uidsUserDataSource2.ValueEx = "";
                    }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(uidsUserDataSource2);
                        Tools.Memory.ReleaseComObject(uidsUserDataSource1);
                        Tools.Memory.ReleaseComObject(udsUserDataSource);
                        Tools.Memory.ReleaseComObject(dsDataSource);
                    }
                }
            }
            catch (Exception E)
            {
                // An exception from building, checking or clearing cancels the delete.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", E.Message));
                ExceptionHandler.RegisterError(E.Message, true, E);
            }
            finally
            {
                tempForm.Freeze(false);
                Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // Writing values back to the form can move it out of OK mode. Resetting it to OK
                // mode leaves a freshly loaded record unchanged, while a form in view mode keeps
                // that mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception E)
            {
                // There is no bubble event to cancel after a load, so errors are only reported and
                // logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", E.Message);
                ExceptionHandler.RegisterError(E.Message, true, E);
            }
            finally
            {
                tempForm.Freeze(false);
                Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive match on the same form type named in the
            // EnableEvent attribute; every other form's data events are ignored by this handler.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn");
        }
    }
}
