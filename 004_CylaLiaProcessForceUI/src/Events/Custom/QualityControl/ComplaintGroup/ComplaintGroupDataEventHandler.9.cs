/*
 * Runs complaint group forms through their data events (add, update, delete, load), with a
 * factory-created complaint group document checking and shaping the form's data at each step.
 * Before-handlers copy the form into a new document and cancel the event with a translated message
 * when the document rejects the data or an exception occurs. Update spans two calls that share the
 * tempForm and tempUdo fields: OnFormDataUpdateBefore fills them and OnFormDataUpdateAfter
 * consumes and releases them, so they must run in that order. Other handlers freeze the form while
 * working, then unfreeze and release it in finally.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    internal partial class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {
        
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // A blank document is filled from the form; if LoadToFormBeforeAdd returns false,
                // SetBubbleEvent(false) cancels the add and shows the document's ErrorDescription.
                IComplaintGroup udo = (IComplaintGroup) UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                ((UIUDOBean) udo).LoadFromForm(form, true);
                if (!((UIUDOBean) udo).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, besides being registered.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and failure alike, so the form is never left frozen or its COM
                // reference held.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // After a successful add the three combo boxes are enabled again; there is no
                // catch, so an error here still unfreezes and releases the form before
                // propagating.
                form.Items.Item("CustCbx").Enabled = true;
                form.Items.Item("SuppCbx").Enabled = true;
                form.Items.Item("IntCbx").Enabled = true;

            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals so OnFormDataUpdateAfter can reuse this same
                // form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IComplaintGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",tempUdo.ErrorDescription));
                    // When the document rejects the update, the stored form is released here and
                    // the update is cancelled.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                // Exceptions cancel the update and release the stored form just as a rejection
                // does.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document prepared in OnFormDataUpdateBefore back into the stored form.
            try
            {
                ((UIUDOBean) tempUdo).LoadToForm(tempForm);

                tempForm.Freeze(false);

            }
            catch (Exception ex)
            {
                // Unfreezes on failure too; the error goes to the status bar because the update
                // itself has already happened.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form stored by OnFormDataUpdateBefore is released whether or not the reload
                // succeeded.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintGroup udo = (IComplaintGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);

                // A document that reports CanDelete false cancels the delete with a fixed message
                // that carries no detail.
                if (!udo.CanDelete())
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError",ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // Each load builds a fresh document from the form and lets it adjust the form
                // afterwards.
                IComplaintGroup udo = (IComplaintGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                ((UIUDOBean) udo).LoadToFormAfterLoad(form);

                // Writing values during the load can change the form's mode; it is reset to OK
                // unless the form is in view mode, which is kept.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                
            }
            catch (Exception ex)
            {
                // Load errors are only shown and registered; nothing is cancelled in an
                // after-event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly this type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
