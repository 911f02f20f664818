/*
 * Checks ingredient template forms against an ingredient template document before they are added,
 * updated or deleted, and refills the form after an update or a load. Each handler builds a fresh
 * document from the factory, copies the form's data into it with LoadFromForm, then asks it to
 * validate or write back to the form. When validation fails or an exception occurs, the error goes
 * to the status bar and the event is cancelled through SetBubbleEvent(false). The update handlers
 * share tempForm and tempUdo, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. The
 * add handlers likewise share a form freeze that spans both calls.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form and keeps it frozen when validation succeeds, because
        /// OnFormDataAddAfter is where the freeze is released on a successful add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The outer catch only rethrows; errors from the work itself are handled by the inner
            // catch, which reports them, logs them and cancels the add.
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);

                    var docTmpl = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate);

                    (docTmpl as API.Core.UIUDOBean).LoadFromForm(tempForm);
                    // When LoadToFormBeforeAdd rejects the data, the document's ErrorDescription
                    // is shown and the add is cancelled. The form is unfrozen here because
                    // otherwise only OnFormDataAddAfter releases the freeze.
                    if (!(docTmpl as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", docTmpl.ErrorDescription);
                        SetBubbleEvent(false);
                        tempForm.Freeze(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Releases the freeze set in OnFormDataAddBefore, then redraws the form so changes made
        /// while it was frozen appear.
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
                throw;
            }
        }

        /// <summary>
        /// Keeps the form and the document in tempForm and tempUdo so OnFormDataUpdateAfter can
        /// write the same document back. Unlike the add path, the form is not frozen here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;

                    tempUdo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate);

                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                    // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                    // document's ErrorDescription.
                    if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses tempForm and tempUdo exactly as OnFormDataUpdateBefore left them, so it relies on
        /// that handler having run for the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Creates a "Load" user data source on the form. If the source already exists
                    // from an earlier update, the exception is swallowed, so repeated updates do
                    // not fail here.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (Exception)
                {
                }

                try
                {
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen in both the success branch and the catch branch, so a
                    // failed LoadToForm still leaves the form usable.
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
                    // Sets "Load" to "2" once the document has been written back to the form; a
                    // failure here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete when the document built from the form reports CanDelete as false. The
        /// finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var tempDocument = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate);

                    (tempDocument as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!tempDocument.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempDocument.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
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

        /// <summary>
        /// Rebuilds the document from the loaded form and writes it straight back. This lets the
        /// document fill in anything it derives from the stored data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var IGTemplate = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate);
                    (IGTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (IGTemplate as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // Writing the values back can change the form's mode, so any mode other than
                    // view is reset to OK, which shows a freshly loaded record as unchanged.
                    if(form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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

        /// <summary>
        /// Claims an event only when the form type is "DORBEFEN_IgdTmpl", the same id given in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
