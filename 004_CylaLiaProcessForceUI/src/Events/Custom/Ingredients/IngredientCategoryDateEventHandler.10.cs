/*
 * Handles SAP Business One form data events for ingredient category forms. It checks the record
 * before add, update and delete, and redraws the form after load and update. Each handler builds a
 * new ingredient category object through the factory and fills it from the form. If a check fails
 * or an exception is thrown, the handler shows a status bar message and clears the bubble flag.
 * Update is split across two calls: the before handler stores the form and object in the fields
 * tempForm and tempUdo, and the after handler reads them. The after handler therefore depends on
 * the before handler having run first for the same form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.UIHelpers;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

using CylaLia.Core.UI.WinForms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Messaging;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
            : base()
        {

        }

        /// <summary>
        /// Runs before SAP adds the record. If LoadToFormBeforeAdd returns false, the add is
        /// blocked and the object's ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This local tempUdo hides the field of the same name, so the update handlers
                // never see this object.
                IIngredientCategory tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Clearing the bubble flag stops SAP from going on with the add.
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                // An exception also blocks the add, and it is logged as well as shown. The finally
                // block still unfreezes the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, exception: exception);
                base.SetBubbleEvent(false);
                return;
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
        /// Unlike the other before handlers, this one does not freeze the form. It keeps the form
        /// and object in fields for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // If LoadToFormBeforeUpdate returns false, the update is blocked with the object's
                // error text.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, exception: exception);
                base.SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Redraws the form from the object stored by OnFormDataUpdateBefore after SAP saves the
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch lets a later update pass when the "Load" user data source
                // already exists on this form.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreeze is called on both the success path and the error path.
                tempForm.Freeze(false);
            }
            catch (Exception exx)
            {
                tempForm.Freeze(false);
                // The update has already been saved at this point, so a failure is only reported
                // and logged, not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exx.Message);
                ExceptionHandler.RegisterError(exx.Message, exception: exx);
            }
            try
            {
                // "Load" is set to "1" only after the redraw attempt, and any failure here is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs before a delete. The record is read from the form and must pass CanDelete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientCategory tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    // When CanDelete is false, the delete is cancelled with the object's error
                    // text.
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, exception: exception);
                base.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the object reads the form and writes its values back to it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientCategory tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);
                // A form in view mode stays in view mode. Any other mode is reset to OK.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exception)
            {
                // This is an after event, so errors are only shown and logged, and the bubble flag
                // is left alone.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, exception: exception);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_IdgCategory" are passed to these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is an exact, case-sensitive string comparison on FormTypeEx.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }


    }
}
