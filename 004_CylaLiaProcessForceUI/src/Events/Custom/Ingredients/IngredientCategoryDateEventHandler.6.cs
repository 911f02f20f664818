/*
 * Validates and refreshes ingredient-category forms around SAP Business One data events. Before an
 * add, update or delete, it builds a category object from the form's current values and cancels
 * the action when that object rejects it. After a load or update, it writes the object's values
 * back onto the form. Each handler creates its object through UdoFactoryClass and moves data with
 * LoadFromForm and LoadToForm. Only the update pair shares state: OnFormDataUpdateBefore keeps the
 * form and object in tempForm and tempUdo, which OnFormDataUpdateAfter reuses, so the before event
 * must run first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.Core.Setup.Forms;
using CylaLia.ProcessForce.Core.Setup.Forms.XMLAccess;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.Ingredients;
using SAPbouiCOM;
using System;
using CoreException = CylaLia.Core.Exceptions;
using CoreTools = CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    internal partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
        {
        }

        /// <summary>
        /// Runs before the record is added. A failed check or a thrown exception shows a status-bar
        /// error and cancels the add through SetBubbleEvent(false).
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while values are read and written. The finally
                // block unfreezes it on every path, including exceptions.
                tempForm.Freeze(true);
              
                IIngredientCategory tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.enCategoty) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // LoadFromForm fills the object first, so LoadToFormBeforeAdd checks the values
                // the user entered. A false result is reported using the object's
                // ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    CoreTools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Exceptions are shown to the user, registered, and also block the add, so a
                // record whose check did not finish is not saved.
                CoreTools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CoreException.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are assigned to shared members rather than locals so the after-update
                // handler can write this same object back to the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.enCategoty) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CoreTools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                CoreTools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CoreException.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates a short-number user data source named Load. Whatever Add throws is
                // ignored, so a failure here does not stop the write-back below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen both here and in the catch, because this block has no
                // finally.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                CoreTools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CoreException.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Sets Load to 1 once the write-back has been attempted. As with the Add above,
                // errors are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IIngredientCategory tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.enCategoty) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // CanDelete on the object loaded from the form decides the delete. When it returns
                // false, its ErrorDescription is shown and the delete is cancelled.
                if (!(tempUdo.CanDelete()))
                {
                    CoreTools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                CoreTools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CoreException.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.enCategoty) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // After LoadToForm writes values, the form is put into OK mode. Read-only view
                // mode is left unchanged.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // Load errors are reported and registered, but unlike the before-handlers there is
                // no SetBubbleEvent call.
                CoreTools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CoreException.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly DORBEFEN_IdgCategory are handled, the same
            // string as the EnableEvent attribute on the class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";

        }
    }
}
