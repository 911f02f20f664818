/*
 * Handles the data events of the complaint group form. Before an add, update or delete, it builds
 * a complaint group document from the form's contents and cancels the event when that document's
 * checks fail. After a load or update, it writes the document's values back into the form. Most
 * handlers freeze the form while they work and release the COM form reference at the end. An
 * update spans two calls: the before handler stores the form and document, and the after handler
 * reuses them, so it depends on the before handler having run for the same update. HandleEvent
 * accepts only the form type named in the EnableEvent attribute.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ComplaintGrp")]
    internal partial class ComplaintGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ComplaintGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, and puts the document's
        /// ErrorDescription into the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redrawing while fields are read and written; the finally block
                // unfreezes on every path, including the early return.
                tempForm.Freeze(true);
                // A new document is built from the form on every event, so no document state
                // carries over between calls in this handler.
                IComplaintGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, so an error during validation does not let
                // the add proceed.
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                // The form comes from businessObjectInfo as a COM object and is released once the
                // handler no longer needs it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Enables the CustCbx, SuppCbx and IntCbx items after an add. There is no catch block, so
        /// an exception propagates once the finally block has unfrozen and released the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                tempForm.Items.Item("CustCbx").Enabled = true;
                tempForm.Items.Item("SuppCbx").Enabled = true;
                tempForm.Items.Item("IntCbx").Enabled = true;
                return;
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// The form and the UDO are kept in the class's fields rather than locals so that
        /// OnFormDataUpdateAfter can write the stored UDO back to the same form. For that reason
        /// the form is released here only when the update is cancelled and that handler does not run.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            // Unlike the add and delete handlers, this one never calls Freeze(true), although
            // OnFormDataUpdateAfter calls Freeze(false) on the stored form.
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
        }

        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back into the form. Because the
        /// update has already gone through, errors are only shown on the status bar and logged, and
        /// nothing is cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) appears in both try and catch, so the form is unfrozen whether
                // LoadToForm succeeds or throws.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the stored form after every update that reaches this handler; the
                // before handler handles the release when the update is cancelled.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        //DELETE BEFORE
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IComplaintGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // CanDelete decides whether the record may go; when it returns false, the delete
                // is cancelled with a fixed message that carries no detail from the document.
                if (!tempUdo.CanDelete())
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        //LOAD AFTER
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IComplaintGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(tempForm);

                // View mode is left alone. Any other mode is set to OK, so writing values into the
                // form does not leave the freshly loaded record marked as changed.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (System.Exception ex)
            {
                // An after-load event cannot be cancelled, so failures are reported on the status
                // bar and logged instead.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Uses an exact, case-sensitive string comparison against the form type also named in
            // the EnableEvent attribute; any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }

    }
}
