/*
 * Checks and refreshes an ingredient classification form around SAP Business One add, update,
 * delete and load events, for the one form type that HandleEvent accepts. Each handler creates an
 * IIngredientClassification from the factory and copies the form's current values into it through
 * UIUDOBean.LoadFromForm. The before-handlers then validate and cancel the action on failure, and
 * the after-handlers write the object's state back to the form. Update is split across two calls
 * that share the tempForm and tempUdo fields, so OnFormDataUpdateAfter depends on
 * OnFormDataUpdateBefore having filled them for the same update.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form while it builds a fresh object from the form's values and lets
        /// LoadToFormBeforeAdd decide whether the add may go on. A false result or any exception
        /// shows the object's or the exception's message and passes false to SetBubbleEvent so the
        /// add is stopped. The finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm;
            IIngredientClassification operation;
            frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                operation = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                (operation as UIUDOBean).LoadFromForm(frm);
                if (!(operation as UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", operation.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Looks the form up by FormUID and keeps both it and the loaded object in fields rather
        /// than locals, because OnFormDataUpdateAfter reuses the same instances after the update. A
        /// false LoadToFormBeforeUpdate or an exception cancels the update in the same way as an
        /// add.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Registers a "Load" user data source on the form, and any exception from Add is
            // ignored so the rest of the handler still runs.
            try { businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1); }
            catch (Exception) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            // Sets "Load" to "1" only after the reload has been attempted, and any failure to
            // reach the source is ignored.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; }
            catch (Exception) { }
        }

        /// <summary>
        /// Unlike add and update, this path writes nothing back to the form. It only asks the
        /// loaded object whether CanDelete allows the delete, and a false result or an exception
        /// cancels it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm;
            IIngredientClassification operation;

            frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                operation = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                (operation as UIUDOBean).LoadFromForm(frm);
                if (!operation.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", operation.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs the form's values through the object and back with LoadFromForm then LoadToForm.
        /// Errors are reported but cannot cancel anything, since the load has already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm;

            frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);

                IIngredientClassification operation;
                operation = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                (operation as UIUDOBean).LoadFromForm(frm);
                (operation as UIUDOBean).LoadToForm(frm);
                // After the values have been written back, any mode other than view is reset to OK
                // mode, and a form in view mode is left as it is.
                if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        
        /// <summary>
        /// Answers true only when FormTypeEx matches exactly, so every other form type is passed
        /// over by this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
