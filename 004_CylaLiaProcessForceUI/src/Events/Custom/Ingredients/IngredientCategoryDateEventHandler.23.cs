/*
 * Handles data events for forms of type DORBEFEN_IdgCategory by getting an ingredient-category
 * document object from the factory, filling it from the form, and letting it validate or rewrite
 * the form. Before add, update and delete, a failed check or any exception shows a status bar
 * message and sets the bubble flag to false to cancel the action. Update spans two calls:
 * OnFormDataUpdateBefore stores the form and object in the shared fields tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so it relies on the before-event of the same update having
 * run first.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Authorization;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Produce;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The form type in this attribute is the same string HandleEvent compares against, so the two
    /// must change together.
    /// </summary>
    [EnableEvent ("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler (){}

        /// <summary>
        /// Checks a new record before it is added: the object is loaded from the form, and if
        /// LoadToFormBeforeAdd returns false, the object's ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore (ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops redraws while the object reads and writes the form; the
                    // finally block unfreezes it on every path, including the early return.
                    form.Freeze(true);
                    API.Documents.Ingredients.IIngredientCategory udo =
                        UdoFactoryClass.CreateDocument (string.Empty , ObjectTypes.PFE_IngredientCategory) as
                            API.Documents.Ingredients.IIngredientCategory;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError" , udo.ErrorDescription);
                        // A false bubble flag cancels the add; the return still passes through
                        // finally.
                        SetBubbleEvent (false);
                        return;
                    }
                }
                catch (Exception e)
                {
                    // Any exception is shown, registered and also cancels the add, so a record is
                    // never added after a failed check.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError" , e.Message);
                    ExceptionHandler.RegisterError (e.Message, true , e);
                    SetBubbleEvent (false);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception)
            {
                // Exceptions outside the inner block, such as from reading CurrentForm or from
                // unfreezing, are passed on unchanged.
                throw;
            }

        }

        /// <summary>
        /// Nothing is done after an add, so this override has no effect.
        /// </summary>
        public override void OnFormDataAddAfter (ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore (ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields because OnFormDataUpdateAfter reloads this same form from this
                // object once the update has gone through.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument (string.Empty , ObjectTypes.PFE_IngredientCategory) as API.Documents.Ingredients.IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // Unlike add and delete, there is no early return, since nothing follows the
                // check.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError" , tempUdo.ErrorDescription);
                    SetBubbleEvent (false);
                }   
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError" , e.Message);
                ExceptionHandler.RegisterError (e.Message, true , e);
                SetBubbleEvent (false);
            }
        }

        /// <summary>
        /// Reloads the form from the object stored by OnFormDataUpdateBefore, using the Load user
        /// data source around the reload.
        /// </summary>
        public override void OnFormDataUpdateAfter (ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a one-digit short-number user data source named Load; any exception
                    // from the add is ignored, so a failed add does not stop the reload.
                    tempForm.DataSources.UserDataSources.Add("Load",
                        BoDataType.dt_SHORT_NUMBER,1);
                }
                catch (Exception)
                {
                }



                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen both here and in the catch, covering both outcomes of
                    // the reload.
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError" , e.Message);
                    ExceptionHandler.RegisterError (e.Message, true , e);
                }

                try
                {
                    // Load is set to "1" after the reload attempt, whether or not it succeeded; a
                    // failure here is also ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore (ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    API.Documents.Ingredients.IIngredientCategory udo =
                        UdoFactoryClass.CreateDocument (string.Empty , ObjectTypes.PFE_IngredientCategory) as
                            API.Documents.Ingredients.IIngredientCategory;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // Delete goes ahead only when CanDelete on the IUDOBean view of the object
                    // returns true; otherwise its ErrorDescription is shown and the delete is
                    // cancelled.
                    if (!(udo as IUDOBean).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError" , udo.ErrorDescription);
                        SetBubbleEvent (false);
                        return;
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError" , e.Message);
                    ExceptionHandler.RegisterError (e.Message, true , e);
                    SetBubbleEvent (false);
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

        public override void OnFormDataLoadAfter (ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // After a record is loaded, the object reads the form and writes its values
                    // back.
                    form.Freeze(true);
                    API.Documents.Ingredients.IIngredientCategory udo =
                        UdoFactoryClass.CreateDocument (string.Empty , ObjectTypes.PFE_IngredientCategory) as
                            API.Documents.Ingredients.IIngredientCategory;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Forms opened in view mode stay read-only; any other mode is set to OK.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // Load errors are shown and registered, but the load is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError" , e.Message);
                    ExceptionHandler.RegisterError (e.Message, true , e);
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

        public override bool HandleEvent (ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only for this exact form type, compared case-sensitively.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
