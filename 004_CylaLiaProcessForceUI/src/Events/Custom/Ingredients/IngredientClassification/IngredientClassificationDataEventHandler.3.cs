/*
 * Handles SAP Business One data events for the DORBEFEN_IgdClass form. Before an add, update or
 * delete, it builds a new ingredient classification document from the form and runs that
 * document's check. It cancels the action with a status-bar error when the check fails or throws.
 * Update is split across two calls that share the tempForm and tempUdo fields: the before handler
 * fills them, and the after handler writes the held document back onto the form, so the before
 * handler must run first. After a load, the document is read from the form, written back, and the
 * form mode is reset.
 */
#region Imports

using System;

using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using CylaLia.Core.Connection;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        #region Constructors

        public IngredientClassificationDataEventHandler()
        {
        }

        #endregion Constructors

        #region AddData

        /// <summary>
        /// Builds a document from the current form's values and lets LoadToFormBeforeAdd validate
        /// it; a false result or any exception shows the add error and sets bubbling to false so
        /// the add does not go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form redrawing while the document reads and writes it; the
                // finally block unfreezes it on every path, including exceptions.
                form.Freeze(true);

                // A new document object is made on each call from an empty key, so nothing is
                // carried over from earlier events.
                IIngredientClassification ingredientClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdClass) as IIngredientClassification;
                (ingredientClassification as UIUDOBean).LoadFromForm(form);

                if (!(ingredientClassification as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage(CylaLia.Core.ResourceLoader.Instance.GetString("DORBEFEN_ProcessForceForm_AddError"), ingredientClassification.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Exceptions are both shown to the user and registered with ExceptionHandler, then
                // treated like a failed check.
                StatusBarTools.DisplayErrorMessage(CylaLia.Core.ResourceLoader.Instance.GetString("DORBEFEN_ProcessForceForm_AddError"), e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        #endregion AddData

        #region UpdateData

        /// <summary>
        /// Unlike add, the form is looked up by FormUID and the document is kept in the tempForm
        /// and tempUdo fields, because OnFormDataUpdateAfter writes the same document back after
        /// the save. The form is not frozen here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdClass) as IIngredientClassification;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                // document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage(CylaLia.Core.ResourceLoader.Instance.GetString("DORBEFEN_ProcessForceForm_UpdateError"), tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage(CylaLia.Core.ResourceLoader.Instance.GetString("DORBEFEN_ProcessForceForm_UpdateError"), e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Relies on tempForm and tempUdo having been set by OnFormDataUpdateBefore for the same
        /// update; errors here are reported but nothing is cancelled, as the save has already
        /// happened.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Workaround: SAP changes items values to default after save
                try
                {
                    // An error here is ignored, since the Load source may already exist on the
                    // form from an earlier update.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);

                    // The form is unfrozen on both the success and the error path, because this
                    // block has no finally.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(CylaLia.Core.ResourceLoader.Instance.GetString("DORBEFEN_ProcessForceForm_UpdateError"), ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // Load is set to 1 only after the document has been written back; any failure
                    // is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch { }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage(CylaLia.Core.ResourceLoader.Instance.GetString("DORBEFEN_ProcessForceForm_UpdateError"), e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        #endregion UpdateData

        #region DeleteData

        /// <summary>
        /// Checks CanDelete on a document built from the form and cancels the delete with its
        /// ErrorDescription when it returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientClassification ingredientClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdClass) as IIngredientClassification;
                (ingredientClassification as UIUDOBean).LoadFromForm(form);

                if (!ingredientClassification.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage(CylaLia.Core.ResourceLoader.Instance.GetString("DORBEFEN_ProcessForceForm_DeleteError"), ingredientClassification.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage(CylaLia.Core.ResourceLoader.Instance.GetString("DORBEFEN_ProcessForceForm_DeleteError"), e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion DeleteData

        #region LoadData

        /// <summary>
        /// Reads the loaded record into a document and writes it straight back, so the document's
        /// own form handling runs on every load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IIngredientClassification ingredientClassification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdClass) as IIngredientClassification;
                (ingredientClassification as UIUDOBean).LoadFromForm(form);

                (ingredientClassification as UIUDOBean).LoadToForm(form);

                // Writing values back may change the mode, so it is reset to OK unless the form is
                // in view mode, which is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage(CylaLia.Core.ResourceLoader.Instance.GetString("DORBEFEN_ProcessForceForm_LoadError"), e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion LoadData

        #region HandleEvent

        /// <summary>
        /// Only events whose FormTypeEx exactly equals DORBEFEN_IgdClass go to this handler; the
        /// string comparison is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }

        #endregion HandleEvent
    }
}
