/*
 * Validates and refreshes ingredient classification records on forms of type "DORBEFEN_IgdClass",
 * which is the only form type HandleEvent accepts. Before an add, update or delete, each handler
 * builds a fresh ingredient classification document from the factory and fills it from the form.
 * If the check fails or throws, the handler shows a status-bar error and calls
 * SetBubbleEvent(false) to cancel the operation. After a load or an update, the document's data is
 * written back into the form. The update-before handler stores its form and document in the fields
 * tempForm and tempUdo, so the update-after handler depends on it having run first for the same
 * form.
 */
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.UI.Attributes;
using System.Resources;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    [Log]
    partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler()
            : base()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var au = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads from it, and the
                // finally block always unfreezes it, even on the early return or an exception.
                au.Freeze(true);
                IIngredientClassification udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_INGREDIENT_CLASSIFICATION) as IIngredientClassification;


                (udo as UIUDOBean).LoadFromForm(au);
                // A false result means the document rejected the add, so its ErrorDescription
                // becomes the message argument and the add is cancelled.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(au))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                    return;
                }
            }

            catch (Exception ex)
            {
                // Unexpected failures also cancel the add rather than letting a half-checked
                // record be saved, and they are logged through ExceptionHandler as well.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                ExceptionHandler.RegisterError( ex.Message, true,ex);
                SetBubbleEvent(false);
            }
            finally
            {
               au.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is refreshed after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by its FormUID and kept in a field with the document, so
                // the update-after handler reloads this same pair.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_INGREDIENT_CLASSIFICATION) as IIngredientClassification;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update and shows the document's ErrorDescription.
                // Unlike the add handler, the form is not frozen here.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError( ex.Message, true,ex); 
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a one-character short-number user data source named "Load". Any
                    // exception here is swallowed, so a failed add does not stop the reload below.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // The form is unfrozen on both the success and the error path, because no
                    // finally block covers this step.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Sets the "Load" flag to "1" after the reload. A failure is ignored, just
                    // like the add above.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception) { }


            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var au = businessObjectInfo.CurrentForm;
            try
            {
                au.Freeze(true);
                IIngredientClassification udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_INGREDIENT_CLASSIFICATION) as IIngredientClassification;


                (udo as UIUDOBean).LoadFromForm(au);

                // CanDelete decides whether the record may be removed. A false result cancels the
                // delete and shows the document's ErrorDescription.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }

            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                ExceptionHandler.RegisterError( ex.Message, true,ex); 
                SetBubbleEvent(false);
            }
            finally
            {
                au.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var au = businessObjectInfo.CurrentForm;
            try
            {
                au.Freeze(true);
                // Reading the loaded form into a new document and writing it straight back lets
                // the document fill in whatever it shows beyond the stored fields.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_INGREDIENT_CLASSIFICATION) as IIngredientClassification;
                (udo as UIUDOBean).LoadFromForm(au);
                (udo as UIUDOBean).LoadToForm(au);

                // A form in view mode stays read-only. Any other mode is set to OK mode, so data
                // written by the reload does not leave the form marked as changed.
                if (au.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    au.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // A load error is shown and logged, but the event is not cancelled because the
                // load has already happened.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                au.Freeze(false);
            }
        }
        /// <summary>
        /// Only handles events from forms of type "DORBEFEN_IgdClass".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
