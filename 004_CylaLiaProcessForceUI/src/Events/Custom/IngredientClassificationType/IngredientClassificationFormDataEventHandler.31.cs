/*
 * Validates and refreshes ingredient classification type records for the form type
 * "DORBEFEN_IgdClTp". Each add, update, delete or load event builds a fresh
 * IIngredientClassificationType from the factory, fills it from the form, and either lets the
 * business object check the data or writes values back to the form. A failed check or an exception
 * shows a status-bar error, and on the before-events it cancels the action through
 * SetBubbleEvent(false). Update is split across two calls: OnFormDataUpdateBefore stores the form
 * and document in the shared tempForm and tempUdo fields, and OnFormDataUpdateAfter reads them
 * back, so the before-event must run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationFormDataEventHandler()
        { 
        }

        /// <summary>
        /// Freezes the form so the read and the write-back happen without redraws; the finally
        /// block unfreezes it even after an early return or an exception.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;

                (udo as UIUDOBean).LoadFromForm(form);
                // The document reads the form and then runs LoadToFormBeforeAdd; a false result
                // means the data was rejected, and udo.ErrorDescription holds the reason shown to
                // the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Setting the bubble flag to false cancels the add, so nothing is saved.
                    SetBubbleEvent(false);
                    return;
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
                form.Freeze(false);
            }
        }


        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike add and delete, this handler does not freeze the form, and it keeps the form and
        /// document in fields instead of locals so the after-event can reuse them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update and shows tempUdo.ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);


            }


        }
        
        /// <summary>
        /// Runs after the update and depends on tempForm and tempUdo having been set by
        /// OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                try
                {
                    // Any exception from adding the "Load" user data source is ignored, for
                    // example when a second update tries to add it again.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                  
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                try
                {
                    // Sets "Load" to "1" after the write-back; any failure here is also ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";

                }
                catch (Exception)
                {
                }

            
            }
            catch (Exception e)
            {
              StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
              ExceptionHandler.RegisterError(e.Message, true, e);

            }
        
        
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;

                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the record can be removed; on false, ErrorDescription
                // is shown and the delete is cancelled.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Reloads the document from the form and writes it back, so values the document derives
        /// are shown when a record opens.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // Switches the form to OK mode so the write-back does not leave it marked as
                // changed, unless the form is in view mode, which is left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {

                form.Freeze(false);
            }
        }

        /// <summary>
        /// Restricts every handler in this class to forms whose FormTypeEx is exactly
        /// "DORBEFEN_IgdClTp".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
