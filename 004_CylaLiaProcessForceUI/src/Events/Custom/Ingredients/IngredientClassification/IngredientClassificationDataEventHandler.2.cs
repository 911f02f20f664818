/*
 * Validates and refreshes ingredient classification records on SAP Business One forms of type
 * "DORBEFEN_IgdClass" during add, update, delete and load data events. Each handler builds a fresh
 * object from the UDO factory and fills it from the form with LoadFromForm. The object then
 * decides whether the operation may go on, and any refusal or exception is shown on the status bar
 * and cancels the event through SetBubbleEvent(false). Update spans two events that share the
 * fields tempForm and tempUdo: OnFormDataUpdateBefore assigns them and OnFormDataUpdateAfter
 * reuses them, so the after-handler depends on the before-handler having run for the same form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    internal partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// Runs before SAP saves a new record and lets LoadToFormBeforeAdd accept or refuse the add
        /// based on the values just read from the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form redrawing while the object reads and rewrites its
                // values, and the finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);

                IIngredientClassification tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientClassification) as IIngredientClassification;

                (tempUdo as UIUDOBean).LoadFromForm(form);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Returning false through the bubble event cancels the add, so nothing is
                    // saved and the user sees the object's error description.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
        /// Unlike add and delete, this keeps the form and object in shared fields rather than
        /// locals, because OnFormDataUpdateAfter writes the object back to that same form once the
        /// update is saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by FormUID through the application's form collection
                // instead of taken from CurrentForm.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientClassification) as IIngredientClassification;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }catch(Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses the tempForm and tempUdo left by OnFormDataUpdateBefore, so if that handler threw
        /// before assigning them, the calls below fail and are caught.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                    // Creates a one-character user data source named "Load", and the empty catch
                    // ignores any failure, such as the source already existing after an earlier
                    // update.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
            }
            catch
            {

            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called on both the success and error paths, so the form is left
                // unfrozen either way.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // Sets the "Load" flag once the reload has run, and errors are ignored here as
                // well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {

            }
        }

        /// <summary>
        /// Runs before a delete and cancels it when the object's CanDelete check returns false,
        /// reporting the object's ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IIngredientClassification tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientClassification) as IIngredientClassification;

                (tempUdo as UIUDOBean).LoadFromForm(form);

                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record is loaded, its values pass through the object and are written back with
        /// LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IIngredientClassification tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientClassification) as IIngredientClassification;

                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);

                // Writing the values back can mark the form as edited, so any mode other than view
                // is reset to OK mode, while view mode is left unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }           
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Accepts events only from forms whose FormTypeEx equals "DORBEFEN_IgdClass", the same
        /// string given to the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
