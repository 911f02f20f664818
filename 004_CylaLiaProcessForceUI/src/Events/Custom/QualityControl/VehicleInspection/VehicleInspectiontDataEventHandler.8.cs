/*
 * Handles data events for forms of type "DORBEFEN_VehInsp". Before an add, update or delete, it
 * builds a vehicle inspection document from the form and lets the document check or adjust the
 * form. If the document refuses, or anything throws, the event is cancelled with a translated
 * message. After a load, it rebuilds the document, gives a blank U_ObjType a default value and
 * pushes the document back to the form. An update spans two calls: OnFormDataUpdateBefore stores
 * the form and document in the tempForm and tempUdo fields, and OnFormDataUpdateAfter reuses them,
 * so the before call must come first for the same form.
 */
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]

    partial class VehicleInspectiontDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectiontDataEventHandler() { }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false or when any step throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm;

            try
            {
                oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    // Each call creates a fresh document from the factory, using an empty string
                    // and the vehicle inspection object type, so nothing carries over from earlier
                    // events.
                    IVehicleInspection tempUdo = ((IVehicleInspection)UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_VehicleInspectionReport));
                    (tempUdo as UIUDOBean).LoadFromForm(oForm, true);
                    // A false result cancels the add through SetBubbleEvent(false, ...), and the
                    // message carries the document's ErrorDescription.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
                catch (Exception e)
                {
                    // An exception also cancels the add, and it is registered with
                    // ExceptionHandler as well as shown.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // The finally block unfreezes the form and releases its COM object whether or
                    // not validation failed, and the form is not touched again after this.
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch (Exception)
            {
                // The outer catch rethrows unchanged, so a failure reading CurrentForm reaches the
                // caller.
                throw;
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one neither freezes nor releases the form,
        /// because OnFormDataUpdateAfter reuses tempForm and tempUdo.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    this.tempForm = businessObjectInfo.CurrentForm;
                    this.tempUdo = ((IVehicleInspection)UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_VehicleInspectionReport));
                    (this.tempUdo as UIUDOBean).LoadFromForm(this.tempForm, true);
                    // A false result from LoadToFormBeforeUpdate cancels the update with the
                    // document's ErrorDescription.
                    if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription));
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Pushes the stored document back into the stored form and calls Freeze(false) on
                // both the success and the error path. Errors here go to the status bar and do not
                // call SetBubbleEvent.
                try { (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm); this.tempForm.Freeze(false); }
                catch (Exception e) { this.tempForm.Freeze(false); StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message); ExceptionHandler.RegisterError(e.Message, true, e); }

                SAPbouiCOM.Form oForm;
                oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    // The form is switched to OK mode and "Load" is set only when the update
                    // succeeded.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        oForm.Mode = BoFormMode.fm_OK_MODE;
                        // Any exception from reading the "Load" user data source is treated as the
                        // source being absent. It is then added as a short number of size 5 before
                        // "4" is written.
                        try
                        {
                            oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                        }
                        catch
                        {
                            oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                        }
                    }
                }
                finally
                {
                    // This handler only unfreezes the form and does not release the COM object.
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm;

            try
            {
                oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    IVehicleInspection tempUdo = ((IVehicleInspection)UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_VehicleInspectionReport));
                    (tempUdo as UIUDOBean).LoadFromForm(oForm, true);
                    // When CanDelete returns false, the delete is cancelled with the
                    // DataCannotBeDeleted message, which takes no error detail.
                    if (!tempUdo.CanDelete())
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm;

            try
            {
                oForm = businessObjectInfo.CurrentForm;
                // The document is created outside the inner try, so a factory failure reaches the
                // outer rethrow instead of the status bar.
                IVehicleInspection tempUdo = ((IVehicleInspection)UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_VehicleInspectionReport));
                try
                {
                    oForm.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(oForm, true);
                    // A null, empty or whitespace-only U_ObjType is set to "20" before the
                    // document is written back to the form.
                    if (string.IsNullOrWhiteSpace(tempUdo.U_ObjType)) tempUdo.U_ObjType = "20";
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(oForm);

                    // View mode is kept; any other mode becomes OK mode, for example add mode
                    // after a load turns into OK mode.
                    if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                        oForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler applies only when FormTypeEx equals "DORBEFEN_VehInsp" exactly, using
            // the ordinal, case-sensitive string comparison.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInsp";
        }
    }
}
