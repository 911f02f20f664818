/*
 * Handles the data events of forms whose FormTypeEx is "DORBEFEN_IdgCategory", as decided by
 * HandleEvent. Before add, update and delete, each handler builds a new ingredient category object
 * from the factory, fills it from the form and checks it. A failed check or any exception shows a
 * status-bar error and calls SetBubbleEvent(false) to stop the operation. After load and after
 * update, the object is read from the form and written back to it to refresh the shown data. No
 * state is kept between calls, because every handler creates its own object.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler() : base() { }

        [ExtremeLog(TraceLevel = Extreme.Debug)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read outside the try so that the finally block can always unfreeze it;
            // freezing stops the form redrawing while values are read and written.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IIngredientCategory udo;
            try
            {
                form.Freeze(true);
                // The `as` cast gives null if the factory returns another type; the next line
                // would then throw, and the catch below cancels the add.
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Pf_IngredientCategory) as IIngredientCategory;
                ((UIUDOBean)udo).LoadFromForm(form);
                // A false result cancels the add, and the status bar shows the object's
                // ErrorDescription.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception also blocks the add, and the message is both shown to the user and
                // registered with ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs after success, a failed check or an exception, so the form is never left
                // frozen.
                form.Freeze(false);
            }
        }
        [ExtremeLog(TraceLevel = Extreme.Debug)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        [ExtremeLog(TraceLevel = Extreme.Debug)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike add and delete, this handler never freezes the form, so it has no finally
            // block.
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                IIngredientCategory udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Pf_IngredientCategory) as IIngredientCategory;

                ((UIUDOBean)udo).LoadFromForm(form);
                // Same check-and-cancel pattern as the add handler, using the update-specific
                // check and error key.
                if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }
        [ExtremeLog(TraceLevel = Extreme.Debug)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Any exception from Add is swallowed, for example when an earlier update already
                // created "Load", so the refresh below still runs.
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            try
            {
                IIngredientCategory udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Pf_IngredientCategory) as IIngredientCategory;
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToForm(form);
                // Unfreezes the form on both the success and the error path.
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                form.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                try
                {
                    // Sets "Load" in the finally block so it is set to "1" even if the refresh
                    // failed; errors here are ignored as well.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception) { }
            }
        }
        [ExtremeLog(TraceLevel = Extreme.Debug)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientCategory udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Pf_IngredientCategory) as IIngredientCategory;
                ((UIUDOBean)udo).LoadFromForm(form);
                // Only the CanDelete result decides whether the delete goes ahead; a false result
                // cancels it with the object's ErrorDescription.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [ExtremeLog(TraceLevel = Extreme.Debug)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientCategory udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Pf_IngredientCategory) as IIngredientCategory;
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToForm(form);
                // After the reload the form is put in OK mode, which marks the loaded record as
                // unchanged; a form in view mode keeps that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are reported but cannot cancel anything, since this handler runs
                // after the load and never calls SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [ExtremeLog(TraceLevel = Extreme.Debug)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is an exact, case-sensitive string comparison, so only forms of this one
            // type reach the handlers above.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory");
        }
    }
}
