/*
 * Validates and refreshes the ingredient daily value master data form around SAP Business One data
 * events, applying only when HandleEvent matches the form type. Each handler builds an
 * IIngredientDailyValueMasterData object through UdoFactoryClass, fills it from the form with
 * LoadFromForm, then checks or writes values back. If a before-event check fails or throws, the
 * handler shows a status bar error and calls SetBubbleEvent(false), which stops the add, update or
 * delete. Update is split across two calls: OnFormDataUpdateBefore stores the form and object in
 * tempForm and tempUdo, and OnFormDataUpdateAfter reuses them.
 */
using System;

using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.UI;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        public IngredientDailyValueDataEvent() : base() { }

        #region Methods

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while values load, and the finally block
                // unfreezes it even when an error is raised.
                form.Freeze(true);
                // The cast uses as, so a factory result of another type gives null, and the next
                // call throws into the catch block, which cancels the add.
                IIngredientDailyValueMasterData udo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(form);

                // A false result vetoes the add, and the status bar shows the object's
                // ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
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
            // Unfreezes the form after the add completes.
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These fields carry the form and object to OnFormDataUpdateAfter, so that handler
                // depends on this one having run first for the same update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription);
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
                // Any exception from Add is swallowed, so the rest of this handler still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen in both the success and the error path, because this try
                // has no finally block.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            // Sets the Load flag after LoadToForm has run, and any failure here is ignored.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; }
            catch { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientDailyValueMasterData udo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(form);

                // Unlike add and update, delete is gated only by CanDelete on the loaded object,
                // and a false result cancels the delete.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientDailyValueMasterData udo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // OK mode marks the loaded record as unchanged, and a form already in view mode
                // keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler set applies only when the form's FormTypeEx equals the same id given in
            // the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
        }

        #endregion
    }
}
