/*
 * Handles the SAP Business One data events of the vehicle inspection form: before add, update and
 * delete, and after update and load. Each handler gets an inspection document from the factory,
 * fills it from the form with LoadFromForm, then runs a bean step or check. A false result or an
 * exception in a before event cancels the action through SetBubbleEvent with a translated message.
 * The update pair shares tempForm and tempUdo, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    partial class VehicleInspectiontDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectiontDataEventHandler() : base() { }

        /// <summary>
        /// Builds a fresh inspection from the form data and lets LoadToFormBeforeAdd prepare it
        /// before the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block always unfreezes the form and releases its COM reference, even
                // when the bean throws.
                form.Freeze(true);
                API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection vInspection = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspection);
                (vInspection as UIUDOBean).LoadFromForm(form, true);

                // A false result cancels the add, and the message carries the document's
                // ErrorDescription.
                if (!(vInspection as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_AddError", vInspection.ErrorDescription));
                }

            }
            catch (Exception oEx)
            {
                // An exception also cancels the add and is then registered with the exception
                // handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_AddError", oEx.Message));
                ExceptionHandler.RegisterError(oEx.Message, true, oEx);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one neither freezes nor releases the form, because
        /// tempForm and tempUdo are kept for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspection);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // A false result cancels the update, and the message carries tempUdo's
                // ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception oEx)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_UpdateError", oEx.Message));
                ExceptionHandler.RegisterError(oEx.Message, true, oEx);
            }
        }

        /// <summary>
        /// Runs after the update: it first writes the stored tempUdo back into tempForm, then fixes
        /// the mode of the current form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm); tempForm.Freeze(false);
            }
            catch (Exception oEx)
            {
                // The update has already happened, so a failure here is only shown in the status
                // bar and registered, and nothing is cancelled.
                this.tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_UpdateError", oEx.Message); ExceptionHandler.RegisterError(oEx.Message, true, oEx);
            }

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                {
                    // Mode and marker are changed only when the update succeeded.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        // If reading the "Load" user data source throws, the catch adds it as a
                        // short number of size 5 and then sets it, so it ends up holding "4"
                        // either way.
                        form.Mode = BoFormMode.fm_OK_MODE; try { form.DataSources.UserDataSources.Item("Load").Value = "4"; } catch { form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5); form.DataSources.UserDataSources.Item("Load").Value = "4"; }
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Cancels the delete when the inspection, rebuilt from the form, reports through CanDelete
        /// that it cannot be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                {
                    IVehicleInspection vInspection = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspection);
                    (vInspection as UIUDOBean).LoadFromForm(form, true);
                    if (!vInspection.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
            }
            catch (Exception oEx)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_DeleteError", oEx.Message));
                ExceptionHandler.RegisterError(oEx.Message, true, oEx);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, sends the form data through the bean and back. Errors here are
        /// only shown and registered, and nothing is cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            // The document is created outside the try block, so an exception from the factory is
            // not caught here and the form is not yet frozen.
            API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection vInspection = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspection);

            try
            {
                form.Freeze(true);
                (vInspection as UIUDOBean).LoadFromForm(form, true);

                // A blank or whitespace U_ObjType is set to "20" before the document is written
                // back to the form.
                if (string.IsNullOrWhiteSpace(vInspection.U_ObjType))
                    vInspection.U_ObjType = "20";

                (vInspection as UIUDOBean).LoadToFormAfterLoad(form);

                // A form in view mode stays that way, and any other mode becomes OK mode after the
                // load.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception oEx)
            {
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_LoadError", oEx.Message);
                ExceptionHandler.RegisterError(oEx.Message, true, oEx);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_VehInsp" are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match, so any other form type is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInsp";
        }
    }
}
