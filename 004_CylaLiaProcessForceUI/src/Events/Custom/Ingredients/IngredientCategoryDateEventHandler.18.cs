/*
 * Runs business checks for the ingredient-category form at each data event (add, update, delete,
 * load), each time building a fresh ingredient-category object from the factory and filling it
 * from the form. A failed check or any exception shows a status-bar error, logs it through
 * ExceptionHandler and, in the before events, calls SetBubbleEvent(false) to stop the operation.
 * Update is split across two events: the before handler stores the form and object in the tempForm
 * and tempUdo fields, and the after handler reads them back. So the update-after step depends on
 * the update-before step having run on the same form first.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        #region Constructors
        public IngredientCategoryDateEventHandler()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Before an add, the form's values go into a new object, and LoadToFormBeforeAdd decides
        /// whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freeze suspends redrawing while the object reads and writes many form items; the
                // finally block releases it on every path, including cancel and exception.
                form.Freeze(true);
                
                API.Documents.Ingredients.IIngredientCategory IdgCategory = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IdgCategory) as API.Documents.Ingredients.IIngredientCategory;                
                (IdgCategory as API.Core.UIUDOBean).LoadFromForm(form);

                // A false result means the object rejected the data, and its ErrorDescription
                // gives the reason shown to the user.
                if (!(IdgCategory as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", IdgCategory.ErrorDescription);
                    // Setting the bubble flag to false cancels the add, so nothing is saved.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
          
        }
        /// <summary>
        /// The form and object are kept in fields rather than locals because OnFormDataUpdateAfter
        /// must write the same object back to the same form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IdgCategory) as API.Documents.Ingredients.IIngredientCategory;                
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                // LoadToFormBeforeUpdate plays the same gatekeeping role as its add counterpart,
                // and a false result cancels the update.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as API.Core.IUDOBean).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// After a successful update, the object stored by OnFormDataUpdateBefore is written back
        /// into the form, and the Load user data source is then set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Each update on the same form reaches this add again, so any exception here is
                // ignored and never blocks the reload below.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            { }
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called on both the success and the error path, so the form is
                // released even if LoadToForm throws.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                
                // The value is set only after LoadToForm has run, and any failure is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                
            }
            catch (Exception) { }
        }
        /// <summary>
        /// A delete goes ahead only if CanDelete on the object built from the form returns true.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.Ingredients.IIngredientCategory IdgCategory = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IdgCategory) as API.Documents.Ingredients.IIngredientCategory;               
                (IdgCategory as API.Core.UIUDOBean).LoadFromForm(form);
                
                if (!IdgCategory.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", IdgCategory.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// After a record loads, its data goes through the object and back into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.Ingredients.IIngredientCategory IdgCategory = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IdgCategory) as API.Documents.Ingredients.IIngredientCategory;                
                (IdgCategory as API.Core.UIUDOBean).LoadFromForm(form);
                (IdgCategory as API.Core.UIUDOBean).LoadToForm(form);
                // After writing back to the form, the mode is reset to OK so the form is not
                // treated as changed; view mode is left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                } 
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx matches the type named in the EnableEvent
            // attribute reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }
        #endregion
    }
}
