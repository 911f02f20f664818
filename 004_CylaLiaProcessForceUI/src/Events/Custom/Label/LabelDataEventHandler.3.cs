/*
 * Handles SAP Business One data events for forms of type DORBEFEN_Label by building a label
 * document from the form's current values and letting it approve or refill the form. Before add,
 * update and delete, the event is cancelled through SetBubbleEvent(false) when the document
 * rejects the operation or an exception is thrown, and the reason is shown on the status bar.
 * Update is split across two events: OnFormDataUpdateBefore stores the form and document in the
 * shared fields tempForm and tempUdo, and OnFormDataUpdateAfter writes that same document back, so
 * the after-handler depends on the before-handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    internal partial class LabelDataEventHandler : ApplicationDataEvent
    {

        #region Add Section
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // If the factory result is not an ILabel, the as casts yield null, the next call
                // throws, and the catch block cancels the add.
                var currentEntity = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PartLabel) as ILabel;
                (currentEntity as UIUDOBean).LoadFromForm(form);

                // A false result from LoadToFormBeforeAdd is the document's veto; the add is
                // stopped and its ErrorDescription is displayed.
                if (!(currentEntity as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", currentEntity.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezing in finally keeps the form redrawable whether the add passed, was
                // vetoed or threw.
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Runs only after a successful add to reset the FileNameDs user data source; a
                // failure here is reported but does not undo the add.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
            }
        }

        #endregion
        #region Update Section

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // Stored in fields rather than locals so the after-update handler reuses this
                // exact instance and form.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PartLabel) as ILabel;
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
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            // If the before-update handler did not run, tempUdo is null, so the cast and call
            // throw and only an error message results.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)

            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        #endregion
        #region Delete Section
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var currentEntity = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PartLabel) as ILabel;
                (currentEntity as UIUDOBean).LoadFromForm(form);

                // CanDelete decides whether the record may be removed; when it refuses, the delete
                // is cancelled and its ErrorDescription is shown.
                if (!currentEntity.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", currentEntity.ErrorDescription);
                    SetBubbleEvent(false);
                }

                // FileNameDs is cleared whether or not CanDelete allowed the delete.
                form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;

            }
            catch (Exception ex)

            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion
        #region Load Section
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ILabel currentEntity = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PartLabel) as ILabel;
                (currentEntity as UIUDOBean).LoadFromForm(form);
                (currentEntity as UIUDOBean).LoadToForm(form);

                // After reloading, OK mode marks the form as unchanged, while a form in view mode
                // keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)

            {
                // An after-load event cannot be cancelled here, so errors are only reported.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion
        #region Event Section

        /// <summary>
        /// Only forms whose type is DORBEFEN_Label are handled; every other form type is left to other
        /// handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
        #endregion

    }
}
