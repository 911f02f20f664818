/*
 * Runs validation and reload logic around the add, update, delete and load data events of the
 * Ingredient Classification Type form. Each handler builds a fresh ingredient classification type
 * UDO from the factory, fills it from the form with LoadFromForm, then either validates it or
 * writes it back with LoadToForm. On a failed check or an exception, the before-events show a
 * status bar message and, in the add, update and delete paths, cancel the action with
 * SetBubbleEvent(false). OnFormDataUpdateBefore and OnFormDataUpdateAfter share the class-level
 * tempForm and tempUdo, so the after handler reloads the object built by the before handler.
 * HandleEvent limits all of this to forms of type "DORBEFEN_IgdClTp".
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    /// <summary>
    /// Ingredient Classification Type FormDataEventHandler for handling form events passed from the application.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdClTp")]
    internal partial class IngredientClassificationFormDataEventHandler: CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        #region Form handling methods
        /// <summary>
        /// Constructor
        /// </summary>
        public IngredientClassificationFormDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Handles event before adding new record to table
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            API.Documents.Ingredients.IIngredientClassificationType tempUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends form redraw while data is read and checked; the finally
                    // block unfreezes it even when validation throws.
                    tempForm.Freeze(true);
                    // The UDO is created with an empty key and gets its data only from the form on
                    // the next line, so validation sees exactly what the user entered.
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ucIngredientClassificationType) as IIngredientClassificationType;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // A false result from the pre-add check cancels the add and shows the UDO's
                    // own ErrorDescription as the message argument.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (object)tempUdo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    // Unexpected errors are shown, registered with ExceptionHandler and also
                    // cancel the add, so a failed check never lets the record through.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { exc.Message });
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                // Rethrows exceptions raised outside the inner block, such as when reading
                // CurrentForm, keeping the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Handles event after adding new record to table
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Handles event before updating existing record in table
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These assignments go to class-level members rather than locals, so the form and
                // UDO built here are what OnFormDataUpdateAfter later reuses; that handler depends
                // on this one having run first for the same update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ucIngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false pre-update check cancels the update with the UDO's ErrorDescription;
                // unlike the add path, the form is not frozen here.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                // Any exception in the check is reported, registered, and blocks the update.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exc.Message });
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Handles event after updating existing record in table
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a short-number user data source named "Load"; any exception from Add, for
                // example when the source already exists on this form, is swallowed so the rest of
                // the handler still runs.
                try
                {
                    (tempForm.DataSources.UserDataSources).Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex)
                { }

                // Writes the UDO captured before the update back into the form, then unfreezes in
                // both the success and the error path; errors are reported but do not cancel
                // anything because the update has already happened.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception exc)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exc.Message });
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                try
                {
                    // Sets the "Load" user data source to "1" after the reload; failures here are
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception ex)
                { }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles event before deleting existing record in table
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            API.Documents.Ingredients.IIngredientClassificationType tempUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ucIngredientClassificationType) as IIngredientClassificationType;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // Deletion goes ahead only if the UDO, loaded from the current form values,
                    // reports CanDelete; otherwise its ErrorDescription is shown and the delete is
                    // cancelled.
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { tempUdo.ErrorDescription });
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    // Errors in the delete check cancel the delete as well as being reported and
                    // registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { exc.Message });
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles event after deleting existing record in table
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Handles event before load records from table to the form.
        /// </summary>
        /// <param name="businessObjectInfo">Form business object info</param>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Handles event after loading records from table to the form.
        /// Action to: Change Main Table Form Mode
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    API.Documents.Ingredients.IIngredientClassificationType tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ucIngredientClassificationType) as IIngredientClassificationType;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // After the reload, any mode other than view mode is forced to OK mode, while
                    // a form in view mode keeps it.
                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception exc)
                {
                    // Load errors are only reported and registered; the after-load event is not
                    // cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { exc.Message });
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Decides whether this handler processes an event, by comparing the form's FormTypeEx with
        /// the same ID used in the EnableEvent attribute; the comparison is exact and
        /// case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms whose FormTypeEx is "DORBEFEN_IgdClTp" are handled, which
                // matches the EnableEvent attribute on the class.
                var result = businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
                return result;
            }
            catch (Exception exc)
            {
                throw;
            }
        }
        #endregion
    }
}
