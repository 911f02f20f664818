/*
 * Handles add, update, delete and load data events for forms of type DORBEFEN_AccQualLmt by
 * building an acceptance quality limit document from the form contents, which then checks the data
 * or refills the form. Before-events cancel the user's action through SetBubbleEvent with a
 * translated message when the document rejects the data or an exception occurs. After-events
 * report errors on the status bar instead. Update is split across two calls: the before-handler
 * stores the form and document in the tempForm and tempUdo fields, and the after-handler reuses
 * them and then releases the form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    internal partial class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        public AcceptanceQualityLimitDataEventHandler()
        {
        }

        /// <summary>
        /// Creates a fresh document, fills it from the form and asks it to prepare the form for
        /// adding. A false result cancels the add, and the message carries the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from repainting while the document reads and writes it.
                // The finally block unfreezes it on every path.
                form.Freeze(true);

                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                // An exception cancels the add as well as being logged, so a check that throws
                // does not let the record through.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                // The form COM reference taken at the start is released here whether or not the
                // add succeeded.
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// On success this handler neither freezes nor releases the form, because
        /// OnFormDataUpdateAfter still needs the form and document kept in the fields.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = (UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit) as IAcceptanceQualityLimit);
                ((UIUDOBean)this.tempUdo).LoadFromForm(this.tempForm, true);
                if (!((UIUDOBean)this.tempUdo).LoadToFormBeforeUpdate(this.tempForm))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)this.tempUdo).ErrorDescription));
                    // When the update is cancelled, the stored form is released here.
                    Memory.ReleaseComObject(this.tempForm);
                }
            }
            catch (Exception e)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[]
                {
                    e.Message
                }));
                Memory.ReleaseComObject(this.tempForm);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Uses the fields set by OnFormDataUpdateBefore. The document writes its state back to the
        /// form before the form is unfrozen and released.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)this.tempUdo).LoadToForm(this.tempForm);
                this.tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // Unfreezing is repeated here because an exception skips the call in the try
                // block.
                this.tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(this.tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                ((UIUDOBean)udo).LoadFromForm(form, true);

                // CanDelete decides whether the record may be removed. A false result cancels the
                // delete with a fixed translated message that carries no error detail.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // After a record loads, the document reads the form and then refills it through
                // LoadToFormAfterLoad.
                form.Freeze(true);

                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);

                // Unless the form is in view mode, it is set to OK mode so the freshly loaded
                // record shows as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // A failed load cannot be cancelled, so the error goes to the status bar and the
                // error log.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose FormTypeEx equals the id given in the EnableEvent
            // attribute. Events from other forms are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
