/*
 * Handles SAP Business One form-data events for the DORBEFEN_IgdMasterData form. Each add, update,
 * delete and load builds a PFIMD document through UdoFactoryClass and fills it from the form. The
 * before-add, before-update and before-delete handlers run the document's checks. When a check
 * fails or throws, they show the error on the status bar and cancel the event with
 * SetBubbleEvent(false). An update spans two calls: the before handler stores the form and
 * document in tempForm and tempUdo and leaves the form frozen, and the after handler reuses both,
 * writes back to the form and unfreezes it. A "Load" user data source is set to 0 before a load
 * and to 4 after an update.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    /// <summary>
    /// This form type string matches the one HandleEvent compares against, so the two need to
    /// change together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IgdMasterData")]
    [LogMethodExecution.Log]
    internal class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        
        public IngredientMasterDataDataEventHandler()
        { }

        /// <summary>
        /// Copies the form values into a new document, then calls LoadToFormBeforeAdd. A false
        /// result cancels the add and shows the document's ErrorDescription. The finally block
        /// unfreezes the form on every path, including after a cancel.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var ingredientMasterData =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFIMD) as IIngredientMasterData;
                (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                if (!(ingredientMasterData as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ingredientMasterData.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                this.SetBubbleEvent(false);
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
        /// There is no finally block here. On success the form stays frozen and the document stays
        /// in tempUdo, so OnFormDataUpdateAfter can write it back and unfreeze the form. Only the
        /// failure paths unfreeze here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm is assigned before Freeze so the catch block below can unfreeze the
                // same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFIMD) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }

            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                this.SetBubbleEvent(false);
                tempForm.Freeze(false);

            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore for this same
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when the form has no "Load" user data source. The catch then adds it
                // as a short number of length 5 and sets the value.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Releases the freeze taken in OnFormDataUpdateBefore.
                tempForm.Freeze(false);
            }
            catch (System.Exception exc)
            {
                // Unfreezes before reporting, so the form is not left frozen when LoadToForm
                // throws.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// Whether a delete goes ahead depends on CanDelete, called on a document filled from the
        /// form. A false result or an exception cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var ingredientMasterData =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFIMD) as
                        IIngredientMasterData;
                (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                if (!ingredientMasterData.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                        ingredientMasterData.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Fills a document from the freshly loaded form and writes it back with LoadToForm. It
        /// then switches the form to OK mode, unless the form is in view mode, which is kept as it
        /// is.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var ingredientMasterData =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFIMD) as
                        IIngredientMasterData;
                (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                (ingredientMasterData as UIUDOBean).LoadToForm(form);
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception exc)
            {
                // Load errors are only reported; unlike the before handlers, this method does not
                // cancel the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when FormTypeEx is exactly this form type; any other form type
            // gives false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The base handling runs first, then "Load" is reset to 0. If Item throws, the catch
            // creates the user data source and sets the value.
            base.OnFormDataLoadBefore(ref businessObjectInfo);
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
    }
}
