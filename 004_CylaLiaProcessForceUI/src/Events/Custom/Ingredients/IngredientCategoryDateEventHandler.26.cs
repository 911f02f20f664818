/*
 * Checks and refreshes the ingredient category form around its data events. Before an add, update
 * or delete, it builds an ingredient category object from the form, runs that object's check and
 * cancels the action with a status-bar error if the check fails. After a load or update, it writes
 * the object's data back to the form. Each handler gets a new object from UdoFactoryClass and
 * fills it with LoadFromForm before doing anything else. The update pair works differently: the
 * before handler keeps the form and object in tempForm and tempUdo, and the after handler reuses
 * them, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
using System;
using CylaLia.Core.BaseLayer;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Factories;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Shows the object's ErrorDescription and calls SetBubbleEvent(false) when the pre-add
        /// check fails. The form is frozen during the check and unfrozen in finally whatever the
        /// outcome.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo =
                        UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oIngredientCategory) as IIngredientCategory;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd returning false and an exception thrown from this block
                    // both end the same way: an error message and SetBubbleEvent(false). The
                    // exception path also registers the error with ExceptionHandler.
                    if ((udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form) == false)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Only failures outside the inner block, such as reading CurrentForm, reach here,
                // and they propagate unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form. It stores the
        /// form and object in the shared fields so OnFormDataUpdateAfter can write that same object
        /// back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo =
                        UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oIngredientCategory) as IIngredientCategory;
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                    if ((tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the object kept by OnFormDataUpdateBefore back to the stored form. It then sets a
        /// user data source named "Load" to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The first update of a form creates the "Load" source. On later updates the
                    // add fails because the source already exists, and the empty catch lets the
                    // handler continue.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                try
                {
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen both after a successful reload and in the catch path.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);

                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                
                try
                {
                    // Runs after the reload attempt whether it succeeded or not. Any failure
                    // setting the value is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }catch(Exception)
                {
                }
                
            }
            catch (Exception)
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
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oIngredientCategory) as IIngredientCategory;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    // Whether the delete proceeds depends only on CanDelete, and nothing is
                    // written back to the form.
                    if (udo.CanDelete() == false)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo =
                        UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oIngredientCategory) as IIngredientCategory;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
                    // View mode is left as it is, and any other mode becomes OK mode after the
                    // object's data is written to the form.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are shown and logged, but SetBubbleEvent is not called here.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
            // Uses the same form type string as the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
