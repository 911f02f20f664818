/*
 * Handles data events of the DORBEFEN_IdgCategory form, running an ingredient-category document
 * alongside adds, updates, deletes and loads. For each event a new document is created through
 * UdoFactoryClass and filled from the form with LoadFromForm. Before-events then ask it to
 * validate (LoadToFormBeforeAdd, LoadToFormBeforeUpdate or CanDelete) and cancel the operation
 * with SetBubbleEvent(false) and a status-bar message when it refuses or throws. Updates span two
 * calls: OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them to write the document back, so the before-event must run
 * first.
 */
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
using IUserDataSources = SAPbouiCOM.IUserDataSources;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                // A new document is built on every add and filled from the form's current values.
                // If the factory returns something that is not a UIUDOBean, the cast throws and
                // the catch below cancels the add.
                IIngredientCategory tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;

                ((UIUDOBean) tempUdo).LoadFromForm(tempForm);

                // A false result cancels the add and shows the document's own ErrorDescription as
                // the message argument.
                if (!((UIUDOBean) tempUdo).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                        new object[] {tempUdo.ErrorDescription});
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown, registered with ExceptionHandler and cancels the add, so
                // a failed check never lets the record through.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] {ex.Message});
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs on every path, undoing the Freeze(true) above even when validation throws.
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike add and delete, this assigns the shared tempForm and tempUdo rather than locals,
        /// because OnFormDataUpdateAfter reads them after the update is saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as
                        IIngredientCategory;

                ((UIUDOBean) tempUdo).LoadFromForm(tempForm);

                if (!((UIUDOBean) tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        new object[] {tempUdo.ErrorDescription});
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] {ex.Message});
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a short-number user data source named Load with size 1. Any exception here
                // is ignored so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            // Writes the document kept from OnFormDataUpdateBefore back to the form. Freeze(false)
            // appears in both branches so the form is unfrozen whether LoadToForm succeeds or
            // throws.
            try
            {
                ((UIUDOBean) tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] {ex.Message});
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // Load is set to "1" after the reload attempt, whether it succeeded or not; errors
                // here are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                IIngredientCategory tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;

                ((UIUDOBean) tempUdo).LoadFromForm(tempForm);

                // Deletion relies on the document's CanDelete check rather than a form validation
                // method. A false result cancels the delete with the document's ErrorDescription.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                        new object[] {tempUdo.ErrorDescription});
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] {ex.Message});
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Reads the freshly loaded values from the form and writes them back through LoadToForm.
        /// Because this is an after-event, errors are reported and registered but nothing is
        /// cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                var tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as
                        IIngredientCategory;

                ((UIUDOBean) tempUdo).LoadFromForm(tempForm);
                ((UIUDOBean) tempUdo).LoadToForm(tempForm);

                // View mode is left as is; any other mode is reset to OK mode after LoadToForm has
                // written to the form.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] {ex.Message});
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match on the form type, so the handler runs only for this one
            // form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
