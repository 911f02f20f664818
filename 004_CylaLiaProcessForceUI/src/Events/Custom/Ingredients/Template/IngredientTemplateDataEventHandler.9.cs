/*
 * Validates and refreshes ingredient template records on forms of type "DORBEFEN_IgdTmpl", one
 * handler per add, update, delete and load event. Each handler builds an ingredient template
 * document from the factory and fills it from the form with LoadFromForm; the document then either
 * vetoes the operation or is written back to the form. Add and update run as before/after pairs
 * that share the tempForm field, and update also shares tempUdo. The After handler therefore
 * relies on its Before handler having run for the same form. Freezing stops the form redrawing
 * while it changes, and it is lifted on the error paths and in the After handlers.
 */
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    [Log]
    partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        public IngredientTemplateDataEventHandler() : base()
        { }

        /// <summary>
        /// Runs before a new record is saved and cancels the save when the document built from the
        /// form rejects it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is frozen here and unfrozen when the add is cancelled here, or later in
            // OnFormDataAddAfter.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                // A new document filled with the form's current values is what LoadToFormBeforeAdd
                // checks; its false result carries the reason in ErrorDescription.
                var udo =
                  API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as
                  API.Documents.Ingredients.IIngredientTemplate;

                (udo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }

            }
            catch (System.Exception ex)
            {
                // Any exception, including one from Freeze or the factory, also cancels the add so
                // a half-checked record is not saved.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Lifts the freeze set in OnFormDataAddBefore and redraws the form now that the add has
        /// completed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(false);
                businessObjectInfo.CurrentForm.Update();

            }
            catch (Exception ex)
            {
                // A bare throw passes the exception to the caller with its stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// Unlike the add path, this does not freeze the form. The document is kept in tempUdo so
        /// OnFormDataUpdateAfter can write it back once the update is saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo =
                API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as
                API.Documents.Ingredients.IIngredientTemplate;

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    // Cancelling leaves tempUdo holding the rejected document; the update is
                    // cancelled, so OnFormDataUpdateAfter uses nothing from it.
                    this.SetBubbleEvent(false);
                }

            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Works on tempForm and tempUdo stored by OnFormDataUpdateBefore rather than on
        /// businessObjectInfo, so it depends on that call having run first.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {
                    // Errors here are ignored, so the Add call, for instance when the "Load"
                    // source already exists on this form, never stops the reload below.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (Exception ex)
                {
                }

                try
                {
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen in both this branch and the catch, so it is not left
                    // frozen whether or not LoadToForm throws.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // Sets "Load" to "2" once the document has been written back; failures are
                    // ignored like those of the Add above.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (Exception ex)
                {
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Asks the document built from the form whether the record may be deleted, and cancels the
        /// delete when CanDelete returns false or anything throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);

                    var t =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as
                    API.Documents.Ingredients.IIngredientTemplate;

                    (t as API.Core.UIUDOBean).LoadFromForm(oForm);

                    if (!t.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", t.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }

                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    // The finally block unfreezes the form on allowed, refused and failed deletes
                    // alike.
                    oForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, copies the form into a document and straight back, so the form
        /// shows what the document's LoadToForm writes.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;

                try
                {
                    oForm.Freeze(true);

                    var t =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as
                    API.Documents.Ingredients.IIngredientTemplate;

                    (t as API.Core.UIUDOBean).LoadFromForm(oForm);

                    (t as API.Core.UIUDOBean).LoadToForm(oForm);
                    // OK mode marks the freshly loaded record as unchanged after LoadToForm has
                    // written to the form; view mode is kept so a read-only form stays read-only.
                    if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        oForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    // The load has already happened, so errors are only reported and logged; no
                    // bubble event is cancelled.
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    oForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for forms whose FormTypeEx equals the id given in the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == @"DORBEFEN_IgdTmpl";

            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
