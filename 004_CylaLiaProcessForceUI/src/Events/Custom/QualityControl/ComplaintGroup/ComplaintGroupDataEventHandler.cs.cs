/*
 * Handles SAP Business One data events for forms of type DORBEFEN_ComplaintGrp. Before an add,
 * update or delete, it builds a complaint group document from the form's contents and cancels the
 * event through SetBubbleEvent when that document rejects the data. After an add, load or update,
 * it adjusts the form. An update is split across two events that share tempForm and tempUdo, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. The other handlers freeze the form
 * while working, then unfreeze it and release its COM reference in a finally block.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;

#region

using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    [ExtremelyVerbose]
    partial class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {
        #region Methods

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // A fresh document is created on each call and filled from the form.
                // LoadToFormBeforeAdd returning false means the data was refused, and
                // udo.ErrorDescription supplies the text of the cancellation message.
                IComplaintGroup udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ComplaintGroup);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);

                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }

            catch (Exception er)
            {
                // Any exception also cancels the add, so a failed check never lets the record
                // through.
                SetBubbleEvent(false,
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                        "DORBEFEN_ProcessForceForm_AddError",
                        er.Message));
                ExceptionHandler.RegisterError(er.Message, true, er);
            }

            finally
            {
                form.Freeze(false);
                // Runs on every path, after the unfreeze, so the form is never left frozen once
                // its reference is released.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // There is no catch here, so an exception from an unknown item ID still
                // propagates, but only after the finally block has unfrozen and released the form.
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This method never freezes the form and releases it only when the update is
                // cancelled; otherwise tempForm must stay usable until OnFormDataUpdateAfter,
                // which unfreezes it on both success and failure.
                tempForm = businessObjectInfo.CurrentForm;

                // Stored in fields rather than locals because OnFormDataUpdateAfter reuses this
                // same document and form after the update has been saved.
                this.tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ComplaintGroup);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // The form is released only when the update is cancelled, because no After
                    // event will follow to release it.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }

            }
            catch (Exception er)
            {
                // Exceptions cancel the update the same way a refused check does.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", er.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(er.Message, true, er);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception er)
            {
                tempForm.Freeze(false);
                // This is an After event, so nothing is cancelled here; the error is shown on the
                // status bar and logged instead.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", er.Message);
                ExceptionHandler.RegisterError(er.Message, true, er);
            }
            finally
            {
                // Releases the reference that was kept from OnFormDataUpdateBefore, whether the
                // write-back succeeded or failed.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IComplaintGroup udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ComplaintGroup);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);

                // CanDelete returning false blocks the delete with a message that takes no
                // arguments. An exception blocks it too, with the delete-error text.
                if (!udo.CanDelete())
                    SetBubbleEvent(false,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                            "DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception er)
            {
                SetBubbleEvent(false,
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                        "DORBEFEN_ProcessForceForm_DeleteError",
                        er.Message));
                ExceptionHandler.RegisterError(er.Message, true, er);
            }

            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IComplaintGroup tBean = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ComplaintGroup);
                (tBean as API.Core.UIUDOBean).LoadFromForm(form, true);
                (tBean as API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                // Forces OK mode so that a record just loaded shows as unchanged, even if
                // LoadToFormAfterLoad wrote into its items. View mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception er)
            {
                // Load errors are only reported, because the data has already been loaded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", er.Message);
                ExceptionHandler.RegisterError(er.Message, true, er);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is exact and case-sensitive against the same form type named in
            // EnableEvent, so any other form's data events are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }

        public ComplaintGroupDataEventHandler() : base()
        {}

    }
}
