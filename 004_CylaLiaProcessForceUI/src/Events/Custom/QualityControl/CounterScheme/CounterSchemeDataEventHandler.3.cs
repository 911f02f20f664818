/*
 * Handles the data events of forms of type DORBEFEN_CtScheme by routing add, update, delete and
 * load through a counter scheme document built by UdoFactoryClass and filled from the form. Each
 * Before handler creates the document, loads it from the form, and sets the bubble flag to false
 * with a translated message when its check fails or an exception is thrown. The matching After
 * handler passes ActionSuccess to the same document. The temporaryUdo and temporaryForm fields
 * carry state from a Before call to its After call, so each pair must run in that order on one
 * handler instance.
 */
using System;
using CylaLia.Core.Interfaces;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    [EnableEvent("DORBEFEN_CtScheme")]
    partial class CounterSchemeDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Stores a fresh document in the shared temporaryUdo field so OnFormDataAddAfter can
        /// report the outcome on it. The form itself is held only for this call.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_CtSchemeDocument);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                // When LoadToFormBeforeAdd returns false the add is stopped, and the message
                // carries the document's own ErrorDescription.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Relies on the temporaryUdo set by OnFormDataAddBefore. Errors here are only shown on the
        /// status bar, because the add has already run.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }

        }
        /// <summary>
        /// Unlike add, the form is kept in temporaryForm and left frozen on success, so
        /// OnFormDataUpdateAfter can reload it and is the one to unfreeze and release it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_CtSchemeDocument);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // A rejected update unfreezes and releases the form here, since the update will
                // not go on to the After handler.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception ex)
            {
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
                Memory.ReleaseComObject(temporaryForm);
            }

        }
        /// <summary>
        /// After AfterUpdate, the document is written back to the held form and a Load user data
        /// source is set to 1.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                try
                {
                    temporaryForm.DataSources.UserDataSources.Item("Load").ValueEx = "1";
                }
                catch
                {
                    // Item throws when the form has no Load source yet, so the first update adds
                    // it as a short number of size 5 with the same value.
                    temporaryForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5).ValueEx = "1";
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the held form, even
                // when the reload failed.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }

        }

        /// <summary>
        /// The form and document are assigned before the try, so the finally always has a form to
        /// unfreeze. LoadFromForm is called here without the true argument used for add and update.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_CtSchemeDocument);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);

                // A false from CanDelete stops the delete with a fixed message rather than the
                // document's error text.
                if (!temporaryUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
            }
            finally
            {
                // A cancelled delete releases the form here; otherwise it is released later in
                // OnFormDataDeleteAfter, which still uses temporaryForm.
                temporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(temporaryForm);
            }

        }
        /// <summary>
        /// Depends on OnFormDataDeleteBefore having let the delete go on, since only then is
        /// temporaryForm still unreleased for this finally.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }

        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // This local variable hides the temporaryUdo field, so a load never overwrites the
                // document held between a Before and After pair.
                ICounterScheme temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udo_CtSchemeDocument);
                (temporaryUdo as UIUDOBean).LoadFromForm(form);
                (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                // Load errors are registered and displayed in one call, since a load has no bubble
                // flag to clear.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler acts only on forms whose FormTypeEx is exactly "DORBEFEN_CtScheme".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }


    }
}
