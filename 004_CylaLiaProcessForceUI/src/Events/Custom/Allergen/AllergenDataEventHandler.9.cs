/*
 * Checks allergen records on an SAP Business One UI form and keeps the form in step with them
 * around data events. Each active handler gets a new allergen document from the factory and fills
 * it from the form with LoadFromForm. The document then either checks the data or writes values
 * back into the form. A failed check shows a status-bar error and calls SetBubbleEvent(false) to
 * stop the add, update or delete. Update is split across two events that share tempForm and
 * tempUdo, so the after-update handler relies on the before-update handler having run for the same
 * form.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Attributes.Ingredients;
using CylaLia.Core.UI.Events.Attributes.WorkCenters;
using CylaLia.Core.UI.Events.Common;
using CylaLia.ProcessForce.API.Core;
using NLog;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [CylaLia.Core.UI.Attributes.EnableEvent(new string[] { "DORBEFEN_Allergen" })]
    internal partial class AllergenDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {


        public AllergenDataEventHandler() : base() { }
        #region OnFormDataAddBefore
        // Runs before an add is committed. The document reads the form, then LoadToFormBeforeAdd
        // decides whether the add may go ahead; a false result cancels it.
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            API.Documents.Ingredients.IAllergen udo = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing keeps the form from redrawing while the document reads and writes
                    // its fields. The finally block unfreezes it whether validation passes, fails
                    // or throws.
                    form.Freeze(true);
                    udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.potAllergen) as API.Documents.Ingredients.IAllergen;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        // SetBubbleEvent(false) stops the pending add, and the document's
                        // ErrorDescription is the message the user sees.
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from creating, loading or validating the document is shown,
                    // registered and also cancels the add, so a broken document does not let the
                    // add through.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // The outer catch only rethrows, so an exception from reading CurrentForm or from
                // Freeze(false) in the finally block reaches the caller unchanged.
                throw;
            }
        }
        #endregion
        #region OnFormDataAddAfter
        // Nothing is done after an add; the try block is empty and its catch only rethrows.
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                    }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnFormDataUpdateBefore
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are stored in tempForm and tempUdo rather than locals, so
                // OnFormDataUpdateAfter can write this same document back into this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.potAllergen) as API.Documents.Ingredients.IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result from LoadToFormBeforeUpdate cancels the update, with the
                // document's ErrorDescription as the message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are not rethrown. They are reported and cancel the update, the
                // same as a failed check.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }
        #endregion
        #region OnFormDataUpdateAfter

        // Works only on tempForm and tempUdo as OnFormDataUpdateBefore left them; it never reads
        // businessObjectInfo.
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding the "Load" user data source can fail, for example when an earlier
                    // update on this form already created it. The empty catch ignores that, and
                    // the lookup below then finds the existing source.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // There is no finally here, so Freeze(false) is called on both the success
                    // path and the error path.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // A failed write-back is reported but does not cancel anything, because the
                    // update has already been committed.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Sets the "Load" flag to "1" once the document has been written back; any
                    // failure is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnFormDataDeleteBefore
        // Delete is decided by CanDelete alone. The form is only read, never rewritten, before the
        // decision.
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            API.Documents.Ingredients.IAllergen udo = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.potAllergen) as API.Documents.Ingredients.IAllergen;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns false, the delete is stopped and the document's
                    // ErrorDescription explains why.
                    if (!udo.CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnFormDataDeleteAfter
        // No work after a delete; the catch only rethrows.
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnFormDataLoadBefore
        // No work before a load; the catch only rethrows.
        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnFormDataLoadAfter
        // Unlike the update path, each load uses its own local document, so no state carries over
        // between loads.
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.potAllergen) as API.Documents.Ingredients.IAllergen;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // After LoadToForm has filled the fields, the form is set to OK mode unless it
                    // is in view mode. This marks the loaded values as unchanged.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are shown and registered, but nothing is cancelled because the
                    // data has already been loaded.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region HandleEvent
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from the DORBEFEN_Allergen form type reach this handler. This matches
                // the form type named in the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
    }
}
