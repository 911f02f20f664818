/*
 * Handles the data events of the DORBEFEN_Label form by passing form values through a label
 * document. Before add, update and delete, a fresh document is created from the factory, filled
 * from the form and checked. A failed check or any exception shows a status bar error and cancels
 * the event by stopping it from bubbling. After load, the document is filled from the form and
 * written back, and the form is set to OK mode unless it is in view mode. Update-before stores the
 * form and document in the tempForm and tempUdo fields, which update-after reuses, so the two must
 * run in that order.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_Label")]

    partial class LabelDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {
        public LabelDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraw while the document reads and writes form items. The
                // finally block unfreezes even when an exception is thrown, so the form is never
                // left frozen.
                form.Freeze(true);
                var currentRecord = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFENLabel) as ILabel;
                (currentRecord as API.Core.UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false to reject the add, and the document's
                // ErrorDescription then carries the reason shown to the user.
                if (!(currentRecord as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", currentRecord.ErrorDescription);
                    // Passing false stops the add from going ahead, so the record is not saved.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The FileNameDs user data source is cleared after the add, and a failure here is
                // only reported, since the record is already added.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (System.Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter writes
                // this same document back to this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFENLabel) as ILabel;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Relies on tempUdo and tempForm set by OnFormDataUpdateBefore. If they were never set,
        /// the null reference exception is caught below and shown as an update error rather than
        /// rethrown.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var currentRecord = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFENLabel) as ILabel;
                (currentRecord as API.Core.UIUDOBean).LoadFromForm(form);
                // CanDelete is the only check before deleting, and a false result cancels the
                // delete with the document's ErrorDescription.
                if (!currentRecord.CanDelete())
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", currentRecord.ErrorDescription);
                    SetBubbleEvent(false);
                }
                // Runs whether or not the delete was cancelled above.
                form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var currentRecord = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFENLabel) as ILabel;
                (currentRecord as API.Core.UIUDOBean).LoadFromForm(form);
                (currentRecord as API.Core.UIUDOBean).LoadToForm(form);
                // Forcing OK mode marks the freshly loaded data as unchanged, while view mode is
                // left alone so a read-only form stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from the DORBEFEN_Label form type are handled here.
        /// </summary>
        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, and matches the form type named in the
            // attribute on the class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
