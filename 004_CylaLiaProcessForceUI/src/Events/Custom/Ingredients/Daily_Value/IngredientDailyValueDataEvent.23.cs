/*
 * Handles SAP Business One form data events for one form type, routing add, update, delete and
 * load through a document that UdoFactoryClass creates and that is filled from the form. The
 * before-events let the document validate and cancel the action with SetBubbleEvent(false) and a
 * status bar message when validation fails or throws. An update spans two events:
 * OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so the Before call must come first. Forms are frozen while
 * the document works on them.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        public IngredientDailyValueDataEvent()
        {
        }

        /// <summary>
        /// Creates a fresh document and copies the form's values into it. LoadToFormBeforeAdd then
        /// decides whether the add may go ahead; a false result cancels the add and shows the
        /// document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads and writes the form. The finally
                // block unfreezes it on every path, including both early returns.
                form.Freeze(true);
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptIngredientDailyValueMaster) as IIngredientDailyValueMasterData;
                (doc as UIUDOBean).LoadFromForm(form);
                if (!(doc as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", doc.ErrorDescription);
                    // Cancel action
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Cancel action
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {           
            // Unfreezes the form once the add has completed.
            businessObjectInfo.CurrentForm.Freeze(false);          
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields so that OnFormDataUpdateAfter can write
                // this same document back to this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptIngredientDailyValueMaster) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    // Cancels the update. The document stays in tempUdo.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch ignores a failed add of the "Load" user data source, for example
                // when an earlier update already created it.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception )
            { /* Do nothing */ }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // There is no finally block here, so both the success and failure paths unfreeze
                // the form themselves.
                tempForm.Freeze(false);
            }
            catch (System.Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }

            try
            {
                // Sets "Load" to "1" after the document has been written back to the form.
                // Failures are ignored, as with the add above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception )
            { /* Do nothing */ }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;            
            try
            {
                form.Freeze(true);
                // The delete is allowed only if CanDelete approves the document built from the
                // form's current values.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptIngredientDailyValueMaster) as IIngredientDailyValueMasterData;
                (doc as UIUDOBean).LoadFromForm(form);
                if (!doc.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", doc.ErrorDescription);
                    // Cancel action
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Cancel action
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // After a record loads, the document reads the form and then writes its values
                // back.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptIngredientDailyValueMaster) as IIngredientDailyValueMasterData;
                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToForm(form);
                // Writing values can leave the form marked as changed. Setting OK mode shows the
                // loaded record as unchanged; a form in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals "DORBEFEN_IdgDV" are handled, the same value
            // given in the EnableEvent attribute.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV");
        }

    }
}
