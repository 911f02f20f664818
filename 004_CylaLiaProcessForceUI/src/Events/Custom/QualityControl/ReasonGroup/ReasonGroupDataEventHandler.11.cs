/*
 * Handles data events for forms whose type is DORBEFEN_ReasonGrp. Before an add, update or delete,
 * it builds an IReasonGroup from the factory, fills it from the form and lets it check the data;
 * if the check fails or throws, it calls SetBubbleEvent with false and a translated message. After
 * a load, it writes the document back into the form. An update spans two events, so the form and
 * document from OnFormDataUpdateBefore stay in fields until OnFormDataUpdateAfter writes the
 * document back and releases the form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Interfaces.BusinessPartners;
using CylaLia.Core.Documents;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.Validation.Interfaces;
using CylaLia.Core.UI.Validation;
using CylaLia.Core.Views;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    [EnableEvent("DORBEFEN_ReasonGrp")]
    class ReasonGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Set only in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter, which releases the
        /// form; OnFormDataUpdateBefore releases it itself when it cancels the update.
        /// </summary>
        private SAPbouiCOM.Form tempForm;
        /// <summary>
        /// Built in OnFormDataUpdateBefore from the form's values; OnFormDataUpdateAfter writes it
        /// back into the same form.
        /// </summary>
        private IReasonGroup tempUdo;

        public ReasonGroupDataEventHandler()
            : base() { }
        

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // This is a local variable, not the tempUdo field, so an add leaves the pending
                // update state untouched.
                IReasonGroup tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ReasonGroup);

                tempUdo.LoadFromForm(form, true);

                // A false result means the document rejected the add; its ErrorDescription is
                // placed in the translated message, and the add is cancelled.
                if (!tempUdo.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, using the exception text as the detail, and
                // is then registered.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs after success, rejection or exception alike, so the form is unfrozen
                // and its COM reference released exactly once.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //NOP
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // On success the form is kept in the field instead of being released, because
                // OnFormDataUpdateAfter needs the same reference to write tempUdo back.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ReasonGroup);
                tempUdo.LoadFromForm(tempForm, true);

                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                // Releases the stored form, if there is one, and clears the field so that no stale
                // reference is kept.
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the tempUdo built in OnFormDataUpdateBefore back into the form after the
                // update, then unfreezes the form.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // An after event has nothing to cancel, so the error is shown on the status bar
                // instead of going through SetBubbleEvent, and the form is still unfrozen.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Clearing the field ends the pairing with OnFormDataUpdateBefore, so the next
                // update stores its own form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ReasonGroup);
                udo.LoadFromForm(form, true);

                // If CanDelete returns false, the delete is cancelled with a fixed message that
                // carries no further detail.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);

            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }


        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonGroup reasonGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ReasonGroup);
                reasonGroup.LoadFromForm(form, true);
                reasonGroup.LoadToFormAfterLoad(form);
                // After LoadToFormAfterLoad fills the form, the mode is set to OK so the loaded
                // record is shown as unchanged; a form in view mode stays in view mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // A load error has nothing to cancel, so it is only reported on the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly matches the identifier given in EnableEvent are
            // handled; the comparison is ordinal and case-sensitive.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp");
        }

    }
}
