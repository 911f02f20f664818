/*
 * Handles data events for forms of type DORBEFEN_IgdClass by creating an ingredient classification
 * document from the factory, filling it from the form, and letting it validate the data or write
 * it back. Before add, update and delete, a failed check or an exception shows a status bar error
 * and clears the bubble event. Update is split across two calls: OnFormDataUpdateBefore stores the
 * form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so it expects
 * the before call to have run for the same form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;
using Framework = CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    internal partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler() : base() { }

        /// <summary>
        /// Validates a new record: a fresh document reads the frozen form and runs its before-add
        /// check, and the finally block unfreezes the form on every path, including an exception.
        /// </summary>
        [Log]
        [LogResult]
        public override void OnFormDataAddBefore(ref Framework.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfIngredientClassification) as IIngredientClassification;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // A false result means validation failed, and the document's ErrorDescription
                    // carries the reason shown to the user.
                    if ((udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form) == false)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are shown, registered and also clear the bubble event, just like
                    // a failed check.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        [LogResult]
        public override void OnFormDataAddAfter(ref Framework.PBusinessObjectInfo businessObjectInfo)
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
        /// Unlike add and delete, the form is looked up by FormUID and kept with the document in
        /// fields, because OnFormDataUpdateAfter writes that same document back into that same
        /// form.
        /// </summary>
        [Log]
        [LogResult]
        public override void OnFormDataUpdateBefore(ref Framework.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfIngredientClassification) as IIngredientClassification;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                    // LoadToFormBeforeUpdate returning false stops the update with the document's
                    // ErrorDescription.
                    if ((tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs three steps, each in its own try, so a failure in one does not skip the others: add
        /// the Load user data source, reload the stored document into the stored form, and set Load
        /// to 1.
        /// </summary>
        [Log]
        [LogResult]
        public override void OnFormDataUpdateAfter(ref Framework.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a one-character short-number source named Load, and any exception here
                    // is swallowed so the reload still runs.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception e)
                { }
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    // The unfreeze is repeated in the catch so an exception from LoadToForm still
                    // leaves the form unfrozen.
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                try
                {
                    // Sets Load to 1 after the reload, and any failure of the lookup or assignment
                    // is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception e)
                { }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads a document from the current form and asks CanDelete. A false result or an
        /// exception shows a delete error and clears the bubble event, and the form is unfrozen in
        /// finally.
        /// </summary>
        [Log]
        [LogResult]
        public override void OnFormDataDeleteBefore(ref Framework.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfIngredientClassification) as IIngredientClassification;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    if (udo.CanDelete() == false)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Refreshes the form right after a record loads by reading a document from it and loading
        /// it back. Errors are shown and registered, but the bubble event is not touched.
        /// </summary>
        [Log]
        [LogResult]
        public override void OnFormDataLoadAfter(ref Framework.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfIngredientClassification) as IIngredientClassification;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // Sets OK mode unless the form is in view mode, so a read-only form keeps its
                    // mode while the others show the loaded record as unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Accepts only events whose FormTypeEx equals DORBEFEN_IgdClass, the same id as in the
        /// EnableEvent attribute, and returns false for any other form type.
        /// </summary>
        [Log]
        [LogResult]
        public override bool HandleEvent(ref Framework.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
            }
            catch (Exception e)
            {
                throw;
            }
        }

    }
}
