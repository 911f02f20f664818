/*
 * Validates and refreshes the ingredient master data form around SAP Business One data events.
 * Before add, update or delete, each handler builds a fresh ingredient document from the factory
 * and fills it from the form. The document then checks the form data, and on failure the handler
 * shows a status bar message and cancels the event with SetBubbleEvent(false). An update spans two
 * calls that share the tempForm and tempUdo fields. The before handler stores the form and
 * document and leaves the form frozen, and the after handler writes that same document back and
 * unfreezes the form. A "Load" user data source is set to "0" before a load and to "4" after an
 * update.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    using System;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Ingredients;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_IgdMasterData")]
    internal partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public IngredientMasterDataDataEventHandler()
        {
        }

        /// <summary>
        /// The document's LoadToFormBeforeAdd result decides the add: false shows the document's
        /// ErrorDescription and cancels the add, and an exception is reported the same way and also
        /// registered.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = businessObjectInfo.CurrentForm;
            {
                try
                {
                    // Freezing suspends redrawing while the document reads the form; the finally
                    // block unfreezes the form on success, failure and exception alike.
                    sapForm.Freeze(true);
                    IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                    (ingredientMasterData as UIUDOBean).LoadFromForm(sapForm);
                    if (!(ingredientMasterData as UIUDOBean).LoadToFormBeforeAdd(sapForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ingredientMasterData.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike the add handler, there is no finally here: on success the form stays frozen and
        /// the document is kept for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields rather than locals so that the after handler can
                // reuse the same form and document instance.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // Only the failure paths unfreeze here, because on success the after handler
                    // does it.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when no "Load" source exists yet, so the catch creates it as a short
                // number of size 5 and then sets it. Either way the value ends up as "4".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";

            }

            // Writes back the document loaded in OnFormDataUpdateBefore, so that call must have
            // run first. Both branches unfreeze the form.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);

                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Permission to delete comes from the document's CanDelete after it has read the form.
        /// False shows the error and cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = businessObjectInfo.CurrentForm;
            {
                try
                {
                    sapForm.Freeze(true);
                    IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                    (ingredientMasterData as UIUDOBean).LoadFromForm(sapForm);
                    if (!ingredientMasterData.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ingredientMasterData.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Passes the freshly loaded form data through the document (LoadFromForm, then LoadToForm)
        /// so that the document can write its values back onto the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = businessObjectInfo.CurrentForm;
            {
                try
                {
                    sapForm.Freeze(true);
                    IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                    (ingredientMasterData as UIUDOBean).LoadFromForm(sapForm);
                    (ingredientMasterData as UIUDOBean).LoadToForm(sapForm);
                    // A form in view mode is left as it is. Any other mode is set to OK mode after
                    // the document has written its values.
                    if (sapForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        sapForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx equals the same string given in the
        /// EnableEvent attribute. All other forms return false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The base handler runs first. "Load" is then reset to "0", and the same catch pattern
            // creates the source the first time it is missing.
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
