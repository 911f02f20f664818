/*
 * Validates and refreshes ingredient template forms around their add, update, delete and load data
 * events. Each handler builds an ingredient template document from the form's contents and asks it
 * to validate or fill the form. A failed check shows a status bar error and sets the bubble event
 * to false to stop the operation. The update pair shares state: OnFormDataUpdateBefore stores the
 * form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reads them, so the before
 * event must run first. The add pair splits freezing in the same way: a successful add check
 * leaves the form frozen until OnFormDataAddAfter unfreezes it.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form and fills a new document from it. When LoadToFormBeforeAdd returns
        /// false, the add is cancelled and the form is unfrozen here. On success the freeze stays
        /// in place for OnFormDataAddAfter to lift.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientTemplate) as IIngredientTemplate;
                (udo as UIUDOBean).LoadFromForm(tempForm);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception from building or checking the document is logged through
                // ExceptionHandler as well as shown, and it also cancels the add.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
                return;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Lifts the freeze left by a successful OnFormDataAddBefore and redraws the form.
                businessObjectInfo.CurrentForm.Freeze(false);
                businessObjectInfo.CurrentForm.Update();
            }
            catch (Exception)
            {
                throw;
            }
            return;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                // Kept in tempUdo so that OnFormDataUpdateAfter can write this same document back
                // to the form after the update. Each update replaces the document from the
                // previous one.
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientTemplate) as IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // Unlike the add path, the form is not frozen here, and a failed check only
                // cancels the update; the method still runs to its end.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            return;
        }

        /// <summary>
        /// Depends on tempForm and tempUdo set by OnFormDataUpdateBefore. Each of its three steps
        /// has its own try, so a failure in one does not skip the others.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The empty catch lets this line run on every update. Any failure of Add, such
                    // as the user data source named Load already existing from an earlier update,
                    // is ignored.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (Exception) { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen in both branches, so an error while writing the
                    // document back does not leave it frozen.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Runs after the document has been written back to the form, and any failure
                    // is ignored, as with the Add above.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (Exception) { }
            }

            catch (Exception)
            {
                throw;
            }
            return;
        }

        /// <summary>
        /// Uses CanDelete to check whether the template on the form may be deleted, and cancels the
        /// delete if it may not. The finally block unfreezes the form on every return, including
        /// the early ones.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientTemplate) as IIngredientTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    return;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;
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
        /// After a record loads, reads the form into a new document and writes that document back
        /// to the form. It then switches any mode other than view mode to OK mode; view mode is
        /// left unchanged.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientTemplate) as IIngredientTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Limits this handler to forms whose FormTypeEx equals the id named in the
                // EnableEvent attribute. Any other form gets false.
                bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
