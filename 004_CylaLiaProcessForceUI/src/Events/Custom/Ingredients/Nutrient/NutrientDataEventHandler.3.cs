/*
 * Handles data events for the nutrient form, running each add, update, delete and load through a
 * nutrient document built from the form's current values. Every handler gets a fresh document from
 * the factory, fills it with LoadFromForm, then validates it or writes it back. A failed check or
 * any exception shows a status bar error, and the before-events also call SetBubbleEvent(false) to
 * stop the action. Update is the one case split over two calls: OnFormDataUpdateBefore stores the
 * form and document in the tempForm and tempUdo fields, and OnFormDataUpdateAfter reads them back,
 * so it depends on that earlier call.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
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

    // Nutrients form event handler.
    [EnableEvent("DORBEFEN_Nutrient")]
    internal partial class NutrientDataEventHandler : ApplicationDataEvent
    {
        public NutrientDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new record before it is saved: LoadToFormBeforeAdd returns false when the
        /// document rejects the add, and its ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while it is read and written; the finally
                // block unfreezes it even after an exception.
                form.Freeze(true);
                // If the factory result is not an INutrient, tempUdo is null and the next call
                // throws, which the catch turns into a cancelled add.
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Nutrient) as INutrient;
                ((UIUDOBean)tempUdo).LoadFromForm(form);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing needs doing after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        /// <summary>
        /// Unlike add and delete, this keeps the form and document in shared fields rather than
        /// locals, because OnFormDataUpdateAfter writes the same document back to the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Nutrient) as INutrient;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses tempForm and tempUdo as left by the last OnFormDataUpdateBefore, so it relies on
        /// that call having run for this form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure to add the Load source, such as one from an earlier update of the
                // same form, is ignored so that LoadToForm still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Unfreezes on both the success and the error path, since this method has no
                // finally block.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets Load to "1" only after LoadToForm has finished; errors here are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Nutrient) as INutrient;
                ((UIUDOBean)tempUdo).LoadFromForm(form);
                // CanDelete decides whether the record may be removed; when it returns false, the
                // delete is stopped and its ErrorDescription is shown.
                if (!((IUDOBean)tempUdo).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)tempUdo).ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, its values are passed through a nutrient document and written back
        /// to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Nutrient) as INutrient;
                ((UIUDOBean)tempUdo).LoadFromForm(form);
                ((UIUDOBean)tempUdo).LoadToForm(form);
                // A view-mode form stays read-only; any other mode is set to OK mode, so the
                // loaded record opens as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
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
            // Only events from the DORBEFEN_Nutrient form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
        }
    }
}
