/*
 * Handles SAP Business One form data events for the inspection level form by passing each add,
 * update, delete and load through an inspection level document that UdoFactoryClass builds and
 * fills from the form. Before-events can cancel the action with SetBubbleEvent(false, message)
 * when the document rejects it or an exception occurs, while after-events only report errors on
 * the status bar. An update is split across two calls that share the tempForm and tempUdo fields,
 * so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same form. HandleEvent
 * limits all of this to forms whose type is DORBEFEN_InspectionLvl.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    using System;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Translations;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Exceptions;

    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;

    [EnableEvent("DORBEFEN_InspectionLvl")]
    partial class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public InspectionLevelDataEventHandler()
        {

        }

        /// <summary>
        /// Checks a new record before it is saved and cancels the add if the document refuses it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // The outer try only rethrows with a bare throw, so an exception here, before the
                // inner handlers, reaches the caller with its stack trace intact.
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing while the document reads it and
                    // writes it back, and the finally block undoes it.
                    form.Freeze(true);


                    IInspectionLevel udo = (dynamic)UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                    // A false result cancels the add, and the message carries the document's own
                    // ErrorDescription.
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));

                    }
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the add, so a failed check never lets the record
                    // be saved.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // This runs on success, on rejection and on exception, so the form is never
                    // left frozen and the COM reference is always released.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after an add, and the empty try block never throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The form and document are kept in fields rather than locals because
                    // OnFormDataUpdateAfter reuses them. This handler must run first, and the form
                    // is released here only when the update is cancelled, so that it stays usable
                    // there.
                    tempForm = businessObjectInfo.CurrentForm;

                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as IInspectionLevel;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                    // Unlike the add path, the form is not frozen here, and the document stays in
                    // tempUdo for the after-event.
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        // The form is released only on rejection; on success tempForm is left open
                        // for OnFormDataUpdateAfter.
                        Memory.ReleaseComObject(tempForm);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    Memory.ReleaseComObject(tempForm);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);

                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back onto the same form once the
        /// update has been saved.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    // Freeze(false) is called on both the success path and the error path before
                    // the form is released.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // The update has already happened at this point, so an error is shown on the
                    // status bar instead of cancelling anything.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // This releases the form reference that OnFormDataUpdateBefore left open.
                    Memory.ReleaseComObject(tempForm);
                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInspectionLevel udo = (dynamic)UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                    // A false result from CanDelete cancels the delete with a general message that
                    // gives no error detail.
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
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// After a record is loaded, the document is filled from the form and then writes its own
        /// values back through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    IInspectionLevel udo = (dynamic)UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    // The mode is reset to OK so that the freshly loaded record shows as
                    // unchanged, but a form in view mode is left as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }


                }
                catch (Exception ex)
                {
                    // A load cannot be cancelled, so an error is only reported and the finally
                    // block still unfreezes the form.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This matches the identifier in the EnableEvent attribute, so only inspection
                // level forms reach the handlers above.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
