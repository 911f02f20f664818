/*
 * Validates and updates quality-limit form data around SAP Business One form data events for one
 * form type. Each handler has the factory create a document object, fills it from the form, then
 * either vetoes the event through SetBubbleEvent(false, message) or writes values back to the
 * form. The add, delete and load handlers freeze the form and then unfreeze and release it in
 * finally. Update is split across two events that share the tempUdo and tempForm fields, so
 * OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having set them for the same update.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    /// <summary>
    /// The same id is compared against FormTypeEx in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_AccQualLmt")]
    class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        public AcceptanceQualityLimitDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, passing the object's
        /// ErrorDescription into the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form myForm = businessObjectInfo.CurrentForm;

            try
            {
                myForm.Freeze(true);
                // The cast uses "as", so an object that is not a UIUDOBean gives null and the call
                // throws. The catch below turns that into a cancelled add.
                IAcceptanceQualityLimit myUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DEFECT_GROUP);
                (myUdo as UIUDOBean).LoadFromForm(myForm, true);
                if (!(myUdo as UIUDOBean).LoadToFormBeforeAdd(myForm))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", myUdo.ErrorDescription));
                };
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a failed check never lets the add go
                // ahead.
                this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                myForm.Freeze(false);
                // This runs in finally, so the COM reference is released on every path, including
                // a veto or an exception.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(myForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// These fields hold state from OnFormDataUpdateBefore until OnFormDataUpdateAfter reads
        /// them, so this instance expects before/after calls in order, one update at a time.
        /// </summary>
        private API.Documents.QualityControl.AcceptanceQualityLimit.IAcceptanceQualityLimit tempUdo;
        private SAPbouiCOM.Form tempForm;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This form is kept in a field for UpdateAfter, so it is released here only when the
                // update is cancelled and UpdateAfter does not run.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DEFECT_GROUP) as API.Documents.QualityControl.AcceptanceQualityLimit.IAcceptanceQualityLimit;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false return cancels the update and reports the object's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                };
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }


        /// <summary>
        /// The update can no longer be cancelled here, so errors go to the status bar instead of
        /// SetBubbleEvent. LoadToForm writes the object's values back into the form kept by
        /// OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Unfreezing here as well keeps the form from staying frozen when LoadToForm
                // throws.
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This ends the form's lifetime that began in OnFormDataUpdateBefore.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete returns false. That message key takes no argument,
        /// unlike the error key used in the catch.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form myForm = businessObjectInfo.CurrentForm;

            try
            {
                myForm.Freeze(true);
                API.Documents.QualityControl.AcceptanceQualityLimit.IAcceptanceQualityLimit myUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DEFECT_GROUP);
                (myUdo as UIUDOBean).LoadFromForm(myForm, true);
                if (!myUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                };
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                myForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(myForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form myForm = businessObjectInfo.CurrentForm;

            try
            {
                myForm.Freeze(true);

                API.Documents.QualityControl.AcceptanceQualityLimit.IAcceptanceQualityLimit myUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DEFECT_GROUP);
                (myUdo as UIUDOBean).LoadFromForm(myForm, true);
                (myUdo as UIUDOBean).LoadToFormAfterLoad(myForm);
                // Setting OK mode marks the values written by LoadToFormAfterLoad as unchanged. A
                // form in view mode stays in view mode.
                if (myForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    myForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // A load cannot be vetoed, so failures are only shown and registered.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                myForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(myForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and case-sensitive, so only an exact match with
            // "DORBEFEN_AccQualLmt" returns true.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
