/*
 * Handles data events of SAP Business One forms whose type is "DORBEFEN_IgdClass" by passing form
 * data through a UI object that the factory creates for the ingredient classification document
 * type. Each before-event copies the form into that object and asks it to validate or prepare. If
 * the check fails or throws, the handler shows an error and cancels the operation by turning the
 * bubble flag off. Update is split across two events. The before-handler stores the form and
 * object in the shared fields tempForm and tempUdo, and the after-handler reuses them, so it
 * depends on the before-handler having run first for the same update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Resources.Extensions;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public IngredientClassificationDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form while it is read and prepared, and unfreezes it in the finally block on
        /// both the success and the error path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                var udo = (UdoFactoryClass.CreateDocument(udoTypeId: ObjectTypes.IngredientClassification) as IIngredientClassification).GetUIUDO();
                udo.LoadFromForm(form);
                // A false result means the object rejected the add. Its ErrorDescription is shown,
                // and the add is cancelled so nothing is written.
                if (!udo.LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(bubbleEvt: false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(bubbleEvt: false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Looks the form up by FormUID and keeps it, together with the prepared object, in
                // the fields that OnFormDataUpdateAfter uses once the update has gone through.
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = (UdoFactoryClass.CreateDocument(udoTypeId: ObjectTypes.IngredientClassification) as IIngredientClassification).GetUIUDO();
                tempUdo.LoadFromForm(tempForm);
                // A false result cancels the update. In that case the after-handler should not
                // run, and the fields keep these values until the next update.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(bubbleEvt: false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(bubbleEvt: false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                try
                {
                    // Adds a "Load" user data source with length 1. Any exception from the add is
                    // swallowed, so a failed add, for example on a form that already has it, does
                    // not stop the reload below.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception) { }

                try
                {
                    // Writes the object's data back into the stored form. Freeze(false) is called
                    // on both the success path and the catch path, so a failed reload still leaves
                    // the form unfrozen.
                    tempUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception exx)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exx.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exx.Message, true, exx);
                }
                try
                {
                    // Refreshes the form identified by UDFFormUID and then sets "Load" to "1".
                    // Errors in this step are ignored, so they never reach the user.
                    CylaLia.Core.UI.Forms.Attributes.RefreshAttribute.RefreshForm(tempForm.UDFFormUID);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (System.Exception) { }

            }
            catch (System.Exception)
            {
                // Rethrows with the original stack trace, so the outer catch passes any error on
                // unchanged.
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                var udo = (UdoFactoryClass.CreateDocument(udoTypeId: ObjectTypes.IngredientClassification) as IIngredientClassification).GetUIUDO();
                udo.LoadFromForm(form);
                // CanDelete decides whether the record may be removed. A false result shows its
                // reason and cancels the delete.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(bubbleEvt: false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(bubbleEvt: false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                var udo = (UdoFactoryClass.CreateDocument(udoTypeId: ObjectTypes.IngredientClassification) as IIngredientClassification).GetUIUDO();
                udo.LoadFromForm(form);
                // Reads the loaded record into the object and writes it back, so the form shows
                // whatever LoadToForm sets beyond the raw record.
                udo.LoadToForm(form);
                // Puts the form into OK mode after the write-back unless it is in view mode, so a
                // form in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE) { form.Mode = BoFormMode.fm_OK_MODE; }
            
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Accepts only this exact form type string, the same value named in the EnableEvent
            // attribute above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
