/*
 * Checks and refreshes ingredient master data on forms of type "DORBEFEN_IgdMasterData" as they
 * are added, updated, deleted and loaded. Before add, update and delete, each handler builds an
 * ingredient master data document from the form's current values and asks it whether to go on; a
 * refusal or an exception shows a status bar error and cancels the operation with
 * SetBubbleEvent(false). Update is split across two events that share the fields tempForm and
 * tempUdo, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run for the same form.
 * The "Load" user data source is set to "0" before a load and to "4" after an update.
 */
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using CylaLia.ProcessForce.UI.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data

{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        #region Constructors

        public IngredientMasterDataDataEventHandler()
        {
        }

        #endregion Constructors

        #region Methods Override

        /// <summary>
        /// A false result from LoadToFormBeforeAdd or any exception cancels the add and shows
        /// either the document's ErrorDescription or the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze is always released in the finally block, whether the check passes,
                // fails or throws.
                currentForm.Freeze(true);
                IIngredientMasterData documentIngredientMasterData = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oIngredientMasterData) as IIngredientMasterData;

                (documentIngredientMasterData as UIUDOBean).LoadFromForm(currentForm);

                if (!(documentIngredientMasterData as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", documentIngredientMasterData.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }


        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
    
        /// <summary>
        /// The form and document are kept in fields rather than locals so OnFormDataUpdateAfter can
        /// write this same document back. On success the form stays frozen here and
        /// OnFormDataUpdateAfter unfreezes it; only the failure paths release the freeze in this
        /// method.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oIngredientMasterData) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo.ErrorDescription));
                    SetBubbleEvent(false);
                    // The update is cancelled, so no after-update event will unfreeze the form; it
                    // has to be released here.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try

            {
                // Item throws when "Load" does not exist yet. The catch then creates it as a short
                // number of size 5 and sets the value again, so the source ends up as "4" either
                // way.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }

            // tempUdo is the document that OnFormDataUpdateBefore filled. Writing it back to the
            // form ends the freeze that the before-update step started.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
              }
            catch (Exception e)
            {
                // Unfreezing comes first so the form is not left frozen after an error. The
                // exception is logged but the update is not cancelled.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);

            }
        }


        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IIngredientMasterData documentIngredientMasterData = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oIngredientMasterData) as IIngredientMasterData;
                (documentIngredientMasterData as UIUDOBean).LoadFromForm(currentForm);

                // Deletion goes on only if CanDelete returns true; otherwise the document's
                // ErrorDescription is shown and the delete is cancelled.
                if (!documentIngredientMasterData.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", documentIngredientMasterData.ErrorDescription);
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
                currentForm.Freeze(false);
            }
        }


        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // The document is read from the freshly loaded form and then written back to it.
                currentForm.Freeze(true);
                IIngredientMasterData documentIngredientMasterData = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oIngredientMasterData) as IIngredientMasterData;
                (documentIngredientMasterData as UIUDOBean).LoadFromForm(currentForm);
                (documentIngredientMasterData as UIUDOBean).LoadToForm(currentForm);

                // The form is put into OK mode unless it is in view mode, which is left as it is.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }


        /// <summary>
        /// Only forms whose FormTypeEx equals the same string as the EnableEvent attribute are
        /// handled by these overrides.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }


        /// <summary>
        /// The base handler runs first. "Load" is then reset to "0" with the same create-if-missing
        /// pattern used after an update.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadBefore(ref businessObjectInfo);

            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        #endregion Methods Override
    }
}
