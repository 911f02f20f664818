/*
 * Runs the SAP Business One data events of the acceptance quality limit form: HandleEvent accepts
 * only the matching form type, and each handler builds a fresh acceptance quality limit document
 * from the factory and fills it from the form. The add and delete handlers cancel the event with a
 * translated message when the document rejects the data. Update is split in two steps that share
 * the tempForm and tempUdo fields. OnFormDataUpdateBefore fills and checks them, and
 * OnFormDataUpdateAfter writes the document back to that form and releases it, so the after step
 * depends on the before step having run for the same form.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using CylaLia.Core.DI.Data;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    internal partial class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        public AcceptanceQualityLimitDataEventHandler() : base()
        {
        }

        #region DataEvents

        /// <summary>
        /// Builds the document from the current form values and asks it to prepare the add. A false
        /// result, or any exception, calls SetBubbleEvent(false, ...) so the add does not go ahead,
        /// and the translated message carries the document's ErrorDescription or the exception
        /// text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // The form stays frozen while values are read and written; the finally block
                    // unfreezes it on every path, including when an error cancels the add.
                    form.Freeze(true);

                    IAcceptanceQualityLimit udo = (IAcceptanceQualityLimit)UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    // Releases the COM reference taken from CurrentForm only after the unfreeze,
                    // because the unfreeze still needs that reference.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                // Rethrows unchanged, so errors outside the inner handler, such as reading
                // CurrentForm, reach the caller.
                throw;
            }
        }

        /// <summary>
        /// No work is done after an add; the body is empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores the form and the checked document in the fields so that OnFormDataUpdateAfter can
        /// reuse them. The form reference is released here only when the update is cancelled;
        /// otherwise OnFormDataUpdateAfter releases it in its finally block.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit) as IAcceptanceQualityLimit;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {

                        // A false result from LoadToFormBeforeUpdate cancels the update with the
                        // document's ErrorDescription.
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the state of the document built in OnFormDataUpdateBefore back into the stored
        /// form. Failures are shown on the status bar and logged rather than passed to
        /// SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Releases the stored form on every path, ending the use of the reference kept
                    // since OnFormDataUpdateBefore.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills a document from the form and asks CanDelete. A false result cancels the delete
        /// with the fixed DataCannotBeDeleted message, and an exception cancels it with the delete
        /// error text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IAcceptanceQualityLimit udo = (IAcceptanceQualityLimit)UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the form from a document built from the freshly loaded values. Errors only reach
        /// the status bar and the log, because a load that has already happened is not cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IAcceptanceQualityLimit udo = (IAcceptanceQualityLimit)UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);

                    // Any mode other than view mode is set to OK mode after loading, so a form
                    // opened read-only keeps view mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        #endregion DataEvents

        /// <summary>
        /// Only events whose FormTypeEx exactly equals the same string given to EnableEvent are
        /// handled; the string == comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
