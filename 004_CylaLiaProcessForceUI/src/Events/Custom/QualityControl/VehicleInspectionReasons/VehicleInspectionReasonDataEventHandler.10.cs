/*
 * Validates and refreshes the SAP Business One form of type DORBEFEN_VehInspRsn around add,
 * update, delete and load. Each before-event builds a new vehicle inspection reason document
 * through UdoFactoryClass, fills it from the form, and cancels the operation with a translated
 * message through SetBubbleEvent(false, ...) when validation fails or an exception is thrown.
 * Update is split across two calls that share the tempUdo and tempForm fields: the before-handler
 * stores them and the after-handler writes the document back to the form. Most handlers freeze the
 * form while working and release COM references in finally blocks.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.UI.Events.Args.Data;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    /// <summary>
    /// Events are enabled under the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspRsn")]
    class VehicleInspectionReasonDataEventHandler:ApplicationDataEvent
    {
        /// <summary>
        /// Written by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter, so an update-after
        /// call works only once an update-before call has run on this instance.
        /// </summary>
        IVehicleInspectionReason tempUdo;
        /// <summary>
        /// Unlike the locals in the other handlers, this form reference is not released in
        /// OnFormDataUpdateBefore, because OnFormDataUpdateAfter still uses it.
        /// </summary>
        Form tempForm;
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddBefore(ref businessObjectInfo);
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);


                // A new document is created for each add, so no validation state carries over
                // between adds.
                IVehicleInspectionReason document = (IVehicleInspectionReason)UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (document as UIUDOBean).LoadFromForm(form, true);
                // A false result from LoadToFormBeforeAdd cancels the add, and the document's
                // ErrorDescription is shown inside the translated add-error message.
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (document as IUDOBean).ErrorDescription));
                }
            }
            catch (Exception ex)
            {

                // Any exception also cancels the add and is logged through RegisterError, so a
                // failure never lets the add through.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);

                // The form is unfrozen before its COM reference is released, because Freeze still
                // needs the live reference.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);


            }

        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            Form form = businessObjectInfo.CurrentForm;
            Items items = form.Items;
            DataSource ds = form.DataSources;
            UserDataSources uds = ds.UserDataSources;
            // Both user data sources are fetched before the try block, so a lookup failure here
            // throws to the caller with the form not yet frozen.
            UserDataSource gridNameUds = uds.Item("CviGNmDs");
            UserDataSource gridTableCodeUds = uds.Item("CviGTCDs");
            try
            {
                form.Freeze(true);
                // There is no catch block, so an exception while clearing propagates to the caller
                // after the finally block unfreezes the form and releases the references.
                gridNameUds.ValueEx = "";
                gridTableCodeUds.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // References are released in the reverse order of acquisition, children before the
                // objects they came from.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridTableCodeUds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridNameUds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateBefore(ref businessObjectInfo);
            try
            {

                tempForm = businessObjectInfo.CurrentForm;
                // The document is kept in a field rather than a local so that
                // OnFormDataUpdateAfter can reload the same document into the form.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                // document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as IUDOBean).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success and the catch paths.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened, so a failure here is only reported on the
                // status bar and logged; nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }

        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteBefore(ref businessObjectInfo);
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IVehicleInspectionReason document = (IVehicleInspectionReason)UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (document as UIUDOBean).LoadFromForm(form, true);
                // When CanDelete returns false, the delete is cancelled with a message that takes
                // no parameters, and the grid user data sources are left as they are.
                if (!document.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {

                    var items = form.DataSources;
                    var uds = items.UserDataSources;
                    var gridNameUds = uds.Item("CviGNmDs");
                    var gridTableCodeUds = uds.Item("CviGTCDs");
                    try
                    {
                        // The grid user data sources are cleared only when the delete is allowed.
                        gridNameUds.ValueEx = "";
                        gridTableCodeUds.ValueEx = "";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridTableCodeUds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridNameUds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);

                    }


                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {

                // The finally block runs on every path, allowed, refused or failed, so the form is
                // always unfrozen and released.
                form.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadAfter(ref businessObjectInfo);
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IVehicleInspectionReason document = (IVehicleInspectionReason)UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (document as UIUDOBean).LoadFromForm(form, true);
                (document as UIUDOBean).LoadToFormAfterLoad(form);
                // View mode is kept; any other mode is set to OK mode so that the freshly loaded
                // record does not appear as edited.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {

                // Load errors are shown on the status bar and logged, because an after-event has
                // nothing left to cancel.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this exact type string are handled; all others are ignored
            // by this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";

        }
    }
}
