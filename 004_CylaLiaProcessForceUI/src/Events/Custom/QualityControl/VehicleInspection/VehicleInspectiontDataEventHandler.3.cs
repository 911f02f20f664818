/*
 * Checks and prepares vehicle inspection documents as the add, update, delete and load events of
 * the DORBEFEN_VehInsp form occur. Each handler copies the form into a new document from
 * UdoFactoryClass with LoadFromForm, then either asks the document to check and fill the form or
 * writes the result back into it. In the before-events, a false result or an exception cancels the
 * action through SetBubbleEvent(false, ...), with a translated message. Update is split in two:
 * OnFormDataUpdateBefore keeps the form and document in the tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter reads them, so the before handler must run first.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using SAPbouiCOM;
using static PostSharp.Patterns.Diagnostics.LoggingServices;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    partial class VehicleInspectiontDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectiontDataEventHandler()
        {

        }

        /// <summary>
        /// Builds the document from the form, and LoadToFormBeforeAdd decides if the add may go on;
        /// when it returns false, the add is cancelled and the message shows the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document writes into the form; the finally
                // block unfreezes the form and releases its COM reference on success and on
                // failure alike.
                form.Freeze(true);

                IVehicleInspection tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OVI);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add; its message is shown and the error is logged.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        
        /// <summary>
        /// Unlike add, the form and document go into fields rather than locals, so that
        /// OnFormDataUpdateAfter can load the same document back; the form is therefore not
        /// released here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OVI);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
        
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document kept by OnFormDataUpdateBefore back into the form.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // The form is unfrozen on this path too. Because the update has already run, the
                // error can only be shown in the status bar, not used to cancel.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only after a successful save is the form set to OK mode and the "Load" user data
                // source set to "4".
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when the form has no "Load" data source yet; the catch adds
                        // it as a short number of size 5 and then sets the value. Later updates
                        // take the first path.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
            
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                
                IVehicleInspection tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OVI);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // CanDelete decides; a refusal cancels the delete with a translated message.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IVehicleInspection tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OVI);

            try
            {
                form.Freeze(true);

                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // A blank or whitespace-only U_ObjType is set to "20" before the document goes
                // back to the form; a value that is already present is kept.
                if (string.IsNullOrWhiteSpace(tempUdo.U_ObjType))
                {
                    tempUdo.U_ObjType = "20";
                }

                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);


                // A form in view mode keeps that mode; any other mode is set to OK, so a freshly
                // loaded record shows no pending changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // After a load there is nothing to cancel, so errors are only shown in the status
                // bar and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        

        /// <summary>
        /// Only forms of type DORBEFEN_VehInsp are handled by this class; events from any other form
        /// are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInsp";
        }

    }
}
