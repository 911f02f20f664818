/*
 * Handles the data events of the DORBEFEN_Label form. Before an add, update or delete, it builds a
 * label document from the form's contents and lets it check them, and it cancels the operation
 * with a status bar error when the check fails or throws. After a load, it writes a label built
 * from the form back to the form. After an add, it clears the FileNameDs user data source. An
 * update spans two calls: OnFormDataUpdateBefore stores the form and label in tempForm and
 * tempUdo, and OnFormDataUpdateAfter reuses them, so it depends on the before handler having run
 * first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form while the label reads it and writes back through LoadToFormBeforeAdd. A
        /// false result shows the label's ErrorDescription and cancels the add through
        /// SetBubbleEvent(false).
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                var lab = UdoFactoryClass.CreateDocument("", ObjectTypes.Label) as ILabel;
                (lab as UIUDOBean).LoadFromForm(sapForm);
                if (!(lab as UIUDOBean).LoadToFormBeforeAdd(sapForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", lab.ErrorDescription);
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
                // This runs in finally so the form is unfrozen after success, after a failed check
                // and after an exception.
                sapForm.Freeze(false);
            }

        }


        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the stored file name once the add has gone through. A failure here is
                // only reported, because the add itself has already happened.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
            }
        }



        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter needs
                // this same form and label. Unlike add and delete, this handler does not freeze
                // the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Label) as ILabel;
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

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore. Errors
            // are only shown, without cancelling, since the update is already done.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                var lab = UdoFactoryClass.CreateDocument("", ObjectTypes.Label) as ILabel;
                (lab as UIUDOBean).LoadFromForm(sapForm);
                // A failed check cancels the delete and keeps the file name below.
                if (!lab.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", lab.ErrorDescription);
                    SetBubbleEvent(false);
                    // The finally block still unfreezes the form after this early return.
                    return;
                }
                sapForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                var lab = UdoFactoryClass.CreateDocument("", ObjectTypes.Label) as ILabel;
                (lab as UIUDOBean).LoadFromForm(sapForm);
                (lab as UIUDOBean).LoadToForm(sapForm);

                // After the values are written back, the form is put in OK mode unless it is in
                // view mode, which is left unchanged.
                if (sapForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    sapForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only reported and do not cancel the load, since this runs after
                // it.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }


        /// <summary>
        /// Only events from the DORBEFEN_Label form type reach the handlers above.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive comparison with FormTypeEx, so any other form type
            // returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
