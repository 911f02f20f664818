/*
 * Handles the data events of one form type. Before an add, update or delete, it builds a
 * complaint-group document from the form's current data and lets that object check or prepare the
 * form, cancelling the action with a translated message when the object refuses or throws. After
 * an add, load or update, it writes state back to the form. The update is split across two
 * handlers that share the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter for the same form. The add, delete and load handlers freeze the form while
 * they work, then unfreeze it and release the COM form object in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    partial class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a new document of the complaint-group type from the form's data and asks it to
        /// prepare the form before the add. A false result or any exception stops the add through
        /// SetBubbleEvent(false, ...) with the translated add-error text, and an exception is also
        /// registered with a dialog.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while values are read and written; the finally
                // block undoes it even when an exception is thrown.
                form.Freeze(true);
                IComplaintGroup edit = UdoFactoryClass.CreateDocument(""
                    , ObjectTypes.ComplaintGroup);
                (edit as UIUDOBean).LoadFromForm(form, true);
                // On the false branch, edit.ErrorDescription is passed as the detail for the
                // translated error text.
                if (!(edit as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", edit.ErrorDescription));

            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, showDialog: true, ex: e);
            }

            finally
            {
                form.Freeze(false);
                // The form object is released after each call, so it must not be kept or used once
                // this handler returns.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Re-enables three items after the add. There is no catch here, so an exception from
        /// Items.Item goes to the caller, while the finally block still unfreezes and releases the
        /// form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                form.Items.Item("CustCbx").Enabled = true;
                form.Items.Item("SuppCbx").Enabled = true;
                form.Items.Item("IntCbx").Enabled = true;
            }

            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// This handler does not freeze the form, yet OnFormDataUpdateAfter unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and object are kept in fields rather than locals so
                // OnFormDataUpdateAfter can write the saved data back to the same form; for that
                // reason the form is released here only when the update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(""
                    , ObjectTypes.ComplaintGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update, with tempUdo.ErrorDescription as the detail,
                // and releases tempForm at once.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, showDialog: true, ex: e);
            }
        }

        /// <summary>
        /// Continues the update begun in OnFormDataUpdateBefore, using the form and object it
        /// stored in tempForm and tempUdo, so it relies on that handler having run first for the
        /// same form. The freeze is only released here, never set, and tempForm is released once
        /// the update is done.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                // Unfreezing in both the try and the catch leaves the form unfrozen whether or not
                // LoadToForm throws. This handler never calls SetBubbleEvent; the error is only
                // shown on the status bar and registered.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, showDialog: true, ex: e);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Loads the current record into a new document and cancels the delete with a translated
        /// message when CanDelete returns false. An exception also cancels it, using the
        /// delete-error text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintGroup udo = UdoFactoryClass.CreateDocument(""
                    , ObjectTypes.ComplaintGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!udo.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, showDialog: true, ex: e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintGroup udo = UdoFactoryClass.CreateDocument(""
                    , ObjectTypes.ComplaintGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form that is not in view mode is set to OK mode after LoadToFormAfterLoad has
                // written its values, so it shows as unchanged; a form in view mode keeps that
                // mode.
                if(form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                     form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                // Load errors are shown on the status bar and registered, but the event is not
                // cancelled.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, showDialog: true,ex: e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The == test is an exact, case-sensitive string match against the same identifier
            // given to EnableEvent, so events from any other form type return false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
