/*
 * Handles SAP Business One form data events (add, update, delete and load) for forms of type
 * "DORBEFEN_SupplierSC". Each handler gets a supplier score card document from UdoFactoryClass,
 * fills it from the form with LoadFromForm, then runs a check or a post-processing step on it. The
 * before-events cancel the action with a translated message when a check fails or throws. Update
 * is split across two calls that share the tempForm and tempUdo fields, so OnFormDataUpdateBefore
 * must run on the same instance before OnFormDataUpdateAfter. After add, update and load,
 * SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries refreshes the form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;


namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Set in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter, whose finally block
        /// releases this COM reference.
        /// </summary>
        private Form tempForm;
        /// <summary>
        /// Document built from the form before the update and written back to the form after it.
        /// </summary>
        private ISupplierScoreCard tempUdo;

        public SupplierScoreCardDataEventHandler() : base()
        {

        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, using the document's
        /// ErrorDescription as the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the document reads and writes it, and the finally
                // block unfreezes and releases it even when an exception is thrown.
                currentForm.Freeze(true);
                // This local variable hides the tempUdo field, so the add path leaves the shared
                // update state untouched.
                ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.obj_SupplierScoreCard);
                tempUdo.LoadFromForm(currentForm, true);
                // SetBubbleEvent(false, ...) stops the add from going ahead.
                if (!tempUdo.LoadToFormBeforeAdd(currentForm)) { SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription)); }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Runs without freezing the form and without a try block, so an exception here is not
            // caught in this method.
            SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is not released here, because OnFormDataUpdateAfter still needs it.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.obj_SupplierScoreCard);
                tempUdo.LoadFromForm(tempForm, true);
                // Returning false cancels the update, just as LoadToFormBeforeAdd does for an add.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm)) { SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription)); }
            }
            catch(Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the document prepared before the update back into the form.
                tempUdo.LoadToForm(tempForm);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch(Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // Because the catch above only reports the error, this block runs whether or not the
            // reload succeeded.
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // OK mode and the "Load" value are set only when the update succeeded, but the
                // form is still unfrozen and released either way.
                if (businessObjectInfo.ActionSuccess)
                {
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // If reading the "Load" user data source throws, the catch treats it as
                        // missing, adds it as a short number of size 5, and then sets the same
                        // value "4".
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
                // Releases the form reference stored by OnFormDataUpdateBefore.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.obj_SupplierScoreCard);
                tempUdo.LoadFromForm(currentForm, true);
                // When CanDelete returns false the delete is cancelled with a fixed message, while
                // an exception cancels it with the exception text.
                if (!tempUdo.CanDelete()) { SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted")); }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            // The document is created before the try block, so a failure in the factory is not
            // caught here and the form is never frozen.
            ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.obj_SupplierScoreCard);
            try
            {
                currentForm.Freeze(true);
                tempUdo.LoadFromForm(currentForm, true);
                tempUdo.LoadToFormAfterLoad(currentForm);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(currentForm);
                // Forms in view mode keep that mode, and every other mode is set to OK after the
                // writes made by LoadToFormAfterLoad and the queries.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // The data has already loaded at this point, so errors go to the status bar
                // instead of cancelling the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Method identyfing if this event handler should execute.
        /// </summary>
        /// <param name="businessObjectInfo">Business object information</param>
        /// <returns>Returns true if you want to launch the event handler</returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the same form type string named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SupplierSC";
        }
    }
}
