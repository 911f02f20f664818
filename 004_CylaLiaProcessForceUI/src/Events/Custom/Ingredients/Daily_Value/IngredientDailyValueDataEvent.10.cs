/*
 * Validates and refreshes ingredient daily value records on the DORBEFEN_IdgDV form around the
 * add, update, delete and load data events. Each handler builds an ingredient daily value document
 * through the factory and copies the form's values into it with LoadFromForm. The before handlers
 * then let that document accept or reject the action, and cancel it with SetBubbleEvent(false) and
 * a status bar message if it is rejected. OnFormDataUpdateBefore keeps the form and document in
 * the tempForm and tempUdo fields, and OnFormDataUpdateAfter reads them, so the update pair must
 * run in that order on the same instance.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        public IngredientDailyValueDataEvent() : base()
        {
        }

        /// <summary>
        /// Freezes the form while the document checks the values about to be added, so partial
        /// redraws are not shown. A false result from LoadToFormBeforeAdd, or any exception,
        /// cancels the add and reports the reason.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oform = businessObjectInfo.CurrentForm;
                try
                {
                    oform.Freeze(true);
                    var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ot_IngredientDailyValue) as API.Documents.Ingredients.IIngredientDailyValueMasterData;
                    (udo as UIUDOBean).LoadFromForm(oform);

                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(oform))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Runs on every path, whether the check passes, fails or throws, so the form
                    // is never left frozen.
                    oform.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Errors outside the inner block, such as reading CurrentForm, are rethrown with
                // their original stack.
                throw;
            }
        }

        /// <summary>
        /// Only unfreezes the form after a successful add; no document is rebuilt here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form. It stores the
        /// form and document in fields rather than locals, because OnFormDataUpdateAfter reloads
        /// from this same document.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ot_IngredientDailyValue) as API.Documents.Ingredients.IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result means the document rejected the update, and its ErrorDescription
                // is shown as the reason before the event is cancelled.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a "Load" user data source. Any failure here, such as the source already
                // existing from an earlier update on the same form, is ignored so the reload below
                // still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezing is repeated in the catch block, so the form is released whether or
                // not LoadToForm throws.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // Sets "Load" to "1" after the reload. A failure is ignored, just as for the Add
                // above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Asks the document built from the form whether the record may be deleted. A false result
        /// from CanDelete, or any exception, cancels the delete and shows the error.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oform = businessObjectInfo.CurrentForm;
                try
                {
                    oform.Freeze(true);
                    var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ot_IngredientDailyValue) as API.Documents.Ingredients.IIngredientDailyValueMasterData;
                    (udo as UIUDOBean).LoadFromForm(oform);

                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    oform.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form and writes it back with LoadToForm.
        /// Errors are shown and logged, but the event is not cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                var oform = businessObjectInfo.CurrentForm;
                try
                {
                    oform.Freeze(true);
                    var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ot_IngredientDailyValue) as API.Documents.Ingredients.IIngredientDailyValueMasterData;
                    (udo as UIUDOBean).LoadFromForm(oform);
                    (udo as UIUDOBean).LoadToForm(oform);

                    // Resets the form to OK mode so the values written by LoadToForm do not leave
                    // the record marked as changed. A form opened in view mode keeps that mode.
                    if (oform.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        oform.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    oform.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_IdgDV are handled; other forms raising the same object events
        /// are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is an exact, case-sensitive string match on the extended form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
        }
    }
}
