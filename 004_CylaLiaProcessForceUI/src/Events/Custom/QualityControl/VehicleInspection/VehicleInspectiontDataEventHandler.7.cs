/*
 * Handles the add, update, delete and load data events of vehicle inspection forms. Each handler
 * builds a vehicle inspection document object, fills it from the form, and lets it check or
 * rewrite the form; if a before event fails, SetBubbleEvent(false) cancels it with a translated
 * message. Update spans two events: OnFormDataUpdateBefore stores the form and document in the
 * fields tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the before handler must
 * run first for the same form. HandleEvent limits all handlers to forms of type
 * "DORBEFEN_VehInsp".
 */
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;



using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.CapacityAdjustmentDocument;
using CylaLia.ProcessForce.API.Documents.CapacityBusy;
using CylaLia.ProcessForce.API.Documents.IssueForProductionDocument;
using CylaLia.ProcessForce.API.Documents.MaterialCatching;
using CylaLia.ProcessForce.API.Documents.MaterialReceiptDocument;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.ProcessConfirmationDocument;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.API.MasterFilesExt;
using CylaLia.ProcessForce.BusinessObjectTools;
using CylaLia.ProcessForce.Infrastructure.Settings;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    partial class VehicleInspectiontDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectiontDataEventHandler()
        {

        }

        /// <summary>
        /// Copies the form into a new document and calls LoadToFormBeforeAdd. A false result
        /// cancels the add and shows the document's ErrorDescription. The form stays frozen during
        /// this work and is unfrozen and released as a COM object in the finally block.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IVehicleInspection udo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfVehicleInspection);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and it is registered with ExceptionHandler as
                // well as shown in the message.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form is unfrozen before it is released, because the released reference must
                // not be used again.
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in a field and not released here, because OnFormDataUpdateAfter
                // writes tempUdo back into tempForm after the update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfVehicleInspection);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // tempUdo is cast to IUDOBean to read ErrorDescription. A false
                    // LoadToFormBeforeUpdate cancels the update.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }

            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writing the stored document back to the form has its own try block. A failure
                // there is shown on the status bar and registered, but the mode and "Load" steps
                // below still run. tempForm is unfrozen on both paths.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                // This is a second reference to the form, taken from the after event itself and
                // frozen separately. Unlike the other handlers, this one does not release it.
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Only a successful update switches the form to OK mode and sets the "Load"
                    // user data source to "4". A failed update leaves the mode unchanged.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Item throws when no "Load" user data source exists yet. The catch
                            // then adds it as a short number of size 5 and sets the same value, so
                            // both paths end with "Load" equal to "4".
                            form.DataSources.UserDataSources.Item("Load").Value = "4";
                        }
                        catch
                        {
                            form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            form.DataSources.UserDataSources.Item("Load").Value = "4";
                        };
                    }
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

        /// <summary>
        /// Loads the form into a document and cancels the delete with a translated message when
        /// CanDelete returns false. An exception also cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IVehicleInspection udo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfVehicleInspection);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }

                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IVehicleInspection udo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfVehicleInspection);
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    // A blank or whitespace U_ObjType is set to "20" before LoadToFormAfterLoad
                    // writes the document back. A value that is already present is kept.
                    if (string.IsNullOrWhiteSpace(udo.U_ObjType))
                    {
                        udo.U_ObjType = "20";
                    }
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // A form in view mode keeps that mode. Any other mode becomes OK mode after
                    // the load.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }

                }
                catch (Exception ex)
                {
                    // This is an after event, so nothing is cancelled. Load errors are only shown
                    // on the status bar and registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_VehInsp" reach the handlers in this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInsp";
        }
    }
}
