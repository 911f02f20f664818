/*
 * Checks and reloads ingredient classification type records on the form when they are added,
 * updated, deleted or loaded. Each handler asks UdoFactoryClass for a fresh document and fills it
 * from the form with LoadFromForm. It then either runs a check (LoadToFormBeforeAdd,
 * LoadToFormBeforeUpdate, CanDelete) or writes the document back with LoadToForm. A failed check
 * or an exception shows a status bar message and calls SetBubbleEvent(false) to cancel the action.
 * Updates span two events: OnFormDataUpdateBefore keeps the form and document in tempForm and
 * tempUdo, and OnFormDataUpdateAfter reuses them, so the before-event must run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.Exceptions;
using SAP = SAPbouiCOM;
using CylaLia.ProcessForce.API;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    /// <summary>
    /// Handles form data events only for forms of type DORBEFEN_IgdClTp, the classification type form.
    /// </summary>
    [EnableEvent(ObjectType)]
    internal class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Shared by the EnableEvent attribute and HandleEvent, so registration and filtering agree
        /// on the form type.
        /// </summary>
        private const string ObjectType = "DORBEFEN_IgdClTp";

        /// <summary>
        /// The form is frozen while the record is rebuilt and checked. The finally block unfreezes
        /// it whether the check passes, fails or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                ObjectTypes objectCode = ObjectTypes.IngredientClassificationType;
                // The "as" cast yields null if the factory returns another type. The next call
                // would then throw, and the catch below would cancel the add.
                IIngredientClassificationType udo = UdoFactoryClass.CreateDocument(string.Empty, objectCode) as IIngredientClassificationType;
                udo.LoadFromForm(oForm);
                // A false result cancels the add and shows the document's ErrorDescription as the
                // message argument.
                if (!udo.LoadToFormBeforeAdd(oForm))

                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, after it is shown and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, show: true, exception: ex);
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// These fields carry state from the update before-event to the after-event. Each
        /// before-event overwrites them, so they hold only the latest update.
        /// </summary>
        SAPbouiCOM.Form tempForm;
        IIngredientClassificationType tempUdo;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                // The document is filled from the form before the save, and OnFormDataUpdateAfter
                // later writes this same instance back.
                tempUdo.LoadFromForm(tempForm);
                // A false result cancels the update and shows the document's ErrorDescription.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))

                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }

            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, show: true, exception: ex);
                SetBubbleEvent(false);
            }

        }

        /// <summary>
        /// Works on the form and document stored by OnFormDataUpdateBefore, not on
        /// businessObjectInfo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a user data source named "Load". If it already exists from an earlier
                // update, the add throws, and the empty catch ignores that so the reload below
                // still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }
            try
            {
                // Writes the stored document back onto the form. The form is unfrozen on both the
                // success and the failure path.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, exception: ex);
            }
            try
            {
                // Sets "Load" to "1" once the reload has been tried. Any failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// The form is frozen while the record is checked for deletion and unfrozen in finally on
        /// every path.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                ObjectTypes objectCode = ObjectTypes.IngredientClassificationType;
                IIngredientClassificationType udo = UdoFactoryClass.CreateDocument(string.Empty, objectCode) as IIngredientClassificationType;
                udo.LoadFromForm(oForm);
                // A false result from CanDelete cancels the delete and shows the document's
                // ErrorDescription.
                if (!udo.CanDelete())

                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }

            catch (System.Exception ex)
            {
                // An exception also cancels the delete, after it is shown and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, show: true, exception: ex);
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, it is read from the form and written straight back through
        /// LoadToForm. The form is then put into OK mode unless it is in view mode, which is kept.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                ObjectTypes objectCode = ObjectTypes.IngredientClassificationType;
                IIngredientClassificationType udo = UdoFactoryClass.CreateDocument(string.Empty, objectCode) as IIngredientClassificationType;

                udo.LoadFromForm(oForm);
                udo.LoadToForm(oForm);
                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // Load errors are shown and registered but never cancel anything, because
                // SetBubbleEvent is not called here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, show: true, exception: ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Handles only events from forms whose FormTypeEx equals ObjectType; all other forms are
        /// skipped.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == ObjectType;
        }

        /// <summary>
        /// Handles data events only for forms whose FormTypeEx is "DORBEFEN_IgdClTp" (see
        /// HandleEvent); each before-handler rebuilds the record from the form and vetoes the
        /// action through SetBubbleEvent(false) when a check fails.
        /// </summary>
        public IngredientClassificationFormDataEventHandler() {}
    }
}
