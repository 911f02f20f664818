/*
 * Checks and refreshes an ingredient classification type form around SAP Business One data events.
 * Before add, update and delete, it builds a new document object, copies the form fields into it
 * and clears the bubble event if the document rejects the operation or an exception occurs. After
 * a load, it rebuilds the document from the form and writes it back, then moves a form that is not
 * in view mode into OK mode. An update spans two events that share tempForm and tempUdo: the
 * before-handler fills them and the after-handler writes that same object back into the form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Themes;
using CylaLia.ProcessForce.API.Core;

using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.UtilityClasses;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    class IngredientClassificationFormDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {


        public IngredientClassificationFormDataEventHandler() : base() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try block so the finally block can unfreeze it even when
            // the document creation throws.
            Form myForm = businessObjectInfo.CurrentForm;
            try
            {
                 // Freezing stops the form from redrawing while fields are read and written, and
                 // the finally block always releases it.
                 myForm.Freeze(true);


                IIngredientClassificationType tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(myForm);

                // A false result means the document refused the add, and ErrorDescription holds
                // the reason. SetBubbleEvent(false) then cancels the add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(myForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, so the record is not saved without the check
                // having passed.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
       finally
            {
                myForm.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            // These values are kept in fields rather than locals because OnFormDataUpdateAfter
            // uses the same form and document after the update.
            tempForm = businessObjectInfo.CurrentForm;

            tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);

            if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                SetBubbleEvent(false);
            }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch drops any error from adding the "Load" user data source, so a
                // failed add here does not block the reload below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }

            // The document filled from the form before the update is written back into it, and the
            // form is unfrozen on both the success path and the error path.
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
                // Once the reload has been attempted, the "Load" source is set to "1", and any
                // error doing so is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch { }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form myForm = businessObjectInfo.CurrentForm;
            try
            {
                     myForm.Freeze(true);


                IIngredientClassificationType tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(myForm);

                // A delete is checked only through CanDelete, and nothing is written back to the
                // form.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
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
                myForm.Freeze(false);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form myForm = businessObjectInfo.CurrentForm;

            try
            {
                     myForm.Freeze(true);



                IIngredientClassificationType tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(myForm);

                (tempUdo as UIUDOBean).LoadToForm(myForm);
                // OK mode marks the freshly loaded data as unchanged, and view mode is left alone
                // so a read-only form stays read-only.
                if (myForm.Mode != BoFormMode.fm_VIEW_MODE)
                    myForm.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception e)
            {
                // A load error is reported and logged, but the event is not cancelled, because
                // nothing here calls SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
       finally
            {
                myForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_IgdClTp form type reach the handlers above.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp");
        }
    }
}
